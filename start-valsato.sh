#!/bin/bash
# Starts the Valsato Windows Forms program on the stand-ins (stubs/start-program.sh); the arguments go to
# the program (e.g. /discovery).
cd "$(dirname "$0")"
. stubs/start-program.sh
start_program Valsato/Valsato.csproj Valsato/bin/Debug/net48/Valsato.exe "$@"
