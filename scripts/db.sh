#!/usr/bin/env bash
# Starts a local MariaDB 10.11 for the library's tests and example (installs it if absent),
# creates the database (`tellero`, or $TELLERO_DB_NAME) and its user, and loads src/TelleRo.Cms.EF.Entities/schema.sql.
# A second run finds the server running and only reloads the schema.
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
data=${TELLERO_DB_DIR:-/tmp/tellero-mariadb}
sock=$data/mysqld.sock
port=${TELLERO_DB_PORT:-3306}
db=${TELLERO_DB_NAME:-tellero}

if ! command -v mariadbd >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq </dev/null
  apt-get install -y -qq mariadb-server </dev/null >/dev/null
fi

if ! mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$data/db/mysql" ]; then
    mkdir -p "$data/db"
    mariadb-install-db --user=root --datadir="$data/db" --auth-root-authentication-method=normal >/dev/null
  fi
  nohup mariadbd --user=root --datadir="$data/db" --socket="$sock" --pid-file="$data/mysqld.pid" \
    --bind-address=127.0.0.1 --port="$port" --lower-case-table-names=1 \
    --log-error="$data/error.log" </dev/null >/dev/null 2>&1 &
  for i in $(seq 1 60); do
    mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break
    sleep 1
  done
  mariadb-admin --socket="$sock" -uroot ping >/dev/null
fi

mariadb --socket="$sock" -uroot <<SQL
DROP DATABASE IF EXISTS \`$db\`;
CREATE DATABASE \`$db\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'tellero'@'127.0.0.1' IDENTIFIED BY 'tellero';
CREATE USER IF NOT EXISTS 'tellero'@'localhost' IDENTIFIED BY 'tellero';
GRANT ALL ON \`$db\`.* TO 'tellero'@'127.0.0.1';
GRANT ALL ON \`$db\`.* TO 'tellero'@'localhost';
SQL
mariadb --socket="$sock" -uroot "$db" < "$here/src/TelleRo.Cms.EF.Entities/schema.sql"
echo "MariaDB ready: Server=127.0.0.1;Port=$port;Database=$db;Uid=tellero;Pwd=tellero"
