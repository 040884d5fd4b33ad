#!/usr/bin/env bash
# Builds, starts the server stand-in, waits until it answers, runs the Android host with
# standard input passed through, and stops the server when the host ends.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build WeldeRex.sln -v q -nologo >&2
export WELDEREX_SERVER="${WELDEREX_SERVER:-http://127.0.0.1:5080}"
dotnet stubs/Server/bin/Debug/net10.0/WeldeRex.Server.dll --urls "$WELDEREX_SERVER" >&2 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 1 100); do
  curl -s -o /dev/null "$WELDEREX_SERVER/" && break
  sleep 0.2
done
dotnet examples/AndroidHost/bin/Debug/net10.0/AndroidHost.dll "$@"
