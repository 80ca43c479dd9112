#!/usr/bin/env bash
# Stand-in for the SylaLix pedal (a device reached over SSH and SFTP): Debian's OpenSSH server
# on 127.0.0.1, with a user whose home is the pedal's firmware folder.
# Its port, user, password and folder are the example's settings (examples/FirmwareUpdate/Program.cs).
# Running it twice is harmless: what exists stays, a running server is left running.
set -euo pipefail

PORT=2222
PEDAL_USER=update
PEDAL_PASSWORD=pedal-stand-in
ROOT=/var/lib/sylalix-pedal
FIRMWARE_FOLDER=$ROOT/firmware
STATE=$ROOT/sshd

SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO=sudo

if [ ! -x /usr/sbin/sshd ]; then
  $SUDO apt-get update -q
  $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y -q openssh-server
fi

$SUDO mkdir -p "$STATE" /run/sshd
if ! id "$PEDAL_USER" >/dev/null 2>&1; then
  $SUDO useradd --home-dir "$FIRMWARE_FOLDER" --create-home --shell /bin/bash "$PEDAL_USER"
fi
echo "$PEDAL_USER:$PEDAL_PASSWORD" | $SUDO chpasswd

[ -f "$STATE/host_ed25519_key" ] || $SUDO ssh-keygen -q -t ed25519 -N "" -f "$STATE/host_ed25519_key"

$SUDO tee "$STATE/sshd_config" >/dev/null <<CONFIG
Port $PORT
ListenAddress 127.0.0.1
HostKey $STATE/host_ed25519_key
PidFile $STATE/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
PermitRootLogin no
AllowUsers $PEDAL_USER
Subsystem sftp internal-sftp
CONFIG

if [ -f "$STATE/sshd.pid" ] && $SUDO kill -0 "$(cat "$STATE/sshd.pid")" 2>/dev/null; then
  echo "pedal stand-in already running on 127.0.0.1:$PORT"
else
  $SUDO /usr/sbin/sshd -f "$STATE/sshd_config"
  echo "pedal stand-in started on 127.0.0.1:$PORT (user $PEDAL_USER, folder $FIRMWARE_FOLDER)"
fi
