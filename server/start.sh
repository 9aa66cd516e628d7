#!/usr/bin/env bash
# Starts the local Prosody (server/prosody.cfg.lua) on 127.0.0.1: plain c2s on 5222, direct TLS on 5223.
# Installs prosody when it is missing, makes a local CA and a certificate for localhost, and trusts the CA.
# Safe to call twice: a server that already answers is left running.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dir=/tmp/agsxmpp-prosody
up() { (exec 3<>/dev/tcp/127.0.0.1/5222 && exec 4<>/dev/tcp/127.0.0.1/5223) 2>/dev/null; }
if ! command -v prosody >/dev/null; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -q >/dev/null
    apt-get install -y -q prosody openssl ca-certificates >/dev/null
    service prosody stop >/dev/null 2>&1 || true
fi
up && exit 0
mkdir -p "$dir/certs" "$dir/data"
cd "$dir/certs"
if [ ! -f localhost.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=agsXMPP local CA" -keyout ca.key -out ca.crt 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout localhost.key -out localhost.csr 2>/dev/null
    printf 'subjectAltName=DNS:localhost\nbasicConstraints=CA:FALSE\n' > ext.cnf
    openssl x509 -req -in localhost.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile ext.cnf -out localhost.crt 2>/dev/null
fi
cp ca.crt /usr/local/share/ca-certificates/agsxmpp-local-ca.crt
update-ca-certificates >/dev/null 2>&1
nohup prosody -F --config "$here/prosody.cfg.lua" >"$dir/stdout.log" 2>&1 &
for _ in $(seq 1 50); do up && exit 0; sleep 0.2; done
echo "prosody did not start:" >&2; cat "$dir/stdout.log" "$dir/prosody.log" >&2 2>/dev/null; exit 1
