#!/usr/bin/env bash
# Installs what is missing and starts the stand-in hosts of src/App.config's settings on this
# machine: MariaDB for the SQL Server, Firebird 3, and Dovecot with the test mailbox of profile 1.
set -eu
src=$(cd "$(dirname "$0")/../src" && pwd)
setting() { sed -n "/name=\"$1\"/{n;s/.*<value>\(.*\)<\/value>.*/\1/p}" "$src/App.config"; }
part() { setting MyConnectionString | tr ';' '\n' | sed -n "s/^$1=//p"; }
db=$(part 'Initial Catalog') user=$(part 'User ID')@127.0.0.1 fbdb=$(setting FB_DATABASE) fbpw=$(setting FB_PW)
pkgs="mono-devel mono-4.0-service mariadb-server firebird3.0-server firebird3.0-utils dovecot-imapd"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
	apt-get update -q
	DEBIAN_FRONTEND=noninteractive apt-get install -yq --no-install-recommends $pkgs
fi
service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS $db; CREATE USER IF NOT EXISTS $user IDENTIFIED BY '$(part Password)'; GRANT ALL ON $db.* TO $user"
mysql $db <"$src/EMLProfiler.sql"
mysql $db -e "INSERT IGNORE INTO EMLP_PROFILES VALUES (1, '127.0.0.1', 143, 'emlp', 'emlp_mail', '/var/lib/serv_email/eml', 1)"
service firebird3.0 start
. /etc/firebird/3.0/SYSDBA.password
if [ ! -f "${fbdb#*:}" ]; then
	{ echo "CREATE DATABASE '$fbdb' USER SYSDBA PASSWORD '$ISC_PASSWORD' DEFAULT CHARACTER SET UTF8;"; cat "$src/EDMI_EMAILS.sql"; } | isql-fb -q -b
fi
if [ "$ISC_PASSWORD" != "$fbpw" ]; then
	echo "ALTER USER SYSDBA PASSWORD '$fbpw';" | isql-fb -q -b -user SYSDBA -password "$ISC_PASSWORD" "$fbdb"
	sed -i "s/^ISC_PASSWORD=.*/ISC_PASSWORD=$fbpw/" /etc/firebird/3.0/SYSDBA.password
fi
cp "$src/../stubs/dovecot.conf" /etc/dovecot/emlp.conf
echo 'emlp:{PLAIN}emlp_mail' >/etc/dovecot/emlp.passwd
dovecot -c /etc/dovecot/emlp.conf reload 2>/dev/null || dovecot -c /etc/dovecot/emlp.conf
