#!/usr/bin/env python3
"""Brings into the library every file that compiles: builds, puts each file the compiler
reports an error in on its part's not-yet-built.txt, and builds again until the build is clean.
  --reset   start from empty not-yet-built lists (duplicates.txt is kept as it is)
  --count   only print how many first-commit files the solution compiles
Run from the repository's root."""
import os, re, subprocess, sys, glob
ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
PROJ = os.path.join(ROOT, "build", "Library", "MELMEREN.csproj")
FIRST_COMMIT = "adf942f867546f00ef9e384257c371063f1889b3"
ERR = re.compile(r"^(/.*?\.cs)\(\d+,\d+\): error (CS\d+)", re.M)

def read(part):
    p = os.path.join(ROOT, part, "not-yet-built.txt")
    return set(l.strip() for l in open(p) if l.strip() and not l.startswith("#")) if os.path.exists(p) else set()

def write(part, files):
    p = os.path.join(ROOT, part, "not-yet-built.txt")
    if not files:
        if os.path.exists(p): os.remove(p)
        return
    with open(p, "w") as f:
        f.write("# Files of this part that do not compile yet (paths from the repository's root).\n")
        f.writelines(x + "\n" for x in sorted(files))

parts = sorted(d for d in os.listdir(ROOT) if re.match(r"\d{3}_", d))

def listed(name):
    out = set()
    for p in parts:
        f = os.path.join(ROOT, p, name)
        if os.path.exists(f):
            out |= {l.strip() for l in open(f) if l.strip() and not l.startswith("#")}
    return out

if "--count" in sys.argv:
    sln = open(os.path.join(ROOT, "MELMEREN.sln")).read().replace("\\", "/")
    lib = open(PROJ).read()
    built = 0
    # Only files of the first commit count (the files added since are left out).
    first = subprocess.run(["git", "-C", ROOT, "ls-tree", "-r", "--name-only", FIRST_COMMIT],
                           stdout=subprocess.PIPE, stderr=subprocess.DEVNULL, text=True).stdout.split()
    first_set = set(first)
    # A file renamed since (a numbered piece named by what it holds) counts under its first name.
    moved = subprocess.run(["git", "-C", ROOT, "log", "-M", "-C", "--name-status", "--format=",
                            FIRST_COMMIT + "..HEAD"],
                           stdout=subprocess.PIPE, stderr=subprocess.DEVNULL, text=True).stdout
    renamed = {l.split("\t")[2]: l.split("\t")[1] for l in moved.splitlines()
               if l.startswith("R") or l.startswith("C100")}
    def first_name(rel):
        while rel not in first_set and rel in renamed: rel = renamed[rel]
        return rel
    for f in glob.glob(os.path.join(ROOT, "0*", "src", "**", "*.cs"), recursive=True):
        rel = os.path.relpath(f, ROOT)
        if first and first_name(rel) not in first_set:
            continue
        part = rel.split("/")[0]
        if f"$(RepoRoot){part}/src/" in lib:
            built += rel not in listed("not-yet-built.txt") | listed("duplicates.txt") and rel not in lib
        else:
            built += any(l.startswith(part + "/") or f"/{part}/" in l for l in sln.splitlines() if ".csproj" in l)
    print(f"first-commit files in build: {built} of 1851")
    sys.exit(0)
if "--reset" in sys.argv:
    for p in parts: write(p, set())
while True:
    out = subprocess.run(["dotnet", "build", PROJ, "-v", "q", "-clp:NoSummary", "-nologo"],
                         stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True).stdout
    bad = {os.path.relpath(m.group(1), ROOT) for m in ERR.finditer(out)}
    if not bad:
        if "error" in out and "Build succeeded" not in out and " 0 Error" not in out:
            print(out[-3000:]); sys.exit(1)
        break
    print(f"{len(bad)} files with errors", flush=True)
    for p in parts:
        mine = {b for b in bad if b.startswith(p + "/")}
        if mine: write(p, read(p) | mine)
total = len(glob.glob(os.path.join(ROOT, "0*", "src", "**", "*.cs"), recursive=True))
left = sum(len(read(p)) for p in parts)
print(f"not yet built: {left} of {total} files")
# The programs and tests build on the library: a file they need must not have dropped out.
out = subprocess.run(["dotnet", "build", os.path.join(ROOT, "MELMEREN.sln"), "-v", "q", "-clp:NoSummary", "-nologo"],
                     stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True).stdout
if " error " in out:
    print("the solution does not build:\n" + "\n".join(sorted({l.strip() for l in out.splitlines() if " error " in l})))
    sys.exit(1)
