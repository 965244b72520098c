#!/bin/bash
# Builds the solution, then runs every test inside a private network namespace, so that
# SNEBS multicast and the test servers never reach the machine's own network.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build DRADEREX.sln -nologo -v q

NS=draderex-test
ip netns del $NS 2>/dev/null || true
ip netns add $NS
trap 'ip netns del $NS 2>/dev/null || true' EXIT
ip netns exec $NS ip link set lo up
ip netns exec $NS ip link add drdx0 type veth peer name drdx1
ip netns exec $NS ip addr add 10.99.0.1/24 dev drdx0
ip netns exec $NS ip addr add 10.99.0.2/24 dev drdx1
ip netns exec $NS ip link set drdx0 up
ip netns exec $NS ip link set drdx1 up
ip netns exec $NS ip route add 224.0.0.0/4 dev drdx0

# PostgreSQL for the IWS SQL tests: a throw-away cluster, run as user postgres on 127.0.0.1 inside the namespace.
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
PGDIR=$(mktemp -d)
chown postgres "$PGDIR"
trap 'su postgres -s /bin/sh -c "$PGBIN/pg_ctl -D $PGDIR/data -m immediate stop" >/dev/null 2>&1; rm -rf "$PGDIR"; ip netns del $NS 2>/dev/null || true' EXIT
(cd / && su postgres -s /bin/sh -c "$PGBIN/initdb -D $PGDIR/data -A trust -U postgres" >/dev/null)
(cd / && ip netns exec $NS su postgres -s /bin/sh -c "$PGBIN/pg_ctl -D $PGDIR/data -o '-h 127.0.0.1 -p 55432 -k $PGDIR' -l $PGDIR/log -w start" >/dev/null)
export DRADEREX_PG_PORT=55432

ip netns exec $NS dotnet test tests/DRADEREX.Tests.csproj --no-build -nologo "$@"
