#!/usr/bin/env bash
# Builds everything (native/, stubs/, the 27 parts) and runs every test assembly under Mono.
# Test assemblies run in the runner's own AppDomain (-noappdomain): threads a test leaves running (named-pipe
# workers) then end with the process instead of holding up an AppDomain unload.
# Prints the closing line "N passed, N failed" summed over all test assemblies; exits non-zero when a test fails.
set -euo pipefail
cd "$(dirname "$0")"
export userprofile="$HOME" USERPROFILE="$HOME" MONO_IOMAP=all MONO_THREADS_SUSPEND=preemptive

# The product's own native libraries (and the native stand-ins) into native/build/lib.
for dir in native/*/ stubs/*/; do
  [ -f "$dir/CMakeLists.txt" ] || continue
  name=$(basename "$dir")
  cmake -S "$dir" -B "native/build/$name" -DCMAKE_BUILD_TYPE=Release -DCMAKE_LIBRARY_OUTPUT_DIRECTORY="$PWD/native/build/lib" >/dev/null
  cmake --build "native/build/$name" -j"$(nproc)" >/dev/null
done

dotnet build QUAVIREX.slnx -nologo -v:q -clp:NoSummary -m

runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
passed=0; failed=0; skipped=0; status=0
for dll in tests/*/bin/Debug/*.Tests.dll; do
  [ -f "$dll" ] || continue
  for try in 1 2; do   # a run that ends with no summary (Xvfb could not start, the runner died) is run once more
    out=$(timeout 1200 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" "$dll" -nologo -noshadow -noappdomain -parallel none 2>&1) || true
    line=$(echo "$out" | grep -E 'Total: [0-9]+' | tail -1 || true)
    [ -n "$line" ] && break
  done
  echo "$out" | grep -E -A2 '\[FAIL\]' | grep -v -E '^--$|Stack Trace:' || true   # a failing test with its message
  echo "$out" | grep -E 'Total:' || true
  if [ -z "$line" ]; then echo "$out" | tail -20; failed=$((failed + 1)); status=1; continue; fi
  t=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/'); e=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
  f=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); s=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
  passed=$((passed + t - f - s)); failed=$((failed + f + e)); skipped=$((skipped + s))
done
echo "$passed passed, $failed failed, $skipped skipped"
[ "$failed" -eq 0 ] && [ "$status" -eq 0 ]
