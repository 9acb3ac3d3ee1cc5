#!/bin/bash
# Builds the portal and starts it with its stand-ins on 127.0.0.1, or runs the tests.
#   ./portal.sh start   serves the site at http://127.0.0.1:8090/LMPortal/ until Ctrl-C
#   ./portal.sh test    builds everything, starts the stand-ins and a copy of the site, runs the tests
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
MODE=${1:-start}
SITE_PORT=8090; FASTCGI_PORT=9090; CC_PORT=8091

dotnet build "$ROOT/Portal.sln" -nologo -v q
if [ "$MODE" = test ]; then
    VAR=$(mktemp -d)
    cp -r "$ROOT/site" "$VAR/site"
    SITE=$VAR/site
else
    VAR=$ROOT/var
    SITE=$ROOT/site
fi
mkdir -p "$VAR/nginx/logs" "$VAR/eventlog"
export DIRECTORY_DATA=$ROOT/stubs/directory.ldif
export MONO_IOMAP=all
# the secur32 stand-in that PortalCore.dll.config maps
export LD_LIBRARY_PATH=$SITE/bin
export MONO_EVENTLOG_TYPE=local:$VAR/eventlog

PIDS=()
stop() { kill "${PIDS[@]}" 2>/dev/null || true; wait 2>/dev/null || true; }
trap stop EXIT

# conference-center stand-in, with the administrator credentials of site/Portal.config
mono "$ROOT/stubs/ConferenceCenter/bin/Debug/ConferenceCenter.exe" $CC_PORT ccadmin ccadmin-pass "$VAR/accounts.xml" >"$VAR/conference-center.log" 2>&1 &
PIDS+=($!)
fastcgi-mono-server4 /applications=/LMPortal:"$SITE/" /socket=tcp:127.0.0.1:$FASTCGI_PORT >"$VAR/fastcgi.log" 2>&1 &
PIDS+=($!)
cat >"$VAR/nginx/nginx.conf" <<CONF
pid $VAR/nginx/nginx.pid;
error_log $VAR/nginx/logs/error.log;
events {}
http {
    access_log $VAR/nginx/logs/access.log;
    # request bodies and responses stay in memory: the worker user may not reach this folder
    client_body_buffer_size 1m;
    fastcgi_max_temp_file_size 0;
    server {
        listen 127.0.0.1:$SITE_PORT;
        location = /LMPortal/ { return 302 /LMPortal/Default.aspx; }
        location /LMPortal/ {
            root $VAR/nginx;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME $SITE\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF
nginx -p "$VAR/nginx" -c "$VAR/nginx/nginx.conf" -g "daemon off;" &
PIDS+=($!)

URL=http://127.0.0.1:$SITE_PORT/LMPortal/
for i in $(seq 60); do
    curl -s -o /dev/null "${URL}Denied.htm" && break
    sleep 1
done
if [ "$MODE" = test ]; then
    export PORTAL_URL=$URL PORTAL_SITE=$SITE
    PACKAGES=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
    cd "$ROOT/tests/PortalTests/bin/Debug"
    set +e
    mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" PortalTests.dll -noshadow | tee "$VAR/tests.log"
    STATUS=${PIPESTATUS[0]}
    # the summary as "N passed, N failed"
    sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$VAR/tests.log" |
        while read total errors failed skipped; do echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"; done
    exit $STATUS
else
    echo "Portal at $URL (sign in as DOMAIN\\logon, see stubs/directory.ldif); Ctrl-C stops it"
    wait
fi
