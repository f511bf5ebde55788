#!/usr/bin/env bash
# Makes a local CA and a certificate for "localhost" signed by it, for the SMTP stand-in
# (smtp_server.py), and adds the CA to Mono's machine store (cert-sync, as root) so that
# Web.SendEmail trusts the server. A self-signed leaf, or cert-sync --user, is not trusted.
# Usage: bash smtp_certs.sh DIR   (DIR gets ca.pem, localhost.pem, localhost.key)
set -e
mkdir -p "$1"
cd "$1"
if [ ! -f localhost.pem ]; then
    # Mono's store finds a CA by its subject: each CA made here gets its own.
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=TleTools local CA $(date +%s%N)" \
        -keyout ca.key -out ca.pem 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout localhost.key -out localhost.csr 2>/dev/null
    printf 'subjectAltName=DNS:localhost\nbasicConstraints=CA:FALSE\n' > localhost.ext
    openssl x509 -req -days 3650 -in localhost.csr -CA ca.pem -CAkey ca.key -CAcreateserial \
        -extfile localhost.ext -out localhost.pem 2>/dev/null
fi
cert-sync ca.pem >/dev/null
