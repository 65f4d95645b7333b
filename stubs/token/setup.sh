# Stand-in for the USB token (sourced by start.sh and test.sh): SoftHSM2 is the token's PKCS#11
# side, loaded by the program through pkcs11.c under the vendor's library name eps2003csp11.dll;
# token.c, built here, answers the advapi32 and winscard calls as advapi32.dll and winscard.dll. Everything lives
# in the folder given as $1: the token, the key containers and the libraries.
# Usage: . stubs/token/setup.sh DIR   (exports SOFTHSM2_CONF, TOKEN_DIR and LD_LIBRARY_PATH)
token_setup() {
    local dir="$1" src
    src="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
    mkdir -p "$dir/tokens" "$dir/containers" "$dir/lib"
    export SOFTHSM2_CONF="$dir/softhsm2.conf"
    export TOKEN_DIR="$dir/containers"
    export TOKEN_PKCS11_LIBRARY=/usr/lib/softhsm/libsofthsm2.so
    printf 'directories.tokendir = %s/tokens\nobjectstore.backend = file\nlog.level = ERROR\n' "$dir" > "$SOFTHSM2_CONF"
    if [ ! -f "$dir/lib/advapi32.dll" ] || [ "$src/token.c" -nt "$dir/lib/advapi32.dll" ]; then
        gcc -shared -fPIC -O2 -Wno-deprecated-declarations -o "$dir/lib/advapi32.dll" "$src/token.c" -lcrypto -ldl
    fi
    ln -sf advapi32.dll "$dir/lib/winscard.dll"
    if [ ! -f "$dir/lib/eps2003csp11.dll" ] || [ "$src/pkcs11.c" -nt "$dir/lib/eps2003csp11.dll" ]; then
        gcc -shared -fPIC -O2 -o "$dir/lib/eps2003csp11.dll" "$src/pkcs11.c" -ldl
    fi
    # Pkcs11Interop loads "libdl", which glibc now ships only as libdl.so.2
    ln -sf "$(ldconfig -p | grep -m1 'libdl.so.2 ' | sed 's/.*=> //')" "$dir/lib/libdl.so"
    export LD_LIBRARY_PATH="$dir/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
    # One initialised token; the SO PIN is CryptoAPI.DEFAULT_SOPIN, the user PIN 12345678.
    if [ -z "$(ls -A "$dir/tokens")" ]; then
        softhsm2-util --init-token --free --label "Token 1" --so-pin entersafe --pin 12345678 >/dev/null
    fi
}
token_setup "$1"
