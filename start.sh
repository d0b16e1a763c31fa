#!/usr/bin/env bash
# Builds and starts the program, with the ticket service stand-in (stubs/TicketControlServer)
# running in the background on the port of src/Config.txt; under xvfb-run where there is no display.
set -e
cd "$(dirname "$0")"
dotnet build stubs/TicketControlServer
dotnet build src
mono stubs/TicketControlServer/bin/Debug/net48/TicketControlServer.exe &
SERVER=$!
trap "kill $SERVER" EXIT
XVFB=
[ -n "${DISPLAY:-}" ] || XVFB="xvfb-run -a"
MONO_IOMAP=all $XVFB mono src/bin/Debug/net48/RalvaVik.exe
