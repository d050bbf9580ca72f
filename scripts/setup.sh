#!/bin/bash
# Installs what is missing, starts MariaDB with a fresh plug-in database and its schema, and
# builds the plug-in, the stand-ins and the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
apt-get update -q
DEBIAN_FRONTEND=noninteractive apt-get install -y -q curl mono-complete mariadb-server nginx mono-fastcgi-server4
pgrep -x mariadbd >/dev/null || service mariadb start
mariadb -u root <<'SQL'
DROP DATABASE IF EXISTS donorprotocol;
CREATE DATABASE donorprotocol;
CREATE USER IF NOT EXISTS 'donorprotocol'@'localhost' IDENTIFIED BY 'donorprotocol';
GRANT ALL PRIVILEGES ON donorprotocol.* TO 'donorprotocol'@'localhost';
SQL
mariadb -u root donorprotocol < src/schema.sql
dotnet build tests/DonorProtocol.Tests/DonorProtocol.Tests.csproj
