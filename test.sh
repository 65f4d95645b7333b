#!/usr/bin/env bash
# Builds the solution and runs every test (under Mono, with Xvfb for the forms), against the
# stand-in token and server, with Mono's certificate and key stores in a folder of their own.
set -euo pipefail
cd "$(dirname "$0")"
. ./env.sh
install_packages
dotnet build CAClient.slnx -v q -nologo
rm -rf run/test-token run/test-config
mkdir -p run/test-config
. stubs/token/setup.sh "$PWD/run/test-token"
export XDG_CONFIG_HOME="$PWD/run/test-config"
trust_test_ca
point_tsa_host
provide_font tests/CAClient.Tests/bin/Debug/net48
set +e
xvfb_run dotnet test CAClient.slnx --no-build 2>&1 | tee run/test.log
status=${PIPESTATUS[0]}
set -e
passed=$(grep -oP 'Passed:\s+\K\d+' run/test.log | awk '{s+=$1} END {print s+0}')
failed=$(grep -oP 'Failed:\s+\K\d+' run/test.log | awk '{s+=$1} END {print s+0}')
echo "$passed passed, $failed failed"
exit $status
