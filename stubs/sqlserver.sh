#!/usr/bin/env bash
# Stand-in for a SQL Server: starts a throwaway PostgreSQL server on 127.0.0.1 (port PGPORT, else 55432) with a
# database owned by a login that is no superuser, runs the command it is given with CONNECTION_STRING (Npgsql's
# form) and PGHOST, PGPORT, PGUSER and PGDATABASE set for that database, stops the server and exits with that
# command's code. Usage: bash stubs/sqlserver.sh COMMAND [ARGUMENT...]
set -eu
command -v initdb >/dev/null || ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || { apt-get update && apt-get install -y postgresql; }
PATH="$PATH:$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)"
export PGHOST=127.0.0.1 PGPORT="${PGPORT:-55432}" PGUSER=analyser PGDATABASE=analyser
export CONNECTION_STRING="Host=$PGHOST;Port=$PGPORT;Username=$PGUSER;Database=$PGDATABASE"
folder=$(mktemp -d)
as_server=()
if [ "$(id -u)" = 0 ]; then
    chown postgres "$folder"
    as_server=(runuser -u postgres --)
fi
trap '"${as_server[@]}" pg_ctl -D "$folder/data" -m fast stop >/dev/null; rm -rf "$folder"' EXIT
"${as_server[@]}" initdb -D "$folder/data" -U postgres -A trust >/dev/null
"${as_server[@]}" pg_ctl -D "$folder/data" -l "$folder/server.log" -w -o "-h $PGHOST -p $PGPORT -k $folder" start >/dev/null
psql -U postgres -d postgres -q -c "CREATE ROLE $PGUSER LOGIN" -c "CREATE DATABASE $PGDATABASE OWNER $PGUSER"
status=0
"$@" || status=$?
exit $status
