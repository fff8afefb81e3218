#!/usr/bin/env bash
# Starts the ride service stand-in on a free loopback port and the app on the device shell,
# pointed at it; the shell reads commands from standard input. The server stops with the shell.
# DEVICE_DATA (default ./device-data) keeps the tablet's files and the service's data between runs.
set -euo pipefail
cd "$(dirname "$0")"
[ -n "${SKIP_BUILD:-}" ] || dotnet build GallaBex.slnx -nologo -v q >&2
export DEVICE_DATA=${DEVICE_DATA:-$PWD/device-data}
mkdir -p "$DEVICE_DATA"
[ -d "$DEVICE_DATA/service" ] || cp -r stubs/RideService/data "$DEVICE_DATA/service"
log="$DEVICE_DATA/service.log"
: > "$log"
dotnet stubs/RideService/bin/Debug/net10.0/RideService.dll --urls "http://127.0.0.1:0;https://127.0.0.1:0" --data "$DEVICE_DATA/service" > >(tee "$log" >&2) 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
url=""
for _ in $(seq 200); do
  url=$(grep -oE 'http://127\.0\.0\.1:[0-9]+' "$log" | head -n 1 || true)
  [ -n "$url" ] && break
  sleep 0.1
done
[ -n "$url" ] || { echo "the ride service did not start" >&2; exit 1; }
# The update comes over HTTPS; the device trusts the service's certificate as a user-installed one.
secure=$(grep -oE 'https://127\.0\.0\.1:[0-9]+' "$log" | head -n 1)
mkdir -p "$DEVICE_DATA/cacerts"
cp "$DEVICE_DATA/service/service.crt" "$DEVICE_DATA/cacerts/"
dotnet stubs/DeviceShell/bin/Debug/net10.0/DeviceShell.dll -e REST_URL "$url/" -e MAPS_URL "$url/" \
  -e UPDATE_HOST "${secure#https://}" -e ADMIN_CODE "${ADMIN_CODE:-0000}" "$@"
