#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1:$PORT (default 8080): fastcgi-mono-server4 behind nginx.
# The database (App_Data/ShoppingAndBidding.db) is made from App_Data/schema.sql when it is missing.
# SITE names another copy of src/ to serve, already built (the tests serve one with a fresh database).
set -e
root=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
site=${SITE:-$root/src}
[ -n "$SITE" ] || dotnet build "$root/src" -nologo -v q
[ -f "$site/App_Data/ShoppingAndBidding.db" ] || sqlite3 "$site/App_Data/ShoppingAndBidding.db" < "$site/App_Data/schema.sql"
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit' INT TERM
cat > "$run/nginx.conf" <<EOF
daemon off;
user root;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_max_body_size 10m;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
EOF
fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$run/fastcgi.sock" &
nginx -c "$run/nginx.conf" -p "$run" &
echo "Shopping and Bidding: http://127.0.0.1:$port/"
wait
