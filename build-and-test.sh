#!/usr/bin/env bash
# Builds every project of the solution (the program folder lands in out/Program) and runs the tests on Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Calvitro.slnx -c Release
# Mono 6.8 cannot open a pseudo-terminal as a serial port on newer kernels without this setting (device import tests).
mkdir -p ~/.mono && { [ -e ~/.mono/config ] || cp stubs/SiteMasterStandIn/mono-config ~/.mono/config; }
dotnet test tests/Tests.csproj -c Release --no-build
