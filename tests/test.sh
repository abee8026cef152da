#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests with xunit.runner.console under Mono.
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build tests/EnvLoader.Tests.csproj -c Release -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
# Each run gets its own temp folder and Mono registry: other runs of the suite on this machine write the same updater keys and files.
run_dir=$(mktemp -d)
trap 'rm -rf "$run_dir"' EXIT
export TMPDIR="$run_dir" MONO_REGISTRY_PATH="$run_dir/registry"
# Tests run one at a time: windows, host events and registered schemas are shared by the whole process.
tests=tests/bin/Release/net48/EnvLoader.Tests.dll
if [ $# -gt 0 ]; then
  xvfb-run -a mono "$runner" $tests -noshadow -parallel none -xml tests/TestResults/results.xml "$@"
  exit
fi
# Mono can deadlock unloading the tests' domain after the last test, when it aborts the domain's timer thread
# in the middle of a sort and the runner's handler exits the process from that thread. Such a run has written
# no results: it is stopped and run once more.
run() {
  for try in 1 2; do
    xvfb-run -a timeout -k 10 900 mono "$runner" $tests -noshadow "$@"; r=$?
    [ $r -ne 124 ] && [ $r -ne 137 ] && return $r
    echo "The test run hung and was stopped (try $try)."
  done
  return $r
}
# The updater's tests time its polling form: they run in a process of their own, before the rest.
rm -f tests/TestResults/*.xml
run -class Updtr.Tests.UpdaterTests -xml tests/TestResults/updater.xml; rc=$?
run -parallel none -noclass Updtr.Tests.UpdaterTests -xml tests/TestResults/results.xml || rc=1
exit $rc
