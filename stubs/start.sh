#!/bin/sh
# Starts every local stand-in of a service the program calls (as root): the licence service and the web services
# and trading hosts. The README's start command and the tests run this first.
set -e
cd "$(dirname "$0")"
sh LicenseServer/start.sh
sh WebServices/start.sh
