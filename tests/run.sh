#!/usr/bin/env bash
# Builds and runs every test in a certificate store of the tests' own: Mono's per-user store
# (under XDG_CONFIG_HOME) is pointed at a fresh folder and filled with certificates made here.
set -euo pipefail
cd "$(dirname "$0")/.."
export XDG_CONFIG_HOME="$(mktemp -d)"
trap 'rm -rf "$XDG_CONFIG_HOME"' EXIT
work="$XDG_CONFIG_HOME/make"
mkdir -p "$work"
# Mono writes an attribute by dotted OID only when openssl knows it by name.
printf 'oid_section = oids\n[oids]\nmst = 1.3.6.1.4.1.55555.1\n[req]\ndistinguished_name = dn\n[dn]\n' > "$work/openssl.cnf"

make_cert() { # name serial subject [key]
  # Mono gives back no private key whose private exponent is shorter than the modulus: such a key
  # is made again.
  until openssl req -config "$work/openssl.cnf" -x509 -newkey ${4:-rsa:2048} -nodes -days 365 -utf8 \
    -keyout "$work/$1.key" -out "$work/$1.pem" -set_serial "$2" -subj "$3" \
    -addext "keyUsage=critical,digitalSignature,nonRepudiation,keyEncipherment" 2>/dev/null &&
    openssl pkey -in "$work/$1.key" -text -noout |
    awk '/^privateExponent/ {d = 1; next} /^[a-z]/ {d = 0} d {gsub(/[ :]/, ""); n += length($0)} END {exit n && n < 512}'
  do :; done
  openssl x509 -in "$work/$1.pem" -outform der -out "$work/$1.cer"
  certmgr -add -c My "$work/$1.cer" >/dev/null
}
make_cert token 0x5EC0A11D "/C=VN/ST=HÀ NỘI/CN=CONG TY A/mst=MST:0101234567"
make_cert localhost 0x5EC0A12D "/C=VN/CN=localhost/mst=MST:0101234568"
make_cert nooid 0x5EC0A13D "/C=VN/CN=CONG TY B"
make_cert nocn 0x5EC0A14D "/C=VN/O=HO KINH DOANH C/mst=MST:0101234569"
make_cert ec 0x5EC0A15D "/C=VN/CN=CONG TY D/mst=MST:0101234570" "ec -pkeyopt ec_paramgen_curve:prime256v1"
import_key() { # name
  openssl pkcs12 -export -in "$work/$1.pem" -inkey "$work/$1.key" -out "$work/$1.pfx" -passout pass:test \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
  certmgr -importKey -c -p test My "$work/$1.pfx" >/dev/null
}
import_key token
import_key nocn
# GartaLia opens the store "MY"; Mono's store names are folder names.
ln -s My "$XDG_CONFIG_HOME/.mono/certs/MY"

dotnet test tests/Security.Tests
