#!/usr/bin/env bash
# Rebuilds Resources/maindatabase (zip, one entry 'maindatabase') and Resources/userdatabase.db from the SQL scripts here.
set -euo pipefail
cd "$(dirname "$0")"
python3 - <<'PY'
import os, sqlite3, tempfile, zipfile
def build(sql, path):
    if os.path.exists(path): os.remove(path)
    con = sqlite3.connect(path)
    with open(sql, encoding="utf-8") as f: con.executescript(f.read())
    con.commit(); con.execute("VACUUM"); con.close()
build("user.sql", "../userdatabase.db")
with tempfile.TemporaryDirectory() as tmp:
    db = os.path.join(tmp, "maindatabase")
    build("main.sql", db)
    with zipfile.ZipFile("../maindatabase", "w", zipfile.ZIP_DEFLATED) as z:
        z.write(db, "maindatabase")
PY
