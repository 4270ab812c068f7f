#!/usr/bin/env bash
# Builds the service, starts its MariaDB instance (creating the database timecheck when it does not
# exist) and starts the service under mono-service in the background, with Mono's file event log in
# .eventlog at the checkout's root. "stop" stops the service.
set -e
here=$(cd "$(dirname "$0")" && pwd)
top=$(cd "$here/.." && pwd)
lock=$top/.eventlog/service.lock
if [ -f "$lock" ]; then
    kill "$(cat "$lock")" >/dev/null 2>&1 || true
    rm -f "$lock"
fi
[ "$1" = "stop" ] && exit 0
"$here/Database/start-db.sh" timecheck
dotnet build "$here/TimecheckDataProcess.csproj" -nologo -v q >/dev/null
mkdir -p "$top/.eventlog"
MONO_EVENTLOG_TYPE=local:$top/.eventlog mono-service -l:"$lock" -d:"$here/bin/Debug/net48" \
    "$here/bin/Debug/net48/TimecheckDataProcess.exe"
echo "Service started; event log in $top/.eventlog/TC4.1DataProcessLog"
