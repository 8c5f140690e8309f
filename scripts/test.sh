#!/bin/bash
# Installs, builds and starts the site (scripts/start.sh), runs the tests against it, and closes
# with a line "N passed, N failed".
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
bash "$ROOT/scripts/start.sh"
export PWSH="$ROOT/.tools/pwsh" PSADMIN_URL="http://localhost:${PSADMIN_PORT:-8080}"
set +e
dotnet test "$ROOT/tests/PSAdmin.Tests" -nologo 2>&1 | tee "$ROOT/.tools/test.log"
status=${PIPESTATUS[0]}
summary=$(grep -E "Failed: +[0-9]+, Passed: +[0-9]+" "$ROOT/.tools/test.log" | tail -1)
passed=$(echo "$summary" | sed -nE 's/.*Passed: +([0-9]+).*/\1/p')
failed=$(echo "$summary" | sed -nE 's/.*Failed: +([0-9]+),.*/\1/p')
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
