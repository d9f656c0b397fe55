#!/usr/bin/env bash
# Readies PostgreSQL and the databases, then runs the tests (not with --setup).
set -e
cd "$(dirname "$0")"
command -v pg_ctlcluster >/dev/null || (apt-get update && apt-get install -y postgresql)
pg_lsclusters | grep -q online || { rm -f /run/postgresql/.s.*; pg_ctlcluster 15 main start; }
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\""
for db in marketplace marketplace_test; do
    su postgres -c "createdb $db" 2>/dev/null && su postgres -c "psql -q -d $db" < src/Source/AlneDex.Entities.Marketplace/Marketplace.sql
done
[ "$1" = --setup ] || dotnet test src/Tests/AlneDex.WindowsServices.Marketplace.ObjectReferenceUpdater.Tests
