#!/usr/bin/env bash
# Stops what start.sh started (the pids it wrote to $DEVICE_STANDIN_DIR/pids).
state=${DEVICE_STANDIN_DIR:-/tmp/valtanix-devices}
[ -f "$state/pids" ] || exit 0
while read -r pid; do
  [ -n "$pid" ] && kill "$pid" 2>/dev/null
done <"$state/pids"
rm -f "$state/pids"
