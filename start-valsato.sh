#!/bin/bash
# Starts the Valsato Windows Forms program on the stand-ins: installs what is missing (Mono, Xvfb, gcc),
# builds it, registers the Team Explorer stand-in with a copy of the sample server data (made once, so the
# work items saved stay between runs), starts the SharePoint stand-in and runs the program, under Xvfb
# where there is no display.
# Arguments go to the program (e.g. /discovery).
cd "$(dirname "$0")"
missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v xvfb-run >/dev/null || missing="$missing xvfb"
command -v xauth >/dev/null || missing="$missing xauth"
command -v gcc >/dev/null || missing="$missing gcc"
if [ -n "$missing" ]; then
	apt-get update -q && apt-get install -y -q $missing || exit 1
fi
for project in 006_Valsato/Valsato.csproj stubs/TeamExplorerSetup/TeamExplorerSetup.csproj stubs/SharePoint/SharePointStandIn.csproj; do
	dotnet build $project -nologo -v q -clp:ErrorsOnly || exit 1
done
data="${VALSATO_SERVER_DATA:-$HOME/.local/share/valsato/SampleServer.xml}"
if [ ! -f "$data" ]; then
	mkdir -p "$(dirname "$data")" && cp stubs/TeamFoundation/SampleServer.xml "$data" || exit 1
fi
. stubs/stand-ins.sh "$data"
display=""
[ -z "$DISPLAY" ] && display="xvfb-run -a"
$display mono 006_Valsato/bin/Debug/net48/Valsato.exe "$@"
status=$?
stop_stand_ins
exit $status
