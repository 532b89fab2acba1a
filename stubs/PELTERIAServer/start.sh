#!/usr/bin/env bash
# Starts the PELTERIA server stand-in in the background on 127.0.0.1:443 (admin API on
# 127.0.0.1:8444); log in $PELTERIA_DATA (default ./data)/server.log, pid in server.pid.
set -euo pipefail
cd "$(dirname "$0")"
data=${PELTERIA_DATA:-$PWD/data}
mkdir -p "$data"
PELTERIA_DATA="$data" nohup python3 server.py --port "${PELTERIA_PORT:-443}" >"$data/server.log" 2>&1 &
echo $! > "$data/server.pid"
for _ in $(seq 50); do
  grep -q "stand-in on" "$data/server.log" && exit 0
  kill -0 "$(cat "$data/server.pid")" 2>/dev/null || break
  sleep 0.1
done
cat "$data/server.log" >&2; exit 1
