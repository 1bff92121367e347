#!/usr/bin/env bash
# Builds the whole solution and runs the tests under mono (the README's build-and-test command).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PriraTor.sln -nologo -v:q
sh stubs/start.sh
MONO_IOMAP=all xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/PriraTor.Tests/bin/Debug/PriraTor.Tests.dll -noappdomain
