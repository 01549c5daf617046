#!/usr/bin/env bash
# Builds everything and runs the tests under Mono, with the stand-ins: the S3 file server (stubs/s3) on
# 127.0.0.1 and the unit (stubs/HidDfu, built by the test project).
set -euo pipefail
cd "$(dirname "$0")/.."
export S3_STUB_PIDFILE="${TMPDIR:-/tmp}/s3stub.$$.pid"
eval "$(bash stubs/s3/start.sh "${S3_PORT:-5055}")"
trap 'kill "$(cat "$S3_STUB_PIDFILE")" 2>/dev/null || true' EXIT
MONO_IOMAP=all timeout 2400 xvfb-run -a dotnet test SB_Setting_Tool.slnx "$@"
