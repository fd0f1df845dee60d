#!/bin/bash
# Builds every part, starts the SNMP device (Debian's snmpd with stubs/snmpd.conf), runs the tests
# with the xunit console runner under mono inside xvfb-run, and stops that snmpd by its pid.
set -e
cd "$(dirname "$0")"
for project in tests examples/SnmpGet examples/Collector; do
    dotnet build -nologo -v q "$project"
done
mkdir -p obj/snmpd
SNMP_PERSISTENT_DIR="$PWD/obj/snmpd" snmpd -C -c stubs/snmpd.conf -p "$PWD/obj/snmpd.pid" -Lf obj/snmpd.log
trap 'kill $(cat obj/snmpd.pid)' EXIT
sleep 1
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/Tests.dll
