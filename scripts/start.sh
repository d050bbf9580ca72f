#!/bin/bash
# Starts the plug-in in the host stand-in at http://127.0.0.1:8080/: MariaDB with a fresh plug-in
# database, the site laid out in site/, fastcgi-mono-server4 behind nginx. Stop it with stop.sh.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh
bash scripts/stop.sh
rm -rf site && mkdir -p site/bin site/Plugins/DonorProtocol run/nginx
cp stubs/SecondOpinion/web.config site/
cp src/bin/Debug/net48/*.dll site/bin/
cp src/default.aspx src/Install.aspx src/Registration1.ascx site/Plugins/DonorProtocol/
(cd run && npm pack -q jquery@1.12.4 >/dev/null && tar -xzf jquery-1.12.4.tgz package/dist/jquery.min.js)
cp run/package/dist/jquery.min.js site/Plugins/DonorProtocol/
cat > run/nginx.conf <<CONF
pid $PWD/run/nginx.pid;
error_log $PWD/run/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $PWD/run/nginx;
    server {
        listen 127.0.0.1:8080;
        root $PWD/site;
        index default.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_index default.aspx;
            fastcgi_pass 127.0.0.1:9000;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
setsid fastcgi-mono-server4 /applications=/:"$PWD/site" /socket=tcp:127.0.0.1:9000 > run/server.log 2>&1 < /dev/null &
echo $! > run/fastcgi.pid
nginx -c "$PWD/run/nginx.conf"
for i in $(seq 1 120); do
    curl -sf -o /dev/null "http://127.0.0.1:8080/Plugins/DonorProtocol/default.aspx?pidt=Root" && break
    sleep 1
done
curl -sf -o /dev/null "http://127.0.0.1:8080/Plugins/DonorProtocol/default.aspx?pidt=Root"
echo "Started: open http://127.0.0.1:8080/Plugins/DonorProtocol/Install.aspx, then http://127.0.0.1:8080/Plugins/DonorProtocol/default.aspx?pidt=Site&pid=1"
