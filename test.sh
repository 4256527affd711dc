#!/usr/bin/env bash
# Builds everything and runs the tests under Mono against the server's stand-in, which it starts
# on 127.0.0.1 and stops at the end, whatever the outcome. GaltarelPay's WebBrowser needs a
# display, so without DISPLAY the script runs itself again under xvfb-run.
set -eu
cd "$(dirname "$0")"

if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a "$0" "$@"
fi

dotnet build ElroRo.sln

export FENRELIN_SERVER=http://127.0.0.1:5080/
mono stubs/FenrelinServer/bin/Debug/net48/FenrelinServer.exe "$FENRELIN_SERVER" &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 50); do
  curl -sf "${FENRELIN_SERVER}meta/Launcher" >/dev/null && break
  sleep 0.2
done

dotnet test tests/Tests.csproj --no-build
