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
# Each program's windows run in a test process of their own: Mono's Windows Forms is not steady with the
# message loops of two programs in one process.
passed=0
failed=0
status=0
for filter in "-noclass Valsato.Tests.ModelBuilderUITests" "-class Valsato.Tests.ModelBuilderUITests"; do
	log=$(mktemp)
	$display mono "$runner" tests/Valsato.Tests/bin/Debug/net48/Valsato.Tests.dll -noshadow $filter 2>&1 | tee "$log"
	[ "${PIPESTATUS[0]}" -eq 0 ] || status=1
	summary=$(grep -E 'Total: [0-9]+' "$log" | tail -1)
	rm -f "$log"
	if [ -z "$summary" ]; then
		failed=$((failed + 1))
		status=1
		continue
	fi
	total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
	bad=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
	errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
	skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
	passed=$((passed + total - bad - errors - skipped))
	failed=$((failed + bad + errors))
done
echo "$passed passed, $failed failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ]
