#!/bin/sh
# Builds the object type, the stand-ins, the example host and the tests, then runs all tests.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null || [ ! -e /usr/lib/libgdiplus.so ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel xvfb libgdiplus xauth >/dev/null
fi
dotnet build tests/Tiger.Tests/Tiger.Tests.csproj -nologo -v q
dotnet build example/ExampleHost.csproj -nologo -v q
export MONO_IOMAP=all
status=0
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  tests/Tiger.Tests/bin/Debug/Tiger.Tests.dll -noshadow -xml tests/Tiger.Tests/bin/results.xml "$@" || status=$?
sed -n 's/.*<assembly [^>]* passed="\([0-9]*\)" failed="\([0-9]*\)".*/\1 passed, \2 failed/p' tests/Tiger.Tests/bin/results.xml
exit $status
