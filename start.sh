#!/usr/bin/env bash
# Builds the site and starts it on 127.0.0.1:8085: fastcgi-mono-server4 behind nginx (nginx.conf).
# The database (src/App_Data/GarveLor.db) is created on the first start. "./start.sh stop" stops it.
set -e
cd "$(dirname "$0")"
mkdir -p .run src/App_Data

stop() {
    for f in .run/nginx.pid .run/mono.pid .run/servicios.pid; do
        if [ -f $f ]; then
            pid=$(cat $f)
            kill "$pid" 2>/dev/null || true
            while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
            rm -f $f
        fi
    done
}
stop
[ "${1:-}" = "stop" ] && exit 0

dotnet build src/GarveLor.csproj -nologo -v q
dotnet build stubs/Servicios/Servicios.csproj -nologo -v q
# The stand-ins for outside services (stubs/Servicios); what they receive is kept under .run/ (mail in .run/correo/).
nohup mono stubs/Servicios/bin/Servicios.exe carpeta=.run smtp=2525 pedidos=8091 pagoefectivo=8092 tupay=8093 ruc=8094 logistica=8095 sms=8096 > .run/servicios.log 2>&1 &
echo $! > .run/servicios.pid
export MONO_IOMAP=all
# The code asks for the Windows zone "SA Pacific Standard Time" (Lima); Mono finds zones by file name under TZDIR.
# It takes the server's clock at UTC-3 (Lima is DateTime.Now.AddHours(-2)): the site runs in Etc/GMT+3.
mkdir -p .run/zoneinfo/Etc && cp /usr/share/zoneinfo/America/Lima ".run/zoneinfo/SA Pacific Standard Time"
cp /usr/share/zoneinfo/Etc/GMT+3 .run/zoneinfo/Etc/
export TZDIR="$PWD/.run/zoneinfo"
TZ=Etc/GMT+3 nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9005 > .run/mono.log 2>&1 &
echo $! > .run/mono.pid
nginx -p "$PWD/" -c nginx.conf
for i in $(seq 1 60); do
    curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8085/Login.aspx | grep -q 200 && break
    sleep 2
done
echo "Site: http://127.0.0.1:8085/Login.aspx"
