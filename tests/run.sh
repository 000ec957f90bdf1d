#!/usr/bin/env bash
# Builds the program, runs it under Mono as a user does and checks what it writes.
cd "$(dirname "$0")/.." || exit 1
dotnet build -c Release -nologo -v q || exit 1
export MONO_IOMAP=all
exe=$PWD/bin/Release/net48/Program.exe
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
pass=0 fail=0
check() { if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }

cp tests/log.xml "$tmp/log.xml"
mono "$exe" "$tmp/log.xml" </dev/null >/dev/null
check conversion "" "$(diff tests/expected.xml "$tmp/actions_res.xml" 2>&1)"

check usage "use: Program.exe codeswarmlog.xml" "$(mono "$exe" </dev/null)"

rm -f "$tmp/actions_res.xml"
out=$(mono "$exe" "$tmp/missing.xml" </dev/null 2>&1)
check "missing log" "0||" "$?|$out|$(ls "$tmp" | grep actions_res)"

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
