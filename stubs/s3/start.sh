#!/usr/bin/env bash
# Stand-in for the S3 file server (bucket "bcomu"), for tests and trying the program: moto_server + sample content.
# Usage: start.sh [PORT]   (default 5055). PID goes to $S3_STUB_PIDFILE or ${TMPDIR:-/tmp}/s3stub.pid.
# Prints only "export AWS_ENDPOINT_URL_S3=..." on stdout; progress goes to stderr.
set -euo pipefail
PORT="${1:-5055}"
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
URL="http://127.0.0.1:$PORT"
PIDFILE="${S3_STUB_PIDFILE:-${TMPDIR:-/tmp}/s3stub.pid}"
up() { curl -s -o /dev/null "$URL/" 2>/dev/null; }

if up; then
  echo "s3 stub: server already answers on $URL, re-uploading" >&2
else
  LOGDIR="$(mktemp -d "${TMPDIR:-/tmp}/s3stub.XXXXXX")"
  echo "s3 stub: starting moto_server on $URL (log: $LOGDIR/moto.log)" >&2
  nohup moto_server -H 127.0.0.1 -p "$PORT" >"$LOGDIR/moto.log" 2>&1 &
  PID=$!
  echo "$PID" >"$PIDFILE"
  for _ in $(seq 60); do up && break; kill -0 "$PID" 2>/dev/null || break; sleep 0.5; done
  if ! up; then
    echo "s3 stub: moto_server did not come up (waited up to 30 s), see $LOGDIR/moto.log" >&2
    kill "$PID" 2>/dev/null || true
    exit 1
  fi
  echo "s3 stub: up, pid $PID (in $PIDFILE)" >&2
fi
python3 "$HERE/upload.py" "$URL" >&2
echo "export AWS_ENDPOINT_URL_S3=$URL"
