#!/usr/bin/env bash
# Builds every project of the solution and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Calrofen.slnx
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/*/bin/Debug/net48/*.Tests.dll -noshadow -parallel none
