#!/usr/bin/env python3
"""Stand-in for the central backend server, which cannot be had here.

Answers the remote action getAddressBlockStatus (a form post with the fields address and
deviceCode) from a blacklist file of domains and URLs, one a line: a listed URL answers 2
(ByUrl), a listed host 1 (ByDomain), anything else 0 (NotBlockedSafe). A call without a device
code is refused with 403. Each call is printed with its device code.

Usage: central_server.py BLACKLIST_FILE [PORT] (default 8119, on 127.0.0.1)
"""
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

BY_DOMAIN, BY_URL, NOT_BLOCKED_SAFE = 1, 2, 0


def load(path):
    with open(path) as f:
        entries = [line.strip() for line in f if line.strip()]
    urls = {e.rstrip("/") for e in entries if "://" in e}
    domains = {e.lower() for e in entries if "://" not in e}
    return urls, domains


def block_status(address, urls, domains):
    if address.rstrip("/") in urls:
        return BY_URL
    if (urllib.parse.urlsplit(address).hostname or "") in domains:
        return BY_DOMAIN
    return NOT_BLOCKED_SAFE


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        form = urllib.parse.parse_qs(self.rfile.read(length).decode("utf-8"))
        device_code = form.get("deviceCode", [""])[0]
        address = form.get("address", [""])[0]
        print("%s address=%s deviceCode=%s" % (self.path, address, device_code or "(none)"), flush=True)
        if self.path.strip("/") != "getAddressBlockStatus":
            return self.answer(404, "unknown action")
        if not device_code:
            return self.answer(403, "a device code is required")
        self.answer(200, str(block_status(address, *self.server.blacklist)))

    def answer(self, code, text):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 8119), Handler)
    server.blacklist = load(sys.argv[1])
    print("Central server stand-in listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
