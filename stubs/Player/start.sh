#!/usr/bin/env bash
# Starts the game's server stand-in on loopback, then the stand-in player with the code's backend hosts routed to it (HTTP_PROXY).
# Arguments go to the player: none for typed commands, or --frames N [--expect RootName] for a bounded run.
set -euo pipefail
cd "$(dirname "$0")/../.."
port=${BACKEND_SERVER_PORT:-8085}
dotnet build stubs/Server/Server.csproj -v:q -nologo >/dev/null
dotnet build stubs/Player/Player.csproj -v:q -nologo >/dev/null
# The server keeps its players beside the player's PlayerPrefs, so quitting and starting again keeps the state on both sides.
data=${UNITY_PERSISTENT_DATA_PATH:-${TMPDIR:-/tmp}/AlsanorPlayer}
mkdir -p "$data"
dotnet stubs/Server/bin/Debug/net10.0/BackendServer.dll "$port" "$data/ServerStandIn.json" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.1; done
HTTP_PROXY=http://127.0.0.1:$port dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"
