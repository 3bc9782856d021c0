#!/bin/bash
# Serves src/ at http://localhost:8300/ef: fastcgi-mono-server4 behind nginx, until stopped.
cd "$(dirname "$0")"
mkdir -p src/App_Data run/tmp
trap 'kill $(jobs -p) 2>/dev/null; exit' INT TERM EXIT
fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:8301 &
nginx -p "$PWD/run" -c "$PWD/nginx.conf" &
wait
