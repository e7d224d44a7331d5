#!/usr/bin/env bash
# Starts the device stand-in in the background (stop it with stop.sh; needs root for ports < 1024):
#   fake encoder 127.0.0.2, fake decoder 127.0.0.3: HTTPS on 443 (self-signed certificate made at start),
#   UPnP description documents at http://127.0.0.2:80/description.xml and http://127.0.0.3:80/description.xml,
#   and an anonymous-write FTP server (Debian's python3-pyftpdlib) on port 21 of each address, whose
#   failsafe/ folder the device lists and deletes from.
# Builds the program if needed, waits until everything answers, and writes the pids to $DEVICE_STANDIN_DIR/pids.
# Environment (optional): DEVICE_STANDIN_DIR (default /tmp/valtanix-devices), ENCODER_ADDRESS, DECODER_ADDRESS.
set -u
here=$(cd "$(dirname "$0")" && pwd)
state=${DEVICE_STANDIN_DIR:-/tmp/valtanix-devices}
encoder=${ENCODER_ADDRESS:-127.0.0.2}
decoder=${DECODER_ADDRESS:-127.0.0.3}

"$here/stop.sh" >/dev/null 2>&1
mkdir -p "$state/encoder/failsafe" "$state/decoder/failsafe" "$state/app"

# Build, then run a copy, so that a later build of the solution never overwrites the running program.
if ! dotnet build "$here/DeviceStandIn.csproj" -c Release -v q -nologo >"$state/build.log" 2>&1; then
  cat "$state/build.log"; echo "device stand-in: build failed" >&2; exit 1
fi
cp -r "$here/bin/Release/net10.0/." "$state/app/"

if [ ! -x /usr/bin/python3 ] || ! /usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null; then
  echo "device stand-in: python3-pyftpdlib is not installed (apt-get install python3-pyftpdlib)" >&2; exit 1
fi

: >"$state/pids"
for dev in encoder decoder; do
  address=${!dev}
  nohup /usr/bin/python3 -m pyftpdlib -i "$address" -p 21 -w -d "$state/$dev" >"$state/ftp-$dev.log" 2>&1 &
  echo $! >>"$state/pids"
done
nohup dotnet "$state/app/DeviceStandIn.dll" encoder="$encoder" decoder="$decoder" \
  encoderFtpRoot="$state/encoder" decoderFtpRoot="$state/decoder" >"$state/devices.log" 2>&1 &
echo $! >>"$state/pids"

for i in $(seq 1 60); do
  ok=1
  for address in "$encoder" "$decoder"; do
    curl -s -o /dev/null -m 2 "http://$address/description.xml" || ok=0
    (exec 3<>"/dev/tcp/$address/21") 2>/dev/null || ok=0
  done
  if [ $ok = 1 ]; then
    echo "device stand-in: encoder https://$encoder, decoder https://$decoder answer (logs in $state)"
    exit 0
  fi
  sleep 1
done
echo "device stand-in: not answering after 60 s" >&2
cat "$state/devices.log" "$state"/ftp-*.log >&2
exit 1
