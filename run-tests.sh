#!/usr/bin/env bash
# Builds the service and the tests, starts the MariaDB instance with a fresh test database, and runs
# the tests under Mono. The tests' event log goes to .eventlog-test at the checkout's root.
set -e
here=$(cd "$(dirname "$0")" && pwd)
"$here/TimecheckDataProcess/Database/start-db.sh" --fresh timecheck_test
dotnet build "$here/tests/Timecheck.Tests/Timecheck.Tests.csproj" -nologo -v q
rm -rf "$here/.eventlog-test"
export MONO_EVENTLOG_TYPE=local:$here/.eventlog-test
set +e
mono "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$here/tests/Timecheck.Tests/bin/Debug/net48/Timecheck.Tests.dll" -parallel none | tee "$here/.test-output"
rc=${PIPESTATUS[0]}
total=$(grep -o 'Total: [0-9]*' "$here/.test-output" | tail -1 | grep -o '[0-9]*')
failed=$(grep -o 'Failed: [0-9]*' "$here/.test-output" | tail -1 | grep -o '[0-9]*')
echo "$((total - failed)) passed, $failed failed"
exit $rc
