#!/usr/bin/env bash
# Starts the web site: fastcgi-mono-server4 serving src/ as the / application on 127.0.0.1:9000, and
# nginx (nginx.conf beside this script) in front of it on 127.0.0.1:8080. Instances started earlier by
# this script are stopped first. "stop" only stops them. Pid and log files are in .run beside this script.
set -e
here=$(cd "$(dirname "$0")" && pwd)
run=$here/.run
mkdir -p "$run"
if [ -f "$run/nginx.pid" ]; then
    nginx -c "$here/nginx.conf" -p "$here/" -e "$run/error.log" -s stop >/dev/null 2>&1 || true
fi
if [ -f "$run/fastcgi.pid" ]; then
    kill "$(cat "$run/fastcgi.pid")" >/dev/null 2>&1 || true
    rm -f "$run/fastcgi.pid"
fi
up() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
for i in $(seq 1 20); do
    up 8080 || up 9000 || break
    sleep 0.5
done
[ "$1" = "stop" ] && exit 0
fastcgi-mono-server4 /applications=/:"$here/src" /socket=tcp:127.0.0.1:9000 </dev/null >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
for i in $(seq 1 30); do
    up 9000 && break
    sleep 0.5
done
nginx -c "$here/nginx.conf" -p "$here/" -e "$run/error.log"
echo "Open http://127.0.0.1:8080/Default.aspx"
