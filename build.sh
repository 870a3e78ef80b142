#!/usr/bin/env bash
# Builds every project of the solution into bin/; "bash build.sh test" then runs the tests under
# mono inside xvfb-run and prints "tests: N passed, N failed, N skipped". Each folder of tests/
# runs in a process of its own, so that the windows one area leaves to the X display do not
# reach another's.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DravoTec.slnx -nologo -v quiet -clp:ErrorsOnly
if [ "${1:-}" = "test" ]; then
  rm -f bin/test-results-*.xml
  # The tests and the programs they start get a home of their own for the run: Mono's registry
  # (the machine's hive where MONO_REGISTRY_PATH points, the user's under HOME) and the user's
  # folders, so that the machine's are left as they were.
  home=$(mktemp -d)
  trap 'rm -rf "$home"' EXIT
  export HOME=$home MONO_REGISTRY_PATH=$home/registry
  unset XDG_CONFIG_HOME XDG_DATA_HOME
  status=0
  for dir in tests/*/; do
    area=$(basename "$dir")
    namespaces=$(grep -rhoP '^\s*namespace\s+\K[\w.]+' "$dir" --include=*.cs | sort -u)
    # only the folders that Tests.csproj compiles
    grep -q "Include=\"$area/" tests/Tests.csproj && grep -rqE '\[(Fact|Theory)' "$dir" --include=*.cs || continue
    args=()
    for ns in $namespaces; do args+=(-namespace "$ns"); done
    echo "== $area"
    xvfb-run -a mono bin/runner/xunit.console.exe bin/ValnoVo.Tests.dll -noshadow "${args[@]}" \
      -xml "bin/test-results-$area.xml" "${@:2}" || status=1
  done
  python3 - <<'PY'
import glob, xml.etree.ElementTree as ET
totals = [0, 0, 0]
for path in glob.glob('bin/test-results-*.xml'):
    a = ET.parse(path).getroot().find('assembly')
    if a is None or a.get('total') is None:
        continue
    for i, key in enumerate(('passed', 'failed', 'skipped')):
        totals[i] += int(a.get(key))
print('tests: %d passed, %d failed, %d skipped' % tuple(totals))
PY
  exit $status
fi
