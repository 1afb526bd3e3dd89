#!/usr/bin/env python3
"""Stand-in for the update server that VersionHelper asks for the newest build.

Usage: python3 stubs/update_server.py BUILD [PORT]   (PORT 8765 unless given)

It is reached as an HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the request line carries the
whole address. It answers VersionHelper's version check with BUILD and refuses every other request.
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        check = url.path == "/mixedrealityconfigurator/metrics.php" and parse_qs(url.query).get("operation") == ["versionCheck"]
        body = sys.argv[1].encode() if check else b"unknown request"
        self.send_response(200 if check else 404)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 8765), Handler).serve_forever()
