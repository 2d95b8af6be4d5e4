#!/bin/sh
# Runs UpdateHelper's jobs under Mono as the launcher does, each in a fresh folder; run from the project's root after the build.
token=Cf6Vh6f0gQrRaElU4AvmONLQWfoU6rzdWLU7k3YONzI5X2adycVEBJwoJfy2IBupQDuEkej1cXPO5FsU5AVTLlSDPfn55V5B5TfJ7MtKsUbeuXj4mUx7fRTelho4qew6
caption="游戏启动器 Full Edition"
passed=0 failed=0 base=$(mktemp -d)
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1 ($out)"; fi; }
fresh() { d=$(mktemp -d -p "$base"); cp bin/Debug/net48/UpdateHelper.exe bin/Debug/net48/libuser32.so "$d"; mkdir "$d/Update"; }
pending() { fresh; cp stubs/Gizmo.exe "$d/Update"; }
run() { out=$(cd "$d" && MONO_IOMAP=all mono UpdateHelper.exe "$@" 2>&1); }

pending; run
check "refusal without a token" '[ "$out" = "$caption: 请于程序中启动升级中心!" ] && [ -f "$d/Update/Gizmo.exe" ] && [ ! -e "$d/Gizmo.exe" ]'
run wrong
check "refusal with a wrong token" '[ "$out" = "$caption: 请于程序中启动升级中心!" ] && [ -f "$d/Update/Gizmo.exe" ]'

pending; echo new > "$d/Update/a.txt"; echo old > "$d/a.txt"; echo b > "$d/Update/b.txt"; run $token
check "update" '[ "$out" = "$caption: 更新成功!
Gizmo.exe started" ] && [ "$(cat "$d/a.txt")" = new ] && [ -f "$d/b.txt" ] && [ ! -e "$d/Update" ]'

# The subshell reaps the copy of sleep, so no zombie named Gizmo outlives it.
pending; cp "$(command -v sleep)" "$d/Gizmo"; ("$d/Gizmo" 3; :) & sleep 0.5; run $token
check "waiting for Gizmo to close" '! pgrep -x Gizmo && [ -f "$d/Gizmo.exe" ] && [ ! -e "$d/Update" ]'

fresh; echo new > "$d/Update/a.txt"; run $token
check "silent exit without Update/Gizmo.exe" '[ -z "$out" ] && [ ! -e "$d/a.txt" ] && [ -f "$d/Update/a.txt" ]'

pending; echo new > "$d/Update/a.txt"; ln -s "$d/missing/a.txt" "$d/a.txt"; run $token
check "failed copy" '[ "$out" = "$caption: 更新失败!$(printf "\r")" ] && [ -f "$d/Update/Gizmo.exe" ]'

rm -rf "$base"
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
