#!/usr/bin/env bash
# Compila a solução, sobe os stubs das APIs MU e Ideris (stubs/, 127.0.0.1:5080), roda todos os testes e para os stubs.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs -c Release -o stubs/bin/run
dotnet build MonitorIntegracaoECommerce.slnx

dotnet stubs/bin/run/Stubs.dll stubs/seed.json > stubs.log 2>&1 &
stub_pid=$!
trap 'kill $stub_pid 2>/dev/null || true' EXIT

for _ in $(seq 1 60); do
    curl -s -o /dev/null http://127.0.0.1:5080/ && break
    sleep 1
done

dotnet test MonitorIntegracaoECommerce.slnx --no-build "$@"
