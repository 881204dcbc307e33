#!/usr/bin/env bash
# Runs a command while the stand-in RA (stubs/RaStandIn) is up: sets the machine up
# (stubs/setup.sh), builds the solution, starts the stand-in, runs the command, and stops the
# stand-in by its process id however the command ends. OPENTRUST_RA_URL says where it listens.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
export OPENTRUST_RA_URL=${OPENTRUST_RA_URL:-https://localhost:8443/}
export OPENTRUST_RA_CA=$root/stubs/pki/ca.crt
bash "$root/stubs/setup.sh"
dotnet build "$root" -nologo -v q
log=$(mktemp)
dotnet "$root/stubs/RaStandIn/bin/Debug/net10.0/RaStandIn.dll" --urls "$OPENTRUST_RA_URL" --PkiDir "$root/stubs/pki" >"$log" 2>&1 &
pid=$!
trap 'kill $pid 2>/dev/null; wait $pid 2>/dev/null; rm -f "$log"' EXIT
until grep -q "Now listening" "$log"; do
    kill -0 $pid 2>/dev/null || { cat "$log"; exit 1; }
    sleep 1
done
"$@"
