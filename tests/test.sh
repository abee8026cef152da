#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests with xunit.runner.console under Mono.
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build tests/EnvLoader.Tests.csproj -c Release -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
xvfb-run -a mono "$runner" tests/bin/Release/net48/EnvLoader.Tests.dll -noshadow -xml tests/TestResults/results.xml "$@"
