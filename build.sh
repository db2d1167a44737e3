#!/usr/bin/env bash
# Builds every part (the native player's stand-in with gcc, the C# projects with the dotnet SDK)
# and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Lorrazo.slnx
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
	tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -xml tests/bin/results.xml
grep -o '<assembly [^>]*>' tests/bin/results.xml | sed -E 's/.* passed="([0-9]+)" failed="([0-9]+)" skipped="([0-9]+)".*/\1 passed, \2 failed, \3 skipped/'
