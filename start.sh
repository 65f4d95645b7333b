#!/usr/bin/env bash
# Builds what is missing and starts the program.
set -euo pipefail
cd "$(dirname "$0")"
. ./env.sh
install_packages
dotnet build CAClient.slnx -v q -nologo
