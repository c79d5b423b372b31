#!/usr/bin/env bash
# The start: builds the solution, then runs MainScreen.exe on the typed commands read from standard input.
set -e
cd "$(dirname "$0")"
dotnet build Rio4.sln -nologo -v q > run.build.log 2>&1 || { cat run.build.log; exit 1; }
export PATH="$PWD/stubs/print:$PATH" RIO4_RUN="${RIO4_RUN:-$PWD/run}"
mono example/bin/Debug/net48/MainScreen.exe
