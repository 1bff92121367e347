#!/bin/sh
# Starts the local stand-in of the web services and trading hosts (see Program.cs): builds it if needed, makes a
# self-signed certificate naming every host it answers and has mono trust it (cert-sync --user), maps the hosts to
# 127.0.0.2 (or $STANDIN_ADDRESS) in /etc/hosts, and runs it in the background (log: bin/Debug/server.log).
set -e
cd "$(dirname "$0")"
out=bin/Debug
address=${STANDIN_ADDRESS:-127.0.0.2}
[ -f $out/WebServices.exe ] || dotnet build -nologo -v q
hosts=$(mono $out/WebServices.exe --hosts)
san=$(for h in $hosts web-services.stand-in; do printf 'DNS:%s,' "$h"; done | sed 's/,$//')
if [ ! -f $out/server.pfx ] || [ "$(cat $out/server.hosts 2>/dev/null)" != "$hosts" ]; then
	openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout $out/server.key -out $out/server.crt \
		-subj "/CN=web-services.$address" -addext "subjectAltName=$san" 2>/dev/null
	openssl pkcs12 -export -in $out/server.crt -inkey $out/server.key -out $out/server.pfx -passout pass: \
		-keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
	echo "$hosts" > $out/server.hosts
fi
# cert-sync keeps only the certificates of the list it is given, so the list holds every stand-in's; its first pass
# drops a same-named certificate another checkout left, the second adds this one.
cat ../*/bin/Debug/server.crt > $out/trusted.crt
cert-sync --user $out/trusted.crt >/dev/null
cert-sync --user $out/trusted.crt >/dev/null
for h in $hosts; do
	sed -i "/[[:space:]]$h\$/d" /etc/hosts
	echo "$address $h" >> /etc/hosts
done
# The server a start of this script left running, from any checkout (the CI's clean clone, say), would hold the
# ports with a certificate no longer trusted: its pid is kept in one fixed file outside the checkout.
pidfile=/tmp/stand-in-web-services.pid
pid=$(cat $pidfile 2>/dev/null || true)
if [ -n "$pid" ] && grep -qa "WebServices.exe" /proc/$pid/cmdline 2>/dev/null; then kill $pid; sleep 1; fi
nohup mono $out/WebServices.exe $out/server.pfx > $out/server.log 2>&1 &
echo $! > $pidfile
sleep 1
