#!/bin/sh
# Starts the IVI server stand-in (Program.cs) so that it runs as a process named "IVI_server". On Windows run
# IVI_server.exe directly. Under Mono a program runs as process "mono-sgen", so the Mono runtime is copied under
# the name IVI_server and runs the stand-in. Usage: start-ivi-server.sh [path to IVI_server.exe] &
dir=$(cd "$(dirname "$0")" && pwd)
exe=${1:-"$dir/bin/Release/net48/IVI_server.exe"}
laufzeit="${TMPDIR:-/tmp}/ivi_server_standin/IVI_server"
mkdir -p "$(dirname "$laufzeit")"
[ -x "$laufzeit" ] || cp "$(readlink -f "$(command -v mono)")" "$laufzeit"
exec "$laufzeit" "$exe"
