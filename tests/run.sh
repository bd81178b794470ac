#!/usr/bin/env bash
# Builds CSharpAction, runs it the way the installer does and reads what Mono's registry stored.
set -u
cd "$(dirname "$0")/.."
dotnet build -nologo -v q || exit 1
exe=$PWD/bin/Debug/net48/CSharpAction.exe
ini='[SetupInfo]\nLicenseServer=27000@license-host\n'
passed=0 failed=0
unset DISPLAY # a message box then ends the run with an error instead of waiting

# run INI ARGS...: runs the program in a new setup root whose dll/ZWConfig.ini holds INI (none when empty)
run() {
  tmp=$(mktemp -d)
  mkdir -p "$tmp/setup/dll"
  [ -z "$1" ] || printf "$1" > "$tmp/setup/dll/ZWConfig.ini"
  shift
  (cd "$tmp/setup" && HOME=$tmp/home MONO_REGISTRY_PATH=$tmp/hklm MONO_IOMAP=all timeout 60 mono "$exe" "$@")
}
# value HIVE NAME: the value NAME under the program's key in HIVE (CurrentUser or LocalMachine)
value() {
  local root=$tmp/hklm
  [ "$1" = CurrentUser ] && root=$tmp/home/.mono/registry
  tr -d '\n' < "$root/$1/software/evnotec/zwcadm/2018/values.xml" | grep -o "name=\"$2\"[^>]*>[^<]*" | sed 's/.*>//'
}
writes() { # writes HIVE...: each HIVE holds the license server and Network
  for hive; do
    [ "$(value "$hive" ZWFLEX_LICENSE_FILE)" = "@27000@license-host" ] && [ "$(value "$hive" Network)" = 1 ] || return 1
  done
}
writes_nothing() { [ -z "$(find "$tmp" -name values.xml)" ]; }
check() { # check CASE STATUS TEST...: counts the case, passed when the run exited 0 and TEST holds
  local name=$1 status=$2
  shift 2
  if [ "$status" = 0 ] && "$@"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $name"; fi
  rm -rf "$tmp"
}

run "$ini" x64 product; check "x64 writes the license server to HKCU and HKLM" $? writes CurrentUser LocalMachine
run "$ini" x86 product; check "x86 writes the license server to HKLM" $? writes LocalMachine
run "$ini" x64; check "fewer than two arguments write nothing" $? writes_nothing
run "" x64 product; check "no dll/ZWConfig.ini writes nothing" $? writes_nothing

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
