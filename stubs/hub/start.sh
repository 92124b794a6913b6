#!/usr/bin/env bash
# Stand-in for the customs hub: starts hub.exe on https://127.0.0.1:PORT/COMINTest/Proxy.svc.
#   start.sh PORT                   only prepares the certificate for the port
#   start.sh PORT ACCOUNTS [NEXTPOLLIN [FROM UNTIL TYPE DESCRIPTION]]
# Once, it makes a self-signed certificate for 127.0.0.1 (makecert); it trusts it for the
# current user (cert-sync --user); once per port, it binds it to the port for Mono's
# HttpListener (httpcfg), again when the certificate has changed.
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=$1
[ -n "$port" ] || { echo "použití: start.sh PORT [ÚČTY [NEXTPOLLIN [OD DO TYP POPIS]]]" >&2; exit 2; }
cert="$here/cert"
if [ ! -f "$cert/hub.cer" ]; then
    mkdir -p "$cert"
    makecert -r -n "CN=127.0.0.1" -m 120 -sv "$cert/hub.pvk" "$cert/hub.cer" >/dev/null
    openssl x509 -inform DER -in "$cert/hub.cer" -out "$cert/hub.pem"
fi
# Trusted on every start: another checkout's certificate for 127.0.0.1 replaces it in the store.
cert-sync --user "$cert/hub.pem" >/dev/null
bound="$HOME/.config/.mono/httplistener/$port.cer"
if ! cmp -s "$cert/hub.cer" "$bound"; then
    [ ! -f "$bound" ] || httpcfg -del -port "$port" >/dev/null
    httpcfg -add -port "$port" -cert "$cert/hub.cer" -pvk "$cert/hub.pvk" >/dev/null
fi
[ -n "$2" ] || exit 0
shift
exec mono "$here/bin/Debug/net48/hub.exe" "$port" "$@"
