#!/usr/bin/env bash
# Starts the service's MariaDB instance on 127.0.0.1:3307 when it is not running, then creates each
# database named on the command line from the .sql files beside this script when it does not exist.
# --fresh drops and creates them again. The data folder is .db-data at the checkout's root.
set -e
here=$(cd "$(dirname "$0")" && pwd)
data=$(cd "$here/../.." && pwd)/.db-data
sock=$data/mysqld.sock
fresh=0
if [ "$1" = "--fresh" ]; then fresh=1; shift; fi
if ! mariadb-admin --socket="$sock" ping >/dev/null 2>&1; then
    if [ ! -d "$data/mysql" ]; then
        mkdir -p "$data"
        mariadb-install-db --user="$(id -un)" --datadir="$data" >"$data/install.log" 2>&1
    fi
    mariadbd --user="$(id -un)" --datadir="$data" --socket="$sock" --port=3307 --bind-address=127.0.0.1 \
        --pid-file="$data/mysqld.pid" --log-error="$data/error.log" --lower-case-table-names=1 \
        --sql-mode=NO_BACKSLASH_ESCAPES,NO_ENGINE_SUBSTITUTION --character-set-server=utf8mb4 >/dev/null 2>&1 &
    for i in $(seq 1 60); do
        mariadb-admin --socket="$sock" ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb --socket="$sock" -e "CREATE USER IF NOT EXISTS 'timecheck'@'127.0.0.1' IDENTIFIED BY 'timecheck'; GRANT ALL ON \`timecheck%\`.* TO 'timecheck'@'127.0.0.1';"
for db in "$@"; do
    [ $fresh = 1 ] && mariadb --socket="$sock" -e "DROP DATABASE IF EXISTS \`$db\`"
    if [ -z "$(mariadb --socket="$sock" -N -e "SHOW DATABASES LIKE '$db'")" ]; then
        mariadb --socket="$sock" -e "CREATE DATABASE \`$db\`"
        cat "$here"/*.sql | mariadb --socket="$sock" "$db"
    fi
done
