#!/usr/bin/env bash
# Builds the site and the tests, serves a copy of the built site with a fresh database on 127.0.0.1:$PORT
# (default 8081) as start.sh does, runs the tests over HTTP and stops the site.
set -e
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/src" -nologo -v q
dotnet build "$root/tests" -nologo -v q
export PORT=${PORT:-8081} SITE=$(mktemp -d)/site
cp -r "$root/src" "$SITE"
rm -f "$SITE"/App_Data/*.db "$SITE"/images/*.*
"$root/start.sh" &
site_pid=$!
trap 'kill $site_pid; wait; rm -rf "$(dirname "$SITE")"' EXIT
for i in $(seq 120); do curl -sf -o /dev/null "http://127.0.0.1:$PORT/Login/Login" && break; sleep 1; done
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$root/tests/bin/Debug/net48/Tests.dll" -parallel none -noshadow
