#!/usr/bin/env bash
# Starts MariaDB with the lobby database, then the LobbyServer stand-in in the background; safe to run twice.
set -e
cd "$(dirname "$0")/.."
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS horror;
CREATE USER IF NOT EXISTS 'lobby'@'localhost' IDENTIFIED BY 'lobby';
GRANT ALL ON horror.* TO 'lobby'@'localhost';
SQL
mysql horror < src/HorrorLobby.sql
answers() { curl -s -x http://127.0.0.1:8080 http://checkip.dyndns.org/ >/dev/null; }
if ! answers; then
  dotnet build stubs/LobbyServer -nologo -v q
  nohup mono stubs/LobbyServer/bin/Debug/net48/LobbyServer.exe >stubs/LobbyServer/bin/server.log 2>&1 &
  for i in $(seq 60); do answers && exit 0; sleep 1; done
  echo "LobbyServer does not answer" >&2; exit 1
fi
