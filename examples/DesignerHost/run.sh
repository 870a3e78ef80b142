#!/usr/bin/env bash
# Starts the chart designer host example (examples/DesignerHost) from the build output in bin/:
# first the stand-in extension web service on loopback, registered in the registry as the
# installer would (the install folder bin/, its URL and the extensions found in bin/), then the
# host; the service is stopped when the host closes. Run under a display, e.g.:
#   xvfb-run -a bash examples/DesignerHost/run.sh
set -euo pipefail
bin="$(cd "$(dirname "$0")/../../bin" && pwd)"
export MONO_IOMAP=all
mono "$bin/DravoTec.ExtensionService.exe" --install "$bin" --path "$bin" --url "${DRAVOTEC_SERVICE_URL:-http://127.0.0.1:8765/ExtensionService/WebService.asmx}" < /dev/null &
service=$!
trap 'kill $service 2>/dev/null || true' EXIT
mono "$bin/DravoTec.DesignerHost.exe"
