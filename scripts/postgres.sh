#!/usr/bin/env bash
# Starts the local PostgreSQL 15 cluster, creates the project's database and
# exports GALLEVAN_POSTGRESQL. Source it: . scripts/postgres.sh
PG_PASSWORD="${PG_PASSWORD:-gallevan}"
PG_DATABASE="${PG_DATABASE:-gallevan}"

if ! command -v pg_ctlcluster >/dev/null 2>&1 || [ ! -d /usr/lib/postgresql/15 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null || return 1 2>/dev/null || exit 1
fi
if ! pg_lsclusters -h | grep -q '^15 *main'; then
    pg_createcluster 15 main >/dev/null || return 1 2>/dev/null || exit 1
fi
if ! pg_lsclusters -h | grep -q '^15 *main .* online'; then
    pg_ctlcluster 15 main start || return 1 2>/dev/null || exit 1
fi
for _ in $(seq 1 30); do
    runuser -u postgres -- psql -qAtc 'select 1' >/dev/null 2>&1 && break
    sleep 1
done
runuser -u postgres -- psql -qc "ALTER USER postgres PASSWORD '${PG_PASSWORD}'" >/dev/null
if [ "$(runuser -u postgres -- psql -qAtc "SELECT 1 FROM pg_database WHERE datname = '${PG_DATABASE}'")" != "1" ]; then
    runuser -u postgres -- createdb "${PG_DATABASE}"
fi
export GALLEVAN_POSTGRESQL="Host=localhost;Username=postgres;Password=${PG_PASSWORD};Database=${PG_DATABASE}"
