#!/usr/bin/env bash
# The start: builds the solution, starts the Rio4WCF replacement, then runs MainScreen.exe on the typed commands read from standard input.
set -e
cd "$(dirname "$0")"
dotnet build Rio4.sln -nologo -v q > run.build.log 2>&1 || { cat run.build.log; exit 1; }
export PATH="$PWD/stubs/print:$PATH" RIO4_RUN="${RIO4_RUN:-$PWD/run}"
export LCPRINTER_SPOOL="${LCPRINTER_SPOOL:-$RIO4_RUN/spool}"
mono stubs/Rio4WCF/bin/Debug/net48/Rio4WCF.exe http://localhost:8080/Rio4WCF/ &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null && break; sleep 0.1; done
mono example/bin/Debug/net48/MainScreen.exe http://localhost:8080/Rio4WCF
