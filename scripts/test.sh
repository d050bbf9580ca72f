#!/bin/bash
# Installs what is missing, builds, starts the site and runs all the tests, then stops the site.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/start.sh
trap 'bash scripts/stop.sh' EXIT
dotnet test tests/DonorProtocol.Tests/DonorProtocol.Tests.csproj --no-build
