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

ip netns exec $NS dotnet test tests/DRADEREX.Tests.csproj --no-build -nologo "$@"
