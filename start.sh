#!/usr/bin/env bash
# Starts the game: the server stand-in (web API on port 8080, Photon relay on 5055) unless it
# already runs, then the host, which reads one command a line. Host settings go to the host:
#   bash start.sh [--api URL] [--relay-host HOST] [--relay-port PORT] [--prefs FILE] [--url PAGE_URL] [--offline] [--version V] [--seed N]
# The server keeps running in the background; stop it with: kill $(cat .server.pid)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
cd "$here"
exec 9>.start.lock
flock 9  # two hosts started at once build and start the server one after the other
dotnet build host/Host.csproj -c Release -v q -nologo >/dev/null
dotnet build stubs/Server/Server.csproj -c Release -v q -nologo >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null; then
  nohup dotnet stubs/Server/bin/Release/net10.0/Server.dll --web-port 8080 --relay-port 5055 --state .relay-state.json --accounts .accounts-state.json >.server.log 2>&1 9>&- &
  echo $! >.server.pid
  for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null && break; sleep 0.1; done
fi
flock -u 9
exec 9>&-
exec dotnet host/bin/Release/net10.0/Host.dll "$@"
