#!/bin/sh
# Builds the setupapi/DIFxAPI stand-in into each folder given (the folders of the programs that
# import it), under the names Mono looks for: Setupapi.dll -> libSetupapi.so, and so on.
set -e
for dir in "$@"; do
    gcc -shared -fPIC -O2 -Wall -o "$dir/libsetupapi.so" "$(dirname "$0")/setupapi.c"
    cp "$dir/libsetupapi.so" "$dir/libSetupapi.so"
    cp "$dir/libsetupapi.so" "$dir/libDIFXApi.so"
done
