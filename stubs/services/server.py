#!/usr/bin/env python3
"""Stand-in, on 127.0.0.1, for the outside services the program calls over the internet, which a run here can't
reach: the FollowUpBoss CRM and the CRM relay (crm.py), Facebook, Google and Instagram sign-in (oauth.py), Instagram
media, YouTube playlists and Zillow reviews (media.py), Google reCAPTCHA (recaptcha.py), Google's URL shortener
(shortener.py), Google geocoding and Street View metadata (maps.py), ShareThis and the page snippets' scripts (web.py),
the remote photo hosts (images.py) and, where SMTP_PORT is set, the mail server (smtp.py: each message becomes a .eml
file in MAIL_DIR).
This file is the HTTP server: it hands each request to the route that matches its method and path, and keeps the
state in run/store.json; run/services.pid holds its pid while it runs.

    python3 stubs/services/server.py      env: SERVICES_PORT (8095), SERVICES_RUN (stubs/services/run),
                                          SMTP_PORT (none), MAIL_DIR (SERVICES_RUN/mail)
"""
import os
import re
import signal
import sys
import traceback
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

import common
import crm
import images
import maps
import media
import oauth
import recaptcha
import shortener
import smtp
import web
from common import BadRequest, Request, reply

ROUTES = [(method, re.compile("^" + pattern + "$"), handler)
          for module in (crm, oauth, media, recaptcha, shortener, maps, web, images)
          for method, pattern, handler in module.ROUTES]


def dispatch(req):
    if req.path == "/":
        return reply("outside-services stand-in: up\n", content_type="text/plain; charset=utf-8")
    known = False
    for method, pattern, handler in ROUTES:
        match = pattern.match(req.path)
        if match:
            known = True
            if method == req.method:
                try:
                    return handler(req, *match.groups())
                except BadRequest as e:
                    return reply(e.reply, 400)
                except Exception:
                    traceback.print_exc()
                    return reply({"error": "The stand-in failed; see its log."}, 500)
    return reply({"error": "Method Not Allowed" if known else "Not Found"}, 405 if known else 404)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def handle_any(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length else b""
        status, headers, content = dispatch(Request(self.command, self.path, self.headers, body))
        self.send_response(status)
        for name, value in headers.items():
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(content)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(content)

    do_GET = do_POST = do_PUT = do_DELETE = do_HEAD = handle_any

    def log_message(self, format, *args):
        sys.stderr.write("%s %s\n" % (self.log_date_time_string(), format % args))


def main():
    port = int(os.environ.get("SERVICES_PORT", "8095"))
    run = os.environ.get("SERVICES_RUN") or os.path.join(common.HERE, "run")
    os.makedirs(run, exist_ok=True)
    common.STORE = common.Store(os.path.join(run, "store.json"))
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    mail = None
    if os.environ.get("SMTP_PORT"):
        mail = smtp.start(int(os.environ["SMTP_PORT"]), os.environ.get("MAIL_DIR") or os.path.join(run, "mail"))
    # The pid file names this process (a launcher such as a version shim may have another pid).
    pid_file = os.path.join(run, "services.pid")
    with open(pid_file, "w") as f:
        f.write("%d\n" % os.getpid())
    signal.signal(signal.SIGTERM, lambda signum, frame: sys.exit(0))
    sys.stderr.write("outside-services stand-in on http://127.0.0.1:%d/, store %s\n" % (port, common.STORE.path))
    sys.stderr.flush()
    try:
        server.serve_forever()
    finally:
        # Both ports are free again before the pid file goes, so a start right after a stop finds them free.
        server.server_close()
        if mail:
            mail.shutdown()
            mail.server_close()
        os.remove(pid_file)


if __name__ == "__main__":
    main()
