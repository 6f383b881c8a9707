#!/usr/bin/env python3
"""Stand-in for the plug-in inside the 3D program, which is not here: sends the client one render
order for the files named on its command line.  Usage: plugin.py SCENE [EXTERNAL_FILE ...]"""
import json, os, socket, struct, sys

scene, externals = sys.argv[1], sys.argv[2:]
order = {"commitpath": {"renderfiles": os.path.abspath(scene),
                        "externalfiles": [{"file": os.path.abspath(f), "path": os.path.basename(f)} for f in externals]}}
body = json.dumps(order, ensure_ascii=False).encode("utf-8")
with socket.create_connection((os.environ.get("LOCALHOST_IP", "127.0.0.1"), 9870)) as s:
    s.sendall(struct.pack(">I", len(body)) + body)
