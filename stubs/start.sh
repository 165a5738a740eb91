#!/usr/bin/env bash
# Starts the program with three stand-in devices inside a private network namespace that has only
# lo: a V3 device at 127.0.0.2, a V3 device with broadcast reject at 127.0.0.3 and a V1-only device
# at 127.0.0.4. The window opens on the current display; closing it stops the stand-ins.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/device -v q -nologo >/dev/null
export FONTCONFIG_FILE="$PWD/stubs/fonts.conf"
# The unicast box starts on the first stand-in, not on the address typed in the designer.
export MELDAREL_UNICAST_ADDRESS=127.0.0.2
exec unshare --net bash -c '
  ip link set lo up
  ip link set lo multicast on
  device="mono stubs/device/bin/Debug/net48/Device.exe"
  $device --ip 127.0.0.2 --mac 00:A0:B0:00:00:02 --serial SN-0002 &
  $device --ip 127.0.0.3 --mac 00:A0:B0:00:00:03 --serial SN-0003 --broadcast-reject &
  $device --ip 127.0.0.4 --mac 00:A0:B0:00:00:04 --serial SN-0004 --v1-only &
  trap "kill \$(jobs -p) 2>/dev/null" EXIT
  mono src/bin/Debug/net48/RalreNor.exe
'
