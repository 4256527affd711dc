#!/usr/bin/env bash
# Builds everything and runs the tests under Mono. GaltarelPay's WebBrowser needs a display, so
# without DISPLAY the script runs itself again under xvfb-run, which stops Xvfb at the end.
set -eu
cd "$(dirname "$0")"

if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a "$0" "$@"
fi

dotnet build ElroRo.sln
dotnet test tests/Tests.csproj --no-build
