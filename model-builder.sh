#!/bin/bash
# Runs Valsato.Model.Builder with the given arguments in the current folder: installs Mono when it is missing
# and builds the program first. Example, from the repository root:
#   ./model-builder.sh -model Valsato.Model.Builder/Sample.wimd -code vb
root="$(cd "$(dirname "$0")" && pwd)"
command -v mono >/dev/null || { apt-get update -q && apt-get install -y -q mono-complete; } || exit 1
build=$(dotnet build "$root/Valsato.Model.Builder/Valsato.Model.Builder.csproj" -nologo -v q 2>&1) || { echo "$build" >&2; exit 1; }
exec mono "$root/Valsato.Model.Builder/bin/Debug/net48/Valsato.Model.Builder.exe" "$@"
