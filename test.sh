#!/bin/bash
# Builds the client, the stand-ins and the tests, starts the portal stand-in (stubs/Portal) on the
# address of stubs/Client.exe.config, and runs the tests under Xvfb with Mono.
set -e
cd "$(dirname "$0")"
root=$PWD
dotnet build -v q tests/Client.Tests
dotnet build -v q stubs/Portal
work=$(mktemp -d)
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll --urls http://127.0.0.1:8089 > "$work/portal.log" 2>&1 &
portal=$!
trap 'kill $portal; rm -rf "$work"' EXIT
until (echo > /dev/tcp/127.0.0.1/8089) 2>/dev/null; do sleep 0.5; done
runner=$(find "$(dotnet nuget locals global-packages -l | sed 's/^[^/]*//')xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe)
XDG_CONFIG_HOME="$work" IEXPLORE_LOG="$work/iexplore.log" PATH="$root/stubs:$PATH" \
  xvfb-run -a mono "$runner" "$root/tests/Client.Tests/bin/Debug/net48/Client.Tests.dll" "$@"
