#!/bin/bash
# Starts the Valsato Windows Forms program on the stand-ins (stubs/start-program.sh); the arguments go to
# the program (e.g. /discovery).
cd "$(dirname "$0")"
. stubs/start-program.sh
start_program 006_Valsato/Valsato.csproj 006_Valsato/bin/Debug/net48/Valsato.exe "$@"
