#!/usr/bin/env bash
# Starts the add-in here with its stand-ins: builds the solution, starts the EvdezaMail server
# stand-in on 127.0.0.1:8642 unless it runs already (its consent links go to server.log), and runs
# the Outlook stand-in host on a copy of the sample profile, with EVDEZA_SERVERS pointing the
# add-in at the server stand-in.
#   bash stubs/start.sh <account> [<mail>] [<control-id> | region]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
work=${EVDEZA_WORK:-$HOME/evdeza-run}
dotnet build "$here/../AntiSpamOutlookAddin.sln" --nologo -v q >/dev/null
mkdir -p "$work"
[ -d "$work/Outlook" ] || cp -r "$here/profile/Outlook" "$work/"
if ! curl -s -o /dev/null "http://127.0.0.1:8642/"; then
  nohup mono "$here/EvdezaServer/bin/Debug/net48/EvdezaServer.exe" 8642 --ediscovery evdeza-demo.com >> "$work/server.log" 2>&1 &
  sleep 2
fi
export EVDEZA_SERVERS="$here/servers-local.txt"
host=("mono" "$here/OutlookHost/bin/Debug/net48/OutlookHost.exe" "$work/Outlook" "$@")
if [ -n "${DISPLAY:-}" ]; then "${host[@]}"; else xvfb-run -a "${host[@]}"; fi
