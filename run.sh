#!/bin/sh
# Starts the example host: ./run.sh [product family] [debug mode] [frame version], e.g. ./run.sh PCM600 true 5.0
set -e
cd "$(dirname "$0")"
dotnet build example/ExampleHost.csproj -nologo -v q
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then
  exec mono example/bin/Debug/ExampleHost.exe "$@"
else
  exec xvfb-run -a mono example/bin/Debug/ExampleHost.exe "$@"
fi
