#!/usr/bin/env bash
# Builds every project of the solution into bin/; "bash build.sh test" then runs the tests under
# mono (inside xvfb-run, since the tests make windows) and prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DravoTec.slnx -nologo -v quiet -clp:ErrorsOnly
if [ "${1:-}" = "test" ]; then
  rm -f bin/test-results.xml
  status=0
  xvfb-run -a mono bin/runner/xunit.console.exe bin/ValnoVo.Tests.dll -noshadow -xml bin/test-results.xml "${@:2}" || status=$?
  python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('bin/test-results.xml').getroot().find('assembly')
print('tests: %s passed, %s failed, %s skipped' % (a.get('passed'), a.get('failed'), a.get('skipped')))
PY
  exit $status
fi
