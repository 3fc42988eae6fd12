#!/usr/bin/env bash
# Builds Gestor and runs it on 127.0.0.1 with its stand-ins (see README.md).
#   scripts/gestor.sh test    install what is missing, build, start the stack, run the tests, stop
#   scripts/gestor.sh start   the same stack, kept up until Ctrl+C
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"
WEB_PORT=8080; FCGI_PORT=9000; DB_PORT=3307; TDS_PORT=1433; SMTP_PORT=2525
BACKEND="Server=127.0.0.1;Port=$DB_PORT;User ID=root;Password=;SslMode=None;AllowPublicKeyRetrieval=true"
PIDS=()

log() { echo "[gestor] $*"; }

install_packages() {
    local need=()
    command -v mono >/dev/null || need+=(mono-complete)
    command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
    command -v nginx >/dev/null || need+=(nginx-light)
    command -v mariadbd >/dev/null || need+=(mariadb-server)
    /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || need+=(python3-aiosmtpd)
    command -v chromium >/dev/null || need+=(chromium)
    command -v chromedriver >/dev/null || need+=(chromium-driver)
    if [ ${#need[@]} -gt 0 ]; then
        log "installing ${need[*]}"
        apt-get update -q >/dev/null
        DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${need[@]}" >/dev/null
    fi
}

build() {
    log "building"
    # jQuery, which the generated key handlers call, comes from the npm registry.
    if [ ! -f "$ROOT/src/Scripts/jquery.min.js" ]; then
        npm install --no-save --no-package-lock --silent --prefix "$ROOT/.cache/jquery" jquery@3 >/dev/null
        cp "$ROOT/.cache/jquery/node_modules/jquery/dist/jquery.min.js" "$ROOT/src/Scripts/"
    fi
    dotnet build "$ROOT/src/Gestor.csproj" -nologo -v q -clp:ErrorsOnly
    [ -d "$ROOT/stubs/SqlServer" ] && dotnet build "$ROOT/stubs/SqlServer" -nologo -v q -clp:ErrorsOnly
    if [ "${1:-}" = test ]; then dotnet build "$ROOT/tests" -nologo -v q -clp:ErrorsOnly; fi
}

wait_port() {
    local port=$1 name=$2
    for _ in $(seq 1 120); do
        if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then return 0; fi
        sleep 0.5
    done
    log "$name did not open port $port"; return 1
}

stop_all() {
    local pid
    for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done
    for pid in "${PIDS[@]}"; do wait "$pid" 2>/dev/null || true; done
    PIDS=()
}

start_stack() {
    rm -rf "$RUN"; mkdir -p "$RUN/mail/tmp" "$RUN/mail/new" "$RUN/mail/cur" "$RUN/nginx"
    # "E. South America Standard Time" is the Windows id login asks for: a zoneinfo folder holding that name.
    mkdir -p "$RUN/zoneinfo"
    cp -r /usr/share/zoneinfo/. "$RUN/zoneinfo/"
    cp /usr/share/zoneinfo/America/Sao_Paulo "$RUN/zoneinfo/E. South America Standard Time"

    if [ -d "$ROOT/stubs/SqlServer" ]; then
        log "starting MariaDB on $DB_PORT"
        mariadb-install-db --datadir="$RUN/mariadb" --auth-root-authentication-method=normal --skip-test-db >"$RUN/mariadb-install.log" 2>&1
        mariadbd --no-defaults --datadir="$RUN/mariadb" --socket="$RUN/mysqld.sock" --port=$DB_PORT \
            --bind-address=127.0.0.1 --sql-mode=MSSQL --lower-case-table-names=1 --skip-log-bin \
            --user=root --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.log" &
        PIDS+=($!)
        wait_port $DB_PORT MariaDB
        log "starting the SQL Server stand-in on $TDS_PORT"
        dotnet "$ROOT/stubs/SqlServer/bin/SqlServer.dll" --port $TDS_PORT --backend "$BACKEND" >"$RUN/sqlserver.log" 2>&1 &
        PIDS+=($!)
        wait_port $TDS_PORT "SQL Server stand-in"
        log "loading db/gestor.sql and db/seed.sql"
        dotnet "$ROOT/stubs/SqlServer/bin/SqlServer.dll" --backend "$BACKEND" --database GESTOR --create-database GESTOR --exec "$ROOT/db/gestor.sql"
        dotnet "$ROOT/stubs/SqlServer/bin/SqlServer.dll" --backend "$BACKEND" --database GESTOR --exec "$ROOT/db/seed.sql"
    fi

    log "starting SMTP on $SMTP_PORT"
    /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$SMTP_PORT -c aiosmtpd.handlers.Mailbox "$RUN/mail" >"$RUN/smtp.log" 2>&1 &
    PIDS+=($!)

    log "starting the host on http://127.0.0.1:$WEB_PORT/"
    TZDIR="$RUN/zoneinfo" fastcgi-mono-server4 /applications=/:"$ROOT/src",/ws:"$ROOT/stubs/WebService" \
        /socket=tcp:127.0.0.1:$FCGI_PORT /logfile="$RUN/fastcgi.log" >"$RUN/fastcgi.out" 2>&1 &
    PIDS+=($!)
    cat >"$RUN/nginx/nginx.conf" <<EOF
daemon off;
user root;
worker_processes 1;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx/access.log;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    scgi_temp_path $RUN/nginx/scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $ROOT/src;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 300;
        }
    }
}
EOF
    nginx -c "$RUN/nginx/nginx.conf" -p "$RUN/nginx" &
    PIDS+=($!)
    wait_port $FCGI_PORT "fastcgi-mono-server4"
    wait_port $WEB_PORT nginx
    # The first request compiles the markup: make it before anything is timed.
    curl -s -o /dev/null --max-time 300 "http://127.0.0.1:$WEB_PORT/Erro.aspx?erro=inicio" || true
    curl -s -o /dev/null --max-time 300 "http://127.0.0.1:$WEB_PORT/ws/Servico.asmx?wsdl" || true
}

run_tests() {
    local runner
    runner="$(ls -d "$HOME"/.nuget/packages/xunit.runner.console/*/tools/net472/xunit.console.exe | tail -1)"
    log "running the tests"
    local rc=0
    GESTOR_URL="http://127.0.0.1:$WEB_PORT/" GESTOR_MAILDIR="$RUN/mail" GESTOR_ROOT="$ROOT" \
        mono "$runner" "$ROOT/tests/bin/Gestor.Tests.dll" -noshadow -xml "$RUN/tests.xml" || rc=$?
    python3 - "$RUN/tests.xml" <<'EOF' || true
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {int(a.get('skipped'))} skipped")
EOF
    return $rc
}

case "${1:-}" in
    test)
        install_packages
        build test
        trap stop_all EXIT
        start_stack
        run_tests
        ;;
    start)
        install_packages
        build
        trap stop_all EXIT
        start_stack
        log "Gestor is up at http://127.0.0.1:$WEB_PORT/ (login ADMIN, password admin); Ctrl+C stops it"
        wait "${PIDS[@]}"
        ;;
    *)
        echo "usage: $0 test|start" >&2; exit 2
        ;;
esac
