#!/usr/bin/env bash
# Builds the solution and runs its tests under Mono and Xvfb, installing from Debian's packages
# what the machine lacks. Prints "N passed, N failed" last; exits non-zero when anything fails.
set -eu
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
dotnet build DralaviaNote.sln -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
export HOME=$(mktemp -d) # the tests keep their settings and notes away from the user's
set +e
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x800x24" mono "$runner" tests/bin/Debug/net48/DralaviaNote.Tests.dll -noshadow 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -n 1)
rm -f "$log"
if [ -z "$summary" ]; then
    echo "no test summary"
    exit 1
fi
read -r total errors failed skipped <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit "$status"
