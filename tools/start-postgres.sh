#!/bin/sh
# Starts a throwaway PostgreSQL on 127.0.0.1:5432 for the tests and the example: role dbreader
# (password dbreader), database general owned by it, schema from src/ModelGeneral.sql.
# PostgreSQL refuses to run as root, so the server runs as the postgres user with its data in a
# new temporary folder; host connections from 127.0.0.1 are trusted (psql -h 127.0.0.1 -U postgres).
# Does nothing when a server already answers on 127.0.0.1:5432.
set -eu

ROOT=$(cd "$(dirname "$0")/.." && pwd)
BIN=$(ls -d /usr/lib/postgresql/*/bin | tail -1)

if "$BIN/pg_isready" -q -h 127.0.0.1 -p 5432; then
    echo "PostgreSQL already running on 127.0.0.1:5432"
    exit 0
fi

DATA=$(mktemp -d /tmp/pgdata.XXXXXX)
chown postgres:postgres "$DATA"
cd "$DATA"

as_postgres()
{
    if [ "$(id -u)" -eq 0 ]; then
        runuser -u postgres -- "$@"
    else
        "$@"
    fi
}

as_postgres "$BIN/initdb" -D "$DATA/db" -U postgres --auth=trust --encoding=UTF8 --locale=C >"$DATA/initdb.log"
as_postgres "$BIN/pg_ctl" -D "$DATA/db" -l "$DATA/server.log" -w -t 60 \
    -o "-c listen_addresses=127.0.0.1 -p 5432 -k $DATA" start >/dev/null

until "$BIN/pg_isready" -q -h 127.0.0.1 -p 5432; do
    sleep 1
done

PSQL="$BIN/psql -q -X -v ON_ERROR_STOP=1 -h 127.0.0.1 -p 5432 -U postgres"
$PSQL -d postgres -c "CREATE ROLE dbreader LOGIN PASSWORD 'dbreader'"
$PSQL -d postgres -c "CREATE DATABASE general OWNER dbreader"
$PSQL -d general -f "$ROOT/src/ModelGeneral.sql"

echo "PostgreSQL running on 127.0.0.1:5432, data in $DATA/db"
echo "Stop it with: runuser -u postgres -- $BIN/pg_ctl -D $DATA/db stop"
