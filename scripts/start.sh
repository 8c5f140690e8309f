#!/bin/bash
# Installs what the site needs (once), builds it, starts PostgreSQL and the host (nginx in front of
# fastcgi-mono-server4) and prints the address. PSADMIN_PORT sets the port (default 8080).
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
TOOLS="$ROOT/.tools"
WEBROOT="$ROOT/src/PSAdmin.Web"
PORT="${PSADMIN_PORT:-8080}"
FASTCGI_PORT=$((PORT + 1000))
DB_CONNECTION="Host=localhost;Database=psadmin;Username=psadmin;Password=psadmin"
mkdir -p "$TOOLS"

# Debian packages: Mono with its MVC 3, the host, nginx and PostgreSQL
PACKAGES="mono-devel libmono-system-web-mvc3.0-cil libmono-system-web-webpages2.0-cil libmono-system-web-razor2.0-cil libmono-microsoft-web-infrastructure1.0-cil mono-fastcgi-server4 nginx-light postgresql gcc"
if ! dpkg -s $PACKAGES > /dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $PACKAGES
fi

# PowerShell, which the scripts run in
if [ ! -x "$TOOLS/pwsh" ]; then
    dotnet tool install PowerShell --version 7.6.10 --tool-path "$TOOLS"
fi
export PWSH="$TOOLS/pwsh"

# A local account for trying scripts that run with impersonation (its password is not checked)
id psrunner > /dev/null 2>&1 || useradd --no-create-home --shell /usr/sbin/nologin psrunner

dotnet build "$ROOT/PSAdmin.slnx" -nologo -v quiet

# PostgreSQL: the cluster, the role and the database
CLUSTER=$(pg_lsclusters -h | awk 'NR==1 {print $1" "$2}')
pg_ctlcluster $CLUSTER start 2> /dev/null || true
for i in $(seq 30); do pg_isready -q && break; sleep 1; done
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='psadmin'\"" | grep -q 1 ||
    su postgres -c "psql -qc \"CREATE ROLE psadmin LOGIN PASSWORD 'psadmin'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='psadmin'\"" | grep -q 1 ||
    su postgres -c "createdb -O psadmin psadmin"

# The site looks its connection string up by the machine's name
cat > "$WEBROOT/connectionStrings.config" <<XML
<connectionStrings>
  <add name="$(hostname)" connectionString="$DB_CONNECTION" />
</connectionStrings>
XML

# The host: stop an earlier one, then start fastcgi-mono-server4 and nginx
[ -f "$TOOLS/nginx.pid" ] && kill "$(cat "$TOOLS/nginx.pid")" 2> /dev/null || true
[ -f "$TOOLS/fastcgi.pid" ] && kill "$(cat "$TOOLS/fastcgi.pid")" 2> /dev/null || true
sleep 1
mkdir -p "$TOOLS/nginx-body" "$TOOLS/nginx-fastcgi"
sed -e "s#@TOOLS@#$TOOLS#g" -e "s#@WEBROOT@#$WEBROOT#g" -e "s#@PORT@#$PORT#g" -e "s#@FASTCGI_PORT@#$FASTCGI_PORT#g" \
    "$ROOT/config/nginx.conf" > "$TOOLS/nginx.conf"
cd "$WEBROOT"
nohup fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$TOOLS/host.log" 2>&1 &
echo $! > "$TOOLS/fastcgi.pid"
nginx -c "$TOOLS/nginx.conf"
for i in $(seq 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' --max-time 120 -u admin: "http://localhost:$PORT/")" = 200 ] && break
    sleep 1
done
echo "PSAdmin is at http://localhost:$PORT/ (sign in as admin, any password)"
