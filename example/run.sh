#!/usr/bin/env bash
# Builds the example, starts the SMTP server it sends to, runs it under Mono and stops the server.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo . >/dev/null
datos=$(mktemp -d)
buzon=$datos/buzon
cp ../stubs/CatalogoCom.xml ../stubs/ServidorSql.xml "$datos"
export COMADMIN_CATALOG_FILE=$datos/CatalogoCom.xml IIS_CONFIG_FILE=$datos/iis.xml SQLSERVER_STATE_FILE=$datos/ServidorSql.xml
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$buzon" &
smtp=$!
trap 'kill $smtp' EXIT
sleep 2
mono bin/Debug/net48/Example.exe 2525 8731
echo "The stand-ins' files after the run: $COMADMIN_CATALOG_FILE $IIS_CONFIG_FILE $SQLSERVER_STATE_FILE"
echo "Mail delivered: $(ls "$buzon"/new | wc -l) message(s) in $buzon/new"
