#!/usr/bin/env bash
# Starts the program as a user would: builds it, starts the stand-in servers (stubs/server) on
# 127.0.0.1 with a fresh copy of their data, and runs zenlezo.exe under Mono on the current
# display. Without a display: xvfb-run -a ./run.sh
# Sign in with the account of stubs/server/data/master/account.json (README).
# The program runs in $ZENLEZO_RUN (default /tmp/zenlezo-run), where its logs and workspace files
# stay between runs; the server stops when the program ends.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
export ZBUILD=${ZBUILD:-run}
RUN=${ZENLEZO_RUN:-/tmp/zenlezo-run}

dotnet build src/zenlezo.csproj -nologo -v q -clp:ErrorsOnly
OUT=/tmp/zbuild-$ZBUILD/zenlezo/bin/Debug/net48
if [ -f stubs/win32/Makefile ]; then make -s -C stubs/win32; fi

mkdir -p "$RUN"
cp -r "$OUT"/. "$RUN"/
[ -f stubs/win32/libwin32stub.so ] && cp stubs/win32/libwin32stub.so "$RUN"/
rm -rf "$RUN/server-data"
cp -r stubs/server/data "$RUN/server-data"

python3 stubs/server/server.py --data "$RUN/server-data" --http-port 18080 --tcp-port 18081 \
    > "$RUN/server.log" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
for _ in $(seq 100); do
    grep -q "stand-in server:" "$RUN/server.log" 2>/dev/null && break
    kill -0 $SERVER 2>/dev/null || { cat "$RUN/server.log"; exit 1; }
    sleep 0.1
done

cd "$RUN"
export FONTCONFIG_FILE="$ROOT/stubs/fontconfig/fonts.conf"
MONO_IOMAP=all mono zenlezo.exe "$@"
