# Sourced by the start commands from the repository root: start-program PROJECT EXE [ARGUMENTS...]
# installs what is missing (Mono, Xvfb, gcc), builds the program and the stand-ins, registers the Team
# Explorer stand-in with a copy of the sample server data (made once, so the work items saved stay between
# runs), starts the SharePoint stand-in and runs the program, under Xvfb where there is no display.
# install_missing, also called by run-tests.sh, installs what the programs and stand-ins need.
install_missing() {
	local missing=""
	command -v mono >/dev/null || missing="$missing mono-complete"
	command -v xvfb-run >/dev/null || missing="$missing xvfb"
	command -v xauth >/dev/null || missing="$missing xauth"
	command -v gcc >/dev/null || missing="$missing gcc"
	if [ -n "$missing" ]; then
		apt-get update -q && apt-get install -y -q $missing || return 1
	fi
}

start_program() {
	local project="$1" exe="$2"
	shift 2
	install_missing || return 1
	for build in "$project" stubs/TeamExplorerSetup/TeamExplorerSetup.csproj stubs/SharePoint/SharePointStandIn.csproj; do
		dotnet build "$build" -nologo -v q -clp:ErrorsOnly || return 1
	done
	local data="${VALSATO_SERVER_DATA:-$HOME/.local/share/valsato/SampleServer.xml}"
	if [ ! -f "$data" ]; then
		mkdir -p "$(dirname "$data")" && cp stubs/TeamFoundation/SampleServer.xml "$data" || return 1
	fi
	. stubs/stand-ins.sh "$data"
	local display=""
	[ -z "$DISPLAY" ] && display="xvfb-run -a"
	$display mono "$exe" "$@"
	local status=$?
	stop_stand_ins
	return $status
}
