#!/bin/sh
# Starts the local stand-in for the maker's licence service, which always refuses: builds it if needed, makes a
# self-signed certificate for the service's hosts and has mono trust it (cert-sync --user), maps the hosts to
# 127.0.0.1 in /etc/hosts, and runs the stand-in on 127.0.0.1:443 in the background (log: bin/Debug/server.log).
set -e
cd "$(dirname "$0")"
out=bin/Debug
hosts="license.journal-service.example license2.journal-service.example"
[ -f $out/LicenseServer.exe ] || dotnet build -nologo -v q
if [ ! -f $out/server.pfx ]; then
	openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout $out/server.key -out $out/server.crt \
		-subj "/CN=license.journal-service.example" \
		-addext "subjectAltName=DNS:license.journal-service.example,DNS:license2.journal-service.example" 2>/dev/null
	openssl pkcs12 -export -in $out/server.crt -inkey $out/server.key -out $out/server.pfx -passout pass: \
		-keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
fi
# cert-sync keeps only the certificates of the list it is given, so the list holds every stand-in's; its first pass
# drops a same-named certificate another checkout left, the second adds this one.
cat ../*/bin/Debug/server.crt > $out/trusted.crt
cert-sync --user $out/trusted.crt >/dev/null
cert-sync --user $out/trusted.crt >/dev/null
grep -q "license.journal-service.example" /etc/hosts || echo "127.0.0.1 $hosts" >> /etc/hosts
# The server a start of this script left running, from any checkout (the CI's clean clone, say), would hold the
# ports with a certificate no longer trusted: its pid is kept in one fixed file outside the checkout.
pidfile=/tmp/stand-in-license-server.pid
pid=$(cat $pidfile 2>/dev/null || true)
if [ -n "$pid" ] && grep -qa "LicenseServer.exe" /proc/$pid/cmdline 2>/dev/null; then kill $pid; sleep 1; fi
nohup mono $out/LicenseServer.exe $out/server.pfx > $out/server.log 2>&1 &
echo $! > $pidfile
sleep 1
