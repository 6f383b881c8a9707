#!/bin/sh
# Starts the portal stand-in (stubs/Portal) on 127.0.0.1:8089, then the client pointed at it by
# stubs/Client.exe.config, with the browser stand-in stubs/iexplore.exe on PATH.
set -e
cd "$(dirname "$0")"
dotnet build -v q src/Client.csproj
dotnet build -v q stubs/Portal
cp stubs/Client.exe.config src/bin/Debug/net48/Client.exe.config
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll --urls http://127.0.0.1:8089 &
portal=$!
trap 'kill $portal' EXIT
PATH="$PWD/stubs:$PATH" mono src/bin/Debug/net48/Client.exe
