# Sourced by run-tests.sh and stubs/start-program.sh from the repository root, once the solution is built.
# Registers the Team Explorer stand-in for http://localhost:8080/tfs with the server data file $1, builds
# the shell stand-in (libshell32.so, found through LD_LIBRARY_PATH) and starts the SharePoint stand-in;
# a SharePoint stand-in that already runs keeps serving. Calling stop_stand_ins stops the one started.
gcc -shared -fPIC -o stubs/Shell32/libshell32.so stubs/Shell32/shell32.c || exit 1
export LD_LIBRARY_PATH="$PWD/stubs/Shell32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
mono stubs/TeamExplorerSetup/bin/Debug/net48/TeamExplorerSetup.exe http://localhost:8080/tfs "$1" >/dev/null || exit 1
mono stubs/SharePoint/bin/Debug/net48/SharePointStandIn.exe &
sharepoint=$!
sleep 2
stop_stand_ins() {
	kill "$sharepoint" 2>/dev/null
}
