#!/usr/bin/env bash
# Machine setup for the stand-in RA (stubs/RaStandIn), for the tests and the example only.
# Makes the stand-in's CA, its localhost server certificate and an RA client certificate in
# stubs/pki; trusts the CA on this machine; imports the client certificate with its private key
# into Mono's LocalMachine\My store. It can run again without harm.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p pki
cd pki
client=opentrust-ra-client
password=stand-in

if [ ! -f ca.crt ]; then
    rm -f server.crt client.crt
    openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=OpenTrust Stand-in CA" 2>/dev/null
fi
issue() { # name subject extensions
    openssl req -new -newkey rsa:2048 -nodes -keyout "$1.key" -out "$1.csr" -subj "$2" 2>/dev/null
    openssl x509 -req -in "$1.csr" -CA ca.crt -CAkey ca.key -set_serial "0x$(openssl rand -hex 8)" \
        -days 825 -out "$1.crt" -extfile <(printf '%b' "$3") 2>/dev/null
}
[ -f server.crt ] || issue server "/CN=localhost" "subjectAltName=DNS:localhost\nextendedKeyUsage=serverAuth"
if [ ! -f client.crt ]; then
    issue client "/CN=$client" "extendedKeyUsage=clientAuth"
    openssl x509 -in client.crt -outform der -out client.der
    openssl pkcs12 -export -in client.crt -inkey client.key -out client.pfx -passout "pass:$password" \
        -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
fi

if ! cmp -s ca.crt /usr/local/share/ca-certificates/opentrust-stand-in-ca.crt; then
    cp ca.crt /usr/local/share/ca-certificates/opentrust-stand-in-ca.crt
    update-ca-certificates >/dev/null
    # Mono's sync, run by the line above, drops a replaced CA of the same name without adding
    # the new one; a second sync adds it.
    cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
fi

# Keep only this client certificate under its subject name in LocalMachine\My, which Mono
# keeps in /usr/share/.mono/certs/My (another checkout may have put its own there).
current=no
for stored in /usr/share/.mono/certs/My/*.cer; do
    cmp -s client.der "$stored" && current=yes
done
if [ $current = no ]; then
    for old in $(certmgr -list -c -m My | grep -A4 "Subject Name: *CN=$client\$" | sed -n 's/.*Unique Hash: *//p'); do
        certmgr -del -c -m My "$old" >/dev/null
    done
    certmgr -importKey -c -m -p "$password" My client.pfx >/dev/null
    certmgr -add -c -m My client.crt >/dev/null
fi
