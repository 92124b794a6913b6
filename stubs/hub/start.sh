#!/usr/bin/env bash
# Stand-in for the customs hub: starts hub.exe on https://127.0.0.1:PORT/COMINTest/Proxy.svc.
#   start.sh PORT                   only prepares the certificate for the port
#   start.sh PORT ACCOUNTS [NEXTPOLLIN [FROM UNTIL TYPE DESCRIPTION]]
# Once, it makes a self-signed certificate for 127.0.0.1 (makecert) and trusts it for the
# current user (cert-sync --user), again when the store has lost it; once per port, it binds it
# to the port for Mono's HttpListener (httpcfg), again when the certificate has changed.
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
# Trusted again whenever it is missing from the user's store: cert-sync takes its list as the
# whole store, so another checkout's certificate for 127.0.0.1 replaces this one. While that one
# is still trusted, cert-sync adds this one and then removes the old one under the same file name
# (the subject's hash), leaving the store empty; a second cert-sync then adds this one.
trusted() { cat "$HOME"/.config/.mono/new-certs/Trust/* 2>/dev/null | tr -d '\n' | grep -qF "$(grep -v -- ----- "$cert/hub.pem" | tr -d '\n')"; }
if ! trusted; then
    cert-sync --user "$cert/hub.pem" >/dev/null
    trusted || cert-sync --user "$cert/hub.pem" >/dev/null
fi
bound="$HOME/.config/.mono/httplistener/$port.cer"
if ! cmp -s "$cert/hub.cer" "$bound"; then
    [ ! -f "$bound" ] || httpcfg -del -port "$port" >/dev/null
    httpcfg -add -port "$port" -cert "$cert/hub.cer" -pvk "$cert/hub.pvk" >/dev/null
fi
[ -n "$2" ] || exit 0
shift
exec mono "$here/bin/Debug/net48/hub.exe" "$port" "$@"
