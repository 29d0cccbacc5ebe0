#!/bin/sh
# Stand-in certificates for the AppServer stand-in's TLS ports, made fresh (no real host's key
# is kept): a root CA (ca.crt), a server certificate for localhost signed by it (localhost.pfx)
# and one for another host name (otherhost.pfx, which a client checking the host name refuses),
# the server certificates as PKCS#12 files without password, in the folder given (default: .).
# A client trusts the root with Mono's `cert-sync --user ca.crt`. Each root has a subject of its own:
# cert-sync keeps one root per subject, so a second root of the same name would untrust both.
set -e
mkdir -p "${1:-.}"
cd "${1:-.}"
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 2 -subj "/CN=AppServer stand-in test CA $(date +%s%N)" 2>/dev/null
for host in localhost otherhost; do
    openssl req -newkey rsa:2048 -nodes -keyout $host.key -out $host.csr -subj "/CN=$host" 2>/dev/null
    echo "subjectAltName=DNS:$host" > $host.ext
    openssl x509 -req -in $host.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 2 -extfile $host.ext -out $host.crt 2>/dev/null
    # PBE-SHA1-3DES: OpenSSL 3's default PKCS#12 encryption is one Mono can't read
    openssl pkcs12 -export -in $host.crt -inkey $host.key -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out $host.pfx
done
