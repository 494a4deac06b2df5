#!/usr/bin/env bash
# Starts the server replacement on 127.0.0.1:5080, then the app on the Android host (stubs/Android.Host), which
# shows the screen as text and reads the user's commands; the server stops when the app does.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/Android.Host -v q -nologo
dotnet build stubs/Server -v q -nologo
dotnet run --no-build --project stubs/Server -- --urls http://127.0.0.1:5080 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.5; done
APPSOATVE_SERVER=http://127.0.0.1:5080/ dotnet run --no-build --project stubs/Android.Host
