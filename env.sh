# Sourced by test.sh and start.sh: the Debian packages the build, the program and the stand-ins need.
PACKAGES="mono-complete xvfb xauth softhsm2 gcc libssl-dev openssl fonts-liberation"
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

# Mono's Verify() trusts only hashed PEM files in .mono/new-certs/Trust of the config folder: put
# the test CA's root and issuing certificates there, as a Windows machine trusts its CA. The user's
# My store exists on every Windows machine; Mono makes it only on a first write.
trust_test_ca() {
    local trust="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/new-certs/Trust" cert
    mkdir -p "$trust" "${XDG_CONFIG_HOME:-$HOME/.config}/.mono/certs/My"
    for cert in stubs/server/data/ca/root.pem stubs/server/data/ca/issuing.pem; do
        cp "$cert" "$trust/$(openssl x509 -hash -noout -in "$cert").0"
    done
}

# The code names its TSA as http://keys.example/tsa: point that name at this machine, where the
# stand-in server answers on port 80.
point_tsa_host() {
    grep -q "keys.example" /etc/hosts || echo "127.0.0.1 keys.example" >> /etc/hosts
}

# PdfSignerHelper.FONT is a Windows path, which Mono reads as a file name in the working folder:
# put a Times-compatible font there.
provide_font() {
    ln -sf /usr/share/fonts/truetype/liberation/LiberationSerif-Regular.ttf "$1/c:\\Windows\\Fonts\\times.ttf"
}

# Runs a command under its own Xvfb. Xvfb resets when its last client leaves, and Mono's WinForms
# opens and closes a first connection before its real one, which fails when it meets that reset
# (the program then can't open the display): the server is kept from resetting.
xvfb_run() {
    xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" "$@"
}
