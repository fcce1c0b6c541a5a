#!/usr/bin/env python3
# Stand-in for the licence server that activates keys: it can't be had here, so it refuses every
# key. Usage: licence-server.py PORT (listens on 127.0.0.1 until stopped).
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        body = b"refused"
        self.send_response(403)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Refuse).serve_forever()
