#!/usr/bin/env bash
# Stand-in for Gmail, Yahoo and other IMAP servers: runs Debian's dovecot on loopback for one user.
#   imap-server.sh start DIR PORT USER PASSWORD   mail goes to DIR/mail/USER/Maildir, a folder a folder;
#                                                 plain IMAP; port 993 takes TLS from the start with DIR/cert.pem
#                                                 (made for imap.gmail.com and imap.mail.yahoo.com)
#   imap-server.sh stop DIR
set -eu
dir=$(realpath -m "$2")
if [ "$1" = stop ]; then
    pid=$(cat "$dir/run/master.pid")
    kill "$pid"
    while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
    exit 0
fi
port=$3
mkdir -p "$dir/run" "$dir/state" "$dir/mail"
echo "$4:{PLAIN}$5" > "$dir/users"
[ -f "$dir/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=imap.gmail.com \
    -addext "subjectAltName=DNS:imap.gmail.com,DNS:imap.mail.yahoo.com,DNS:localhost,IP:127.0.0.1" \
    -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
# dovecot keeps no mail as root: root's mail goes to the user nobody.
uid=$(id -u) gid=$(id -g)
if [ "$uid" = 0 ]; then uid=$(id -u nobody) gid=$(id -g nobody); chown "$uid:$gid" "$dir/mail"; fi
if [ "$port" = 993 ]; then ssl=required imap=0 imaps=993; else ssl=no imap=$port imaps=0; fi
sed -e "s#@DIR@#$dir#g" -e "s#@SSL@#$ssl#" -e "s#@IMAP@#$imap#" -e "s#@IMAPS@#$imaps#" -e "s#@UID@#$uid#" -e "s#@GID@#$gid#" \
    "$(dirname "$0")/dovecot.conf" > "$dir/dovecot.conf"
dovecot -c "$dir/dovecot.conf"
for i in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0
    sleep 0.1
done
echo "dovecot did not start: see $dir/dovecot.log" >&2
exit 1
