#!/usr/bin/env bash
# Builds what is missing, sets up the token stand-in, starts the stand-in server and opens the
# program (under Xvfb when there is no display).
set -euo pipefail
cd "$(dirname "$0")"
. ./env.sh
install_packages
dotnet build CAClient.slnx -v q -nologo
. stubs/token/setup.sh "$PWD/run/token"
trust_test_ca
point_tsa_host
app="$PWD/001_CAClient/bin/Debug/net48"
provide_font "$app"
dotnet stubs/server/bin/Debug/net10.0/server.dll --urls "http://127.0.0.1:8080;http://127.0.0.1:80" \
    --DataDir "$PWD/run/server" --ParentPid $$ > run/server.log 2>&1 &
for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null && break; sleep 0.2; done
echo "Stand-in server log (one-time and e-mail codes): run/server.log"
cd "$app"
if [ -n "${DISPLAY:-}" ]; then mono CAClient.exe; else xvfb_run mono CAClient.exe; fi
