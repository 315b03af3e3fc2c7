#!/usr/bin/env bash
# Builds every project of the solution (the program folder lands in out/Program) and runs the tests on Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Calvitro.slnx -c Release
dotnet test tests/Tests.csproj -c Release --no-build
