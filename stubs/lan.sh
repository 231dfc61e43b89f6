#!/bin/bash
# Stand-in for the LAN with a door controller: namespaces lanpc (192.168.77.1, the PC) and landev
# (192.168.77.2, runs bin/stubs/DoorDevice.exe) joined by a veth pair; runs COMMAND inside lanpc.
# Usage: lan.sh COMMAND [ARGS...] | lan.sh --start-device | lan.sh --stop-device
# COMMAND starts the device first if it is not running.
set -e
EXE=$(cd "$(dirname "$0")/.." && pwd)/bin/stubs/DoorDevice.exe
PID=/run/belretra-doordevice.pid
LOG=/tmp/belretra-doordevice.log
ARGS=(--sn 2024000000000001 --type 21 --doors 4 --termid 1 --ip 192.168.77.2 --mask 255.255.255.0
      --gw 192.168.77.1 --serip 192.168.77.1 --serport 14444 --wifi BelreTraLan --wifipwd 12345678)

setup()
{
    for ns in lanpc landev; do
        [ -e /run/netns/$ns ] || ip netns add $ns
        ip -n $ns link set lo up
    done
    if ! ip -n lanpc link show veth-lanpc >/dev/null 2>&1; then
        ip -n landev link del veth-landev 2>/dev/null || true
        ip link add veth-lanpc netns lanpc type veth peer name veth-landev netns landev
    fi
    ip -n lanpc addr replace 192.168.77.1/24 dev veth-lanpc
    ip -n landev addr replace 192.168.77.2/24 dev veth-landev
    ip -n lanpc link set veth-lanpc up
    ip -n landev link set veth-landev up
    ip -n lanpc route replace default dev veth-lanpc
    mkdir -p /etc/netns/lanpc
    printf '127.0.0.1 localhost\n192.168.77.1 %s\n' "$(hostname)" > /etc/netns/lanpc/hosts
}

running()
{
    [ -s $PID ] && kill -0 "$(cat $PID)" 2>/dev/null && grep -q DoorDevice.exe /proc/"$(cat $PID)"/cmdline
}

start_device()
{
    running && return 0
    [ -f "$EXE" ] || { echo "lan.sh: $EXE is not built (dotnet build stubs/DoorDevice/DoorDevice.csproj)" >&2; exit 1; }
    setsid bash -c 'echo $$ > "$0"; exec ip netns exec landev mono "$@"' $PID "$EXE" "${ARGS[@]}" </dev/null >>$LOG 2>&1 9>&- &
    for i in $(seq 50); do
        ip netns exec landev ss -Hlun 'sport = :14440' | grep -q . && return 0
        sleep 0.1
    done
    echo "lan.sh: the door device did not start, see $LOG" >&2
    exit 1
}

stop_device()
{
    if running; then kill "$(cat $PID)"; fi
    while running; do sleep 0.1; done
    rm -f $PID
}

[ $# -gt 0 ] || { sed -n 4,5p "$0" >&2; exit 2; }
exec 9>/run/belretra-lan.lock
flock 9
setup
case "$1" in
    --stop-device) stop_device ;;
    --start-device) start_device ;;
    *) start_device; exec ip netns exec lanpc "$@" 9>&- ;;
esac
