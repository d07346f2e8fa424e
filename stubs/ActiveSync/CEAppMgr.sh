#!/bin/sh
# Stand-in for ActiveSync's application manager CEAppMgr.exe "<ini file>": installs the ini's component on the Pocket PC of the RAPI
# stand-in (the folder $RAPI_DEVICE): each CabFiles entry names a folder beside the ini whose files are copied onto the device
# with their dates (a CAB keeps its files' dates; the install compares them with the setup's versions).
ini="$1"
device="${RAPI_DEVICE:-$HOME/.local/share/ActiveSyncDevice}"
[ -f "$ini" ] && [ -d "$device" ] || exit 1
for cab in $(sed -n 's/^[[:space:]]*CabFiles[[:space:]]*=[[:space:]]*//p' "$ini" | tr -d '\r' | tr ',' ' '); do
    cp -Rp "$(dirname "$ini")/$cab/." "$device/" || exit 1
done
