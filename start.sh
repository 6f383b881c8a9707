#!/bin/bash
# Starts the portal stand-in (stubs/Portal) on 127.0.0.1:8089 unless it is already running, then the
# client pointed at it by stubs/Client.exe.config, with the browser stand-in stubs/iexplore.exe on
# PATH. The stand-in is left running, so that a client started again finds its orders and uploads.
set -e
cd "$(dirname "$0")"
dotnet build -v q src/Client.csproj
cp stubs/Client.exe.config src/bin/Debug/net48/Client.exe.config
if ! (echo > /dev/tcp/127.0.0.1/8089) 2>/dev/null; then
  dotnet build -v q stubs/Portal
  nohup dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll --urls http://127.0.0.1:8089 > portal.log 2>&1 &
  until (echo > /dev/tcp/127.0.0.1/8089) 2>/dev/null; do sleep 0.5; done
fi
PATH="$PWD/stubs:$PATH" mono src/bin/Debug/net48/Client.exe
