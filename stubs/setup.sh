#!/usr/bin/env bash
# Gets this machine ready for the API and its tests: installs what is missing (PostgreSQL, OpenSSL,
# ICU), starts PostgreSQL and loads src/Database/PeerReview.sql into a fresh database "peerreview"
# (this resets its data), makes a certificate for localhost that the system trusts, then builds and
# starts the stand-ins in the background: SQL Server on 127.0.0.1:1433, SMTP on 127.0.0.1:587
# (mail saved in stubs/mail, log in stubs/stubs.log).
set -euo pipefail
stubs="$(cd "$(dirname "$0")" && pwd)"
root="$(dirname "$stubs")"

missing=()
command -v pg_ctlcluster >/dev/null || missing+=(postgresql)
command -v openssl >/dev/null || missing+=(openssl)
command -v update-ca-certificates >/dev/null || missing+=(ca-certificates)
ldconfig -p | grep -q libicuuc || missing+=(libicu72)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

version="$(ls /usr/lib/postgresql | sort -n | tail -n 1)"
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
pg_lsclusters -h | grep -q "^$version main .* online" || pg_ctlcluster "$version" main start
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
SELECT 'CREATE ROLE peerreview LOGIN PASSWORD ''peerreview'''
WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'peerreview') \gexec
SELECT 'CREATE DATABASE peerreview OWNER peerreview'
WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'peerreview') \gexec
SQL
PGPASSWORD=peerreview psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U peerreview -d peerreview \
    -f "$root/src/Database/PeerReview.sql"

if [ ! -f "$stubs/cert/localhost.crt" ]; then
    mkdir -p "$stubs/cert"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
        -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
        -keyout "$stubs/cert/localhost.key" -out "$stubs/cert/localhost.crt" 2>/dev/null
fi
trusted=/usr/local/share/ca-certificates/peerreview-stub-localhost.crt
if ! cmp -s "$stubs/cert/localhost.crt" "$trusted"; then
    cp "$stubs/cert/localhost.crt" "$trusted"
    update-ca-certificates >/dev/null
fi

dotnet build "$stubs/Jalronor.PeerReview.Stubs.csproj" -c Release -o "$stubs/bin/run" -v q -nologo
pkill -f "bin/run/Jalronor.PeerReview.Stubs.dll" || true
cd "$stubs"
setsid nohup dotnet bin/run/Jalronor.PeerReview.Stubs.dll >"$stubs/stubs.log" 2>&1 </dev/null &
for port in 1433 587; do
    for _ in $(seq 1 60); do
        (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
        sleep 0.5
    done
    (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null || { cat "$stubs/stubs.log"; exit 1; }
done
