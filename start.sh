#!/usr/bin/env bash
# The start: builds, starts the web service stand-in on 127.0.0.1:8093 (accounts kept in
# play-data/accounts.json), then the game's player (play/) on the scene given (default Splash),
# which reads its commands from stdin.
set -e
cd "$(dirname "$0")"
dotnet build Zalritor.slnx -v q -nologo > /dev/null
mkdir -p play-data
dotnet stubs/PhpServer/bin/Debug/net10.0/PhpServer.dll 8093 play-data/accounts.json > play-data/phpserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q listening play-data/phpserver.log 2>/dev/null; do kill -0 $server 2>/dev/null || { cat play-data/phpserver.log; exit 1; }; sleep 0.2; done
cd play-data
dotnet ../play/bin/Debug/net10.0/Play.dll "$@"
