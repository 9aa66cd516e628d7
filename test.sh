#!/usr/bin/env bash
# Starts the local server, then builds the library and runs all its tests.
set -e
cd "$(dirname "$0")"
bash server/start.sh
dotnet build examples/Chat
dotnet test tests/agsXMPP.Tests
