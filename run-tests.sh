#!/bin/bash
# Installs what is missing (Mono, Xvfb, gcc), builds the whole solution and runs the tests under Mono.
# The last line printed is "N passed, N failed"; the exit status is non-zero when the build or a test fails.
set -o pipefail
cd "$(dirname "$0")"
. stubs/start-program.sh
install_missing || exit 1
dotnet build Valsato.sln -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
# The stand-ins, the Team Explorer one registered with a copy of the sample server data.
data="${TMPDIR:-/tmp}/valsato-test-server.xml"
cp stubs/TeamFoundation/SampleServer.xml "$data"
. stubs/stand-ins.sh "$data" >/dev/null
trap stop_stand_ins EXIT
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
display=""
[ -z "$DISPLAY" ] && display="xvfb-run -a"
log=$(mktemp)
$display mono "$runner" tests/Valsato.Tests/bin/Debug/net48/Valsato.Tests.dll -noshadow 2>&1 | tee "$log"
status=$?
summary=$(grep -E 'Total: [0-9]+' "$log" | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
rm -f "$log"
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$((failed + errors))" -eq 0 ]
