#!/bin/sh
# Builds everything and runs all tests under Mono: starts Xvfb (when no display is set) and
# PostgreSQL on 127.0.0.1 first. xunit's summary line is "Total: N, Errors: N, Failed: N, Skipped: N".
set -eu
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"

if [ -z "${DISPLAY:-}" ]; then
    Xvfb :97 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    export DISPLAY=:97
    sleep 1
fi
sh tools/start-postgres.sh

dotnet build tests/RhinoPersonObject.Tests.csproj -nologo -v q
dotnet build example/RhinoHost.csproj -nologo -v q
RUNNER=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
mono "$RUNNER" tests/bin/Debug/net48/RhinoPersonObject.Tests.dll -parallel none -noshadow "$@"
