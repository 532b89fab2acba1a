#!/usr/bin/env bash
# Prepares this host for the PELTERIA server stand-in (run as root; safe to run again):
# points mware.example and sync.example at 127.0.0.1, creates the stand-in's self-signed
# certificate if missing and makes the system store and Mono trust it.
set -euo pipefail
cd "$(dirname "$0")"
grep -qE '^127\.0\.0\.1[[:space:]]+mware\.example sync\.example' /etc/hosts ||
  echo '127.0.0.1 mware.example sync.example' >> /etc/hosts
cert=$(python3 server.py --make-cert)
mkdir -p /usr/local/share/ca-certificates
if ! cmp -s "$cert" /usr/local/share/ca-certificates/pelteria-server-standin.crt; then
  cp "$cert" /usr/local/share/ca-certificates/pelteria-server-standin.crt
  update-ca-certificates >/dev/null
fi
if command -v cert-sync >/dev/null; then
  cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
else
  echo "setup-host.sh: cert-sync (Mono) not installed yet; run this script again after installing mono" >&2
fi
