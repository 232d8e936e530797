#!/bin/bash
# Starts the Valsato Windows Forms program on the TFS stand-in: installs what is missing (Mono, Xvfb),
# builds it, registers the Team Explorer stand-in with a copy of the sample server data (made once, so the
# work items saved stay between runs) and runs the program, under Xvfb where there is no display.
# Arguments go to the program (e.g. /discovery).
cd "$(dirname "$0")"
missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v xvfb-run >/dev/null || missing="$missing xvfb"
command -v xauth >/dev/null || missing="$missing xauth"
if [ -n "$missing" ]; then
	apt-get update -q && apt-get install -y -q $missing || exit 1
fi
dotnet build 006_Valsato/Valsato.csproj -nologo -v q -clp:ErrorsOnly || exit 1
dotnet build stubs/TeamExplorerSetup/TeamExplorerSetup.csproj -nologo -v q -clp:ErrorsOnly || exit 1
data="${VALSATO_SERVER_DATA:-$HOME/.local/share/valsato/SampleServer.xml}"
if [ ! -f "$data" ]; then
	mkdir -p "$(dirname "$data")" && cp stubs/TeamFoundation/SampleServer.xml "$data" || exit 1
fi
mono stubs/TeamExplorerSetup/bin/Debug/net48/TeamExplorerSetup.exe http://localhost:8080/tfs "$data" || exit 1
display=""
[ -z "$DISPLAY" ] && display="xvfb-run -a"
exec $display mono 006_Valsato/bin/Debug/net48/Valsato.exe "$@"
