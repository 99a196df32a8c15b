#!/bin/bash
# Builds the solution and runs the xunit tests under Mono, Windows Forms on a virtual X display.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build MELMEREN.sln -nologo -v q -clp:NoSummary
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x1024x24" \
  mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/MELMEREN.Tests/bin/Debug/MELMEREN.Tests.dll -noshadow -parallel none "$@"
