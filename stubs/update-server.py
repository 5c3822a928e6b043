#!/usr/bin/env python3
"""Stand-in for the update server that Menu > Check updates reads: answers a GET whose path ends
in last.php with the text of last.txt beside this file. Usage: update-server.py PORT"""
import http.server
import os
import sys

LAST = os.path.join(os.path.dirname(os.path.abspath(__file__)), "last.txt")


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path.split("?")[0].endswith("last.php"):
            with open(LAST, "rb") as f:
                body = f.read()
            self.send_response(200)
            self.send_header("Content-Type", "text/plain")
        else:
            body = b"not found"
            self.send_response(404)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
