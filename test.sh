#!/usr/bin/env bash
# Builds the solution and runs every test (under Mono, with Xvfb for the forms).
set -euo pipefail
cd "$(dirname "$0")"
. ./env.sh
install_packages
set +e
xvfb-run -a dotnet test CAClient.slnx 2>&1 | tee run/test.log
status=${PIPESTATUS[0]}
set -e
passed=$(grep -oP 'Passed:\s+\K\d+' run/test.log | awk '{s+=$1} END {print s+0}')
failed=$(grep -oP 'Failed:\s+\K\d+' run/test.log | awk '{s+=$1} END {print s+0}')
echo "$passed passed, $failed failed"
exit $status
