#!/usr/bin/env bash
# Builds the program and runs its tests under Mono (see README).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
export FONTCONFIG_FILE="$PWD/stubs/fontconfig/fonts.conf"
dotnet test tests/zenlezo.Tests
