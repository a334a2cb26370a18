#!/bin/sh
# Starts the web program: web/ (ASP.NET WebForms, ralmeVio.dll built by the .NET SDK for net48) served by
# Debian's fastcgi-mono-server4 (Mono 6.8) behind a private nginx on 127.0.0.1.
# The outside-services stand-in (stubs/services/server.py, Python 3) starts first, on 127.0.0.1:SERVICES_PORT.
# Usage: ./site.sh start|stop|status      env: HTTP_PORT (8091) FCGI_PORT (9001) BUILD (auto|always|never)
#        SERVICES_PORT (8095; the service addresses in web/web.config name 8095)
#        SMTP_PORT (2525; web.config's mailSettings name it): the stand-in's mail server writes each mail to web/App_Data/mail/
set -eu
HERE=$(cd "$(dirname "$0")" && pwd)
SITE=$HERE/web; RUN=$HERE/run
SVC=$(cd "$HERE/../stubs/services" && pwd); SVC_RUN=$SVC/run
HTTP_PORT=${HTTP_PORT:-8091}; FCGI_PORT=${FCGI_PORT:-9001}; BUILD=${BUILD:-auto}; SERVICES_PORT=${SERVICES_PORT:-8095}; SMTP_PORT=${SMTP_PORT:-2525}
NGINX=${NGINX:-/usr/sbin/nginx}
FCGI_EXE=/usr/lib/mono/4.5/fastcgi-mono-server4.exe      # what /usr/bin/fastcgi-mono-server4 execs

alive() { p=$(cat "$1" 2>/dev/null) && [ -n "$p" ] && kill -0 "$p" 2>/dev/null; }   # nginx deletes its pid file itself on exit

stop() {
  if alive "$RUN/nginx.pid"; then kill -QUIT "$(cat "$RUN/nginx.pid")"; fi          # graceful nginx shutdown (master pid)
  if alive "$RUN/fcgi.pid"; then
    P=$(cat "$RUN/fcgi.pid"); kill -TERM "$P"
    i=0; while kill -0 "$P" 2>/dev/null && [ $i -lt 100 ]; do sleep 0.1; i=$((i+1)); done
    kill -0 "$P" 2>/dev/null && { echo "mono $P ignored SIGTERM, sending SIGKILL"; kill -KILL "$P"; }
  fi
  if alive "$SVC_RUN/services.pid"; then kill -TERM "$(cat "$SVC_RUN/services.pid")"; fi   # it removes its pid file
  i=0; while { alive "$RUN/nginx.pid" || alive "$SVC_RUN/services.pid"; } && [ $i -lt 50 ]; do sleep 0.1; i=$((i+1)); done
  rm -f "$RUN/fcgi.pid" "$RUN/nginx.pid" "$SVC_RUN/services.pid"; echo "stopped"
}

start() {
  if alive "$RUN/fcgi.pid" || alive "$RUN/nginx.pid" || alive "$SVC_RUN/services.pid"; then
    echo "already running (./site.sh stop first)"; exit 1
  fi
  for port in "$HTTP_PORT" "$FCGI_PORT" "$SERVICES_PORT" "$SMTP_PORT"; do   # else nginx may silently talk to SOMEONE ELSE's backend
    if ss -Hltn "sport = :$port" | grep -q .; then echo "port $port already in use"; exit 1; fi
  done
  mkdir -p "$RUN/logs" "$RUN/tmp" "$RUN/aspnet" "$SVC_RUN"
  # the outside-services stand-in; it writes its pid file once it listens (its store is $SVC_RUN/store.json)
  rm -f "$SVC_RUN/services.pid"
  SERVICES_PORT=$SERVICES_PORT SERVICES_RUN=$SVC_RUN SMTP_PORT=$SMTP_PORT MAIL_DIR="$SITE/App_Data/mail" nohup python3 "$SVC/server.py" > "$SVC_RUN/services.log" 2>&1 < /dev/null &
  i=0; until alive "$SVC_RUN/services.pid"; do
    i=$((i+1)); [ $i -gt 100 ] && { echo "stand-in failed:"; cat "$SVC_RUN/services.log"; stop; exit 1; }; sleep 0.1
  done
  # the live data store (ignored by git) starts as a copy of the shipped seed
  if [ ! -d "$SITE/App_Data/live" ] || [ -z "$(ls -A "$SITE/App_Data/live")" ]; then
    mkdir -p "$SITE/App_Data/live"; cp -R "$SITE/App_Data/seed/." "$SITE/App_Data/live/"
  fi
  if [ "$BUILD" = always ] || { [ "$BUILD" = auto ] && [ ! -f "$SITE/bin/ralmeVio.dll" ]; }; then
    dotnet build "$HERE/ralmeVio.csproj" -nologo -v q
  fi
  cat > "$RUN/nginx.conf" <<NGX
daemon on;
worker_processes 1;
pid        $RUN/nginx.pid;
error_log  $RUN/logs/nginx-error.log warn;
events { worker_connections 256; }
http {
    include       /etc/nginx/mime.types;
    default_type  application/octet-stream;
    access_log    $RUN/logs/nginx-access.log;
    client_body_temp_path $RUN/tmp/client_body;
    proxy_temp_path       $RUN/tmp/proxy;
    fastcgi_temp_path     $RUN/tmp/fastcgi;
    uwsgi_temp_path       $RUN/tmp/uwsgi;
    scgi_temp_path        $RUN/tmp/scgi;
    client_max_body_size  4m;          # nginx default 1m; ASP.NET maxRequestLength default is 4096 KB
    server {
        listen 127.0.0.1:$HTTP_PORT;
        server_name localhost;
        root $SITE;
        # Mono itself serves App_Data/* and bin/* (200); IIS hides them (404). Block them here, any case.
        location ~* ^/(app_data|bin)(/|\$) { return 404; }
        # The named script "jQuery" (the reCAPTCHA widget's script needs it) is Debian's libjs-jquery.
        location = /Scripts/jQuery.js { alias /usr/share/javascript/jquery/jquery.min.js; }
        location / {
            # NO fastcgi_index: it would append Default.aspx to SCRIPT_NAME for every URI ending in "/"
            # (Request.Path becomes /PROPERTIES/Default.aspx -> 404, RewritePath never matches).
            # Mono maps "/" to Default.aspx by itself.
            # A folder's address without its "/" (/administration, where web/administration holds modules) is passed
            # on with it: Mono would answer it with its own redirect before Global's rewriting sees it.
            if (-d \$request_filename) { rewrite ^(.*[^/])\$ \$1/ break; }
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            # The host asked (not nginx's server_name): a site, or a listing's property website, is found by it.
            fastcgi_param SERVER_NAME      \$host;
            fastcgi_param PATH_INFO        "";
            fastcgi_param SCRIPT_FILENAME  \$document_root\$fastcgi_script_name;
        }
    }
}
NGX
  # Mono writes compiled .aspx/.master/.ascx/.asax to \$TMPDIR/<user>-temp-aspnet-0 -> keep it under run/
  TMPDIR="$RUN/aspnet" nohup mono "$FCGI_EXE" "/applications=/:$SITE" "/socket=tcp:127.0.0.1:$FCGI_PORT" \
      > "$RUN/logs/fcgi.log" 2>&1 < /dev/null &
  echo $! > "$RUN/fcgi.pid"                       # nohup execs mono, so this is mono's own pid
  if ! "$NGINX" -e "$RUN/logs/nginx-error.log" -p "$RUN/" -c "$RUN/nginx.conf"; then
    echo "nginx failed to start"; stop; exit 1
  fi
  # wait for the first real answer (first hit also creates the ASP.NET AppDomain and compiles the pages)
  i=0
  while :; do
    c=$(curl -s -m 60 -o /dev/null -w '%{http_code}' "http://127.0.0.1:$HTTP_PORT/" || true)
    case "$c" in 000|502|503|504) ;; *) break ;; esac
    alive "$RUN/fcgi.pid" || { echo "mono died:"; cat "$RUN/logs/fcgi.log"; stop; exit 1; }
    i=$((i+1)); [ $i -gt 600 ] && { echo "timeout"; stop; exit 1; }
    sleep 0.1
  done
  alive "$RUN/fcgi.pid" || { echo "mono died:"; cat "$RUN/logs/fcgi.log"; stop; exit 1; }
  echo "up: http://127.0.0.1:$HTTP_PORT/ (GET / -> $c)  mono pid $(cat "$RUN/fcgi.pid"), nginx pid $(cat "$RUN/nginx.pid")"
  echo "outside-services stand-in: http://127.0.0.1:$SERVICES_PORT/ pid $(cat "$SVC_RUN/services.pid")"
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  status) alive "$RUN/fcgi.pid" && echo "mono $(cat "$RUN/fcgi.pid") running" || echo "mono not running"
          alive "$RUN/nginx.pid" && echo "nginx $(cat "$RUN/nginx.pid") running" || echo "nginx not running"
          alive "$SVC_RUN/services.pid" && echo "stand-in $(cat "$SVC_RUN/services.pid") running" || echo "stand-in not running" ;;
  *) echo "usage: $0 start|stop|status"; exit 2 ;;
esac
