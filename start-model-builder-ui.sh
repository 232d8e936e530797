#!/bin/bash
# Starts Valsato.Model.BuilderUI on the stand-ins (stubs/start-program.sh); an optional argument names a
# .wimd model to open.
cd "$(dirname "$0")"
. stubs/start-program.sh
start_program Valsato.Model.BuilderUI/Valsato.Model.BuilderUI.csproj Valsato.Model.BuilderUI/bin/Debug/net48/Valsato.Model.BuilderUI.exe "$@"
