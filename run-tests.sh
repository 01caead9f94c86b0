#!/usr/bin/env bash
# Builds everything, then runs each suite (V5, V6, V7) against a freshly started Front stand-in, stops it,
# and prints the results. Tests listed in .ci/known-failures.txt may fail; any other failure fails the run.
# Usage: ./run-tests.sh [dotnet test --filter expression]
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
FILTER=${1:-}
RESULTS=$(mktemp -d)
# Mono keeps its IPC sockets in the temp folder: a folder of this run's own lets runs of several checkouts side by side.
export TMPDIR="$RESULTS"
FRONT=stubs/Brarovo.Front/bin/Debug/net48/Brarovo.Front.exe

dotnet build Brarovo.Front.ApiTests.slnx -nologo -v quiet || { echo "build failed"; exit 1; }

for suite in Brarovo.Front.Api.V5.AutoTests Brarovo.Front.Api.V6.AutoTests Brarovo.Front.Api.V7.AutoTests; do
    mono "$FRONT" > "$RESULTS/$suite.front.log" 2>&1 &
    front=$!
    for _ in $(seq 50); do grep -q '^ready' "$RESULTS/$suite.front.log" && break; sleep 0.2; done
    cat "$RESULTS/$suite.front.log"
    if ! grep -q '^ready' "$RESULTS/$suite.front.log"; then echo "the Front stand-in did not start"; kill "$front" 2>/dev/null; exit 1; fi
    args=(--no-build --nologo --logger "trx;LogFileName=$RESULTS/$suite.trx")
    [ -n "$FILTER" ] && args+=(--filter "$FILTER")
    timeout 1500 dotnet test "$suite" "${args[@]}" > "$RESULTS/$suite.log" 2>&1
    tail -n 1 "$RESULTS/$suite.log"
    kill "$front" 2>/dev/null; wait "$front" 2>/dev/null
done

python3 - "$RESULTS" .ci/known-failures.txt <<'PY'
import glob, os, sys, xml.etree.ElementTree as ET
results, known_file = sys.argv[1], sys.argv[2]
known = []
if os.path.exists(known_file):
    for line in open(known_file, encoding="utf-8"):
        name = line.split("#", 1)[0].strip()
        if name:
            known.append(name)
ns = {"t": "http://microsoft.com/schemas/VisualStudio/TeamTest/2010"}
passed = failed = skipped = known_failed = 0
bad = []
suites = ["Brarovo.Front.Api.V5.AutoTests", "Brarovo.Front.Api.V6.AutoTests", "Brarovo.Front.Api.V7.AutoTests"]
for suite in suites:
    trx = os.path.join(results, suite + ".trx")
    if not os.path.exists(trx):
        print("suite did not start: " + suite)
        print(open(os.path.join(results, suite + ".log"), encoding="utf-8", errors="replace").read()[-3000:])
        bad.append(suite)
        continue
    root = ET.parse(trx).getroot()
    classes = {m.get("id"): m.find("t:TestMethod", ns).get("className") for m in root.iter("{%s}UnitTest" % ns["t"])}
    for r in root.iter("{%s}UnitTestResult" % ns["t"]):
        name = classes.get(r.get("testId"), "") + "." + r.get("testName")
        outcome = r.get("outcome")
        if outcome == "Passed":
            passed += 1
        elif outcome == "Failed":
            if any(name == k or name.startswith(k + "(") for k in known):
                known_failed += 1
            else:
                failed += 1
                message = r.find(".//t:Message", ns)
                print("FAILED " + name + ": " + (message.text.strip().splitlines()[0] if message is not None and message.text else ""))
        else:
            skipped += 1
print("known failures: %d (listed in %s)" % (known_failed, known_file))
print("suites: %d passed, %d failed, %d skipped" % (passed, failed, skipped))
sys.exit(1 if failed or bad else 0)
PY
