#!/usr/bin/env bash
# Starts, on this machine, the MES host that src/db_ora.ini points at, in place of the MES's Oracle
# database and FTP server: PostgreSQL on 127.0.0.1 at SERVICE_URL's port, with a fresh database, role
# and password as SERVICE_URL names them, loaded from stubs/mes.sql; and Debian's pyftpdlib at
# FTP_URL's port, user and password. Safe to run again: it reloads a fresh database.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
setting() { sed -n "s/^$1=//p" "$here/../src/db_ora.ini" | tr -d '\r' | base64 -d; }
IFS=':/' read -r host port database user password <<< "$(setting SERVICE_URL | sed 's#^http://##')"
IFS=':/' read -r ftp_host ftp_port ftp_user ftp_password <<< "$(setting FTP_URL)"

pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
pgdata=/tmp/mes-postgres
if ! su postgres -c "$pgbin/pg_ctl -D $pgdata status" > /dev/null 2>&1; then
    rm -rf "$pgdata" && install -d -o postgres "$pgdata"
    su postgres -c "$pgbin/initdb -D $pgdata -U postgres --auth-local=trust --auth-host=scram-sha-256" > /dev/null
    su postgres -c "$pgbin/pg_ctl -D $pgdata -l $pgdata/server.log -w -o '-c listen_addresses=$host -p $port -k $pgdata' start" > /dev/null
fi
psql() { su postgres -c "PGOPTIONS=--client-min-messages=warning psql -q -v ON_ERROR_STOP=1 -h $pgdata -p $port -U postgres $*"; }
psql "-c 'DROP DATABASE IF EXISTS $database WITH (FORCE)' -c 'DROP ROLE IF EXISTS $user'"
psql "-c \"CREATE ROLE $user LOGIN PASSWORD '$password'\" -c 'CREATE DATABASE $database OWNER $user'"
PGPASSWORD=$password command psql -q -v ON_ERROR_STOP=1 -h "$host" -p "$port" -U "$user" -d "$database" -f "$here/mes.sql" > /dev/null

ftproot=/tmp/mes-ftp
ftppid=/tmp/mes-ftp.pid
if [ -f "$ftppid" ] && old=$(cat "$ftppid") && kill "$old" 2> /dev/null; then
    for _ in $(seq 50); do kill -0 "$old" 2> /dev/null || break; sleep 0.1; done
fi
mkdir -p "$ftproot"
setsid /usr/bin/python3 -m pyftpdlib -i "$ftp_host" -p "$ftp_port" -u "$ftp_user" -P "$ftp_password" -d "$ftproot" -w \
    > /tmp/mes-ftp.log 2>&1 < /dev/null &
echo $! > "$ftppid"
for _ in $(seq 50); do (exec 3<> "/dev/tcp/$ftp_host/$ftp_port") 2> /dev/null && break; sleep 0.1; done
echo "MES stand-in: PostgreSQL $host:$port/$database, FTP $ftp_host:$ftp_port"
