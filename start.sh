#!/usr/bin/env bash
# Starts a program under Mono in the run folder ./run (git-ignored), prepared on first use as the
# Windows host it expects, with the stand-ins of stubs/ in place of what Mono lacks.
#   bash start.sh CheckWWANStatus
#   bash start.sh SMSProvisionApp FirstAuth|InitialWWAN|SendMessage   (needs a display)
# Delete run/ to start afresh.
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
run="$root/run"
export MONO_REGISTRY_PATH="$run/registry" HOME="$run/home" MONO_TRACE_LISTENER=Console.Out
export PATH="$root/stubs:$PATH" SMSLOCK_STORE="$run/smslock.txt"
export NET_EXE_LOG="$run/net.log" WANANC_LOG="$run/wananc.log"

if [ ! -d "$run" ]; then
    # Keys that Windows always has, and the wireless switch on.
    mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/hardware/devicemap" "$HOME/.mono/registry/CurrentUser/software"
    wireless-switch 0
    # The broadband tool: its key under HKCU, the file that InitialWWAN checks, the path that
    # Mono's Process.Start runs and the working directory that it passes.
    mkdir -p "$HOME/.mono/registry/CurrentUser/software/lenovo/mobilebroadbandconnect"
    tool="$run/C:/Program Files/Lenovo/Mobile Broadband Connect"
    mkdir -p "$tool" "$tool\\"
    cp "$root/stubs/Wananc.exe" "$tool/Wananc.exe"
    cp "$root/stubs/Wananc.exe" "$run/C:\\Program Files\\Lenovo\\Mobile Broadband Connect\\Wananc.exe"
fi

cd "$run"
case "${1:-}" in
    CheckWWANStatus) exec mono "$root/001_CheckWWANStatus/bin/Debug/net48/CheckWWANStatus.exe" ;;
    SMSProvisionApp) exec mono "$root/002_SolroLor/bin/Debug/net48/SMSProvisionApp.exe" "${2:-}" ;;
    *) echo "usage: bash start.sh CheckWWANStatus | bash start.sh SMSProvisionApp SCREEN" >&2; exit 1 ;;
esac
