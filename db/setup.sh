#!/usr/bin/env bash
# Starts MariaDB if it is not running, sets the logins the settings files use and loads the schemas.
set -euo pipefail
cd "$(dirname "$0")"
if ! mariadb-admin ping --silent 2>/dev/null && ! mariadb-admin -uroot -proot ping --silent 2>/dev/null; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mariadb-admin ping --silent 2>/dev/null && break; mariadb-admin -uroot -proot ping --silent 2>/dev/null && break; sleep 1; done
fi
if mariadb -uroot -proot -e 'select 1' >/dev/null 2>&1; then root() { mariadb -uroot -proot "$@"; }; else root() { mariadb -uroot "$@"; }; fi
root <<'SQL'
ALTER USER 'root'@'localhost' IDENTIFIED VIA mysql_native_password USING PASSWORD('root') OR unix_socket;
CREATE USER IF NOT EXISTS 'edge'@'localhost' IDENTIFIED BY 'edge';
CREATE USER IF NOT EXISTS 'edge'@'127.0.0.1' IDENTIFIED BY 'edge';
CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY 'root';
GRANT ALL PRIVILEGES ON *.* TO 'edge'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO 'edge'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
FLUSH PRIVILEGES;
SQL
for f in inverteredge_v4_0_2.sql motoredge_v1.sql; do [ -f "$f" ] && root < "$f"; done
true
