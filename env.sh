# Sourced by test.sh and start.sh: the Debian packages the build, the program and the stand-ins need.
PACKAGES="mono-complete xvfb xauth"
mkdir -p run

install_packages() {
    local missing=""
    for p in $PACKAGES; do
        dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
    done
    if [ -n "$missing" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
    fi
}
