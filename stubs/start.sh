#!/usr/bin/env bash
# Starts what the library needs on this machine: PostgreSQL 15 (installed with apt-get when missing)
# with the database "ixtelix" made anew from db/schema.sql and db/seed.sql, and the stand-ins
# (stubs/StandIns) on 127.0.0.1:5080 (web APIs) and 127.0.0.1:2525 (SMTP). Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v pg_ctlcluster >/dev/null || [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
pg_lsclusters -h | grep -q '^15 *main' || pg_createcluster 15 main >/dev/null
pg_lsclusters -h | grep '^15 *main' | grep -q online || pg_ctlcluster 15 main start
for _ in $(seq 1 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done

psql_postgres() { su postgres -c "PGOPTIONS='-c client_min_messages=warning' psql -q -v ON_ERROR_STOP=1 $*" ; }
psql_postgres "-c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null
psql_postgres "-c 'DROP DATABASE IF EXISTS ixtelix WITH (FORCE)'" >/dev/null
psql_postgres "-c 'CREATE DATABASE ixtelix'" >/dev/null
PGPASSWORD=postgres psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U postgres -d ixtelix -f db/schema.sql -f db/seed.sql >/dev/null
echo "database ixtelix ready on 127.0.0.1:5432"

# Stand-ins: started in the background unless they already answer.
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
if ! answers 5080 || ! answers 2525; then
    dotnet build stubs/StandIns -c Release -o stubs/StandIns/out -nologo -v q >/dev/null
    mkdir -p stubs/mail
    setsid nohup dotnet stubs/StandIns/out/StandIns.dll --mail-folder "$PWD/stubs/mail" >stubs/StandIns/out/standins.log 2>&1 < /dev/null &
    for _ in $(seq 1 60); do answers 5080 && answers 2525 && break; sleep 1; done
    answers 5080 && answers 2525 || { cat stubs/StandIns/out/standins.log; exit 1; }
fi
echo "stand-ins ready on 127.0.0.1:5080 (web APIs) and 127.0.0.1:2525 (SMTP, mail kept in stubs/mail)"
