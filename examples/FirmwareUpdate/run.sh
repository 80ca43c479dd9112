#!/usr/bin/env bash
# Starts both stand-ins of stubs/ (the pedal, the web API) and runs the example against them.
set -euo pipefail
cd "$(dirname "$0")/../.."
bash stubs/pedal/start.sh
dotnet build stubs/api -v q -nologo
dotnet run --no-build --project stubs/api -- 5080 stubs/api/firmware &
api=$!
trap 'kill $api' EXIT
for _ in $(seq 150); do curl -s -o /dev/null http://127.0.0.1:5080/ && break; sleep 0.2; done
dotnet run --project examples/FirmwareUpdate -- http://127.0.0.1:5080/
