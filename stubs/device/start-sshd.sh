#!/bin/bash
# Stands in for the device: the Upload UFF / Upload XML / Download XML dialogs reach the device
# by SCP, Connect to Device Console by SSH. Debian's openssh-server, listening on 127.0.0.1
# port 2222 with a local test account, takes its place. Run as root; running it again while
# sshd listens changes nothing.
#   account: acedevice   password: acedevice   home: /home/acedevice
set -e

PORT=2222
DEVICE_USER=acedevice
DEVICE_PASSWORD=acedevice

listening() {
    (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null
}

if ! id "$DEVICE_USER" >/dev/null 2>&1; then
    useradd --create-home --shell /bin/bash "$DEVICE_USER"
fi
echo "$DEVICE_USER:$DEVICE_PASSWORD" | chpasswd

# The missing host keys, and the privilege separation folder sshd needs.
ssh-keygen -A >/dev/null
mkdir -p /run/sshd

if listening; then
    exit 0
fi

# Password logins checked against the local account (no PAM, which containers often lack).
/usr/sbin/sshd -p "$PORT" -o ListenAddress=127.0.0.1 \
    -o PasswordAuthentication=yes -o UsePAM=no \
    -o PidFile=/run/sshd-ace-device.pid

for i in $(seq 1 50); do
    if listening; then
        exit 0
    fi
    sleep 0.1
done
echo "sshd did not start listening on 127.0.0.1:$PORT" >&2
exit 1
