#!/usr/bin/env bash
# Starts the web configurator: fastcgi-mono-server4 serving site/ (with the build output in site/bin)
# on 127.0.0.1:${FASTCGI_PORT:-PORT+1} behind nginx on 127.0.0.1:${PORT:-8080}. Stop it with: start-site.sh stop
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
site="$here/site"
run="${RUN_DIR:-/tmp/renlerio-site}"
port="${PORT:-8080}"
fport="${FASTCGI_PORT:-$((port + 1))}"
if [ "${1:-}" = "stop" ]; then
  [ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
  [ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true
  exit 0
fi
mkdir -p "$run" "$site/bin" "$site/renlerio/site/scripts" # published list scripts go there
cp -u "$here"/bin/Debug/net48/*.dll "$site/bin/"
cat > "$run/nginx.conf" <<NGINX
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/body; fastcgi_temp_path $run/fastcgi; proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fport;
    }
  }
}
NGINX
# The host runs from a copy whose config keeps a finalizer's exception from ending the process:
# Microsoft.Data.SqlClient's native SNI (Windows only) fails in a finalizer after any SQL attempt.
host=/usr/lib/mono/4.5/fastcgi-mono-server4.exe
cp "$host" "$run/"
sed 's#</configuration>#<runtime><legacyUnhandledExceptionPolicy enabled="1"/></runtime></configuration>#' "$host.config" > "$run/fastcgi-mono-server4.exe.config"
MONO_IOMAP=all nohup mono "$run/fastcgi-mono-server4.exe" --applications=/:"$site" --socket=tcp:127.0.0.1:$fport \
  --logfile="$run/fastcgi.log" --loglevels=Standard > "$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$fport) 2>/dev/null && break; sleep 0.2; done
nginx -c "$run/nginx.conf"
echo "web configurator on http://127.0.0.1:$port/ (logs in $run)"
