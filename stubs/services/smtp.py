"""Stand-in for the mail server the program hands its mail to (System.Net.Mail.SmtpClient, set by <mailSettings> in
web.config and the notification sender's App.config). Mono's SmtpClient reads only the <network> part of those settings,
so mail can't go to a pickup folder there: this small SMTP server takes each message and writes it, as sent, to a .eml
file in the mail folder (MAIL_DIR), where a pickup folder would have it.
"""
import os
import socketserver
import threading
import time

FOLDER = None
_count = 0
_lock = threading.Lock()


class Session(socketserver.StreamRequestHandler):
    def send(self, line):
        self.wfile.write((line + "\r\n").encode("ascii"))

    def handle(self):
        self.send("220 127.0.0.1 stand-in SMTP ready")
        recipients = []
        while True:
            line = self.rfile.readline()
            if not line:
                return
            command = line.decode("ascii", "replace").strip()
            verb = command[:4].upper()
            if verb in ("HELO", "EHLO"):
                self.send("250 127.0.0.1")
            elif verb == "MAIL":
                recipients = []
                self.send("250 OK")
            elif verb == "RCPT":
                recipients.append(command[8:].strip())
                self.send("250 OK")
            elif verb == "DATA":
                if not recipients:
                    self.send("503 No recipients")
                    continue
                self.send("354 End data with <CR><LF>.<CR><LF>")
                lines = []
                while True:
                    data = self.rfile.readline()
                    if not data or data in (b".\r\n", b".\n"):
                        break
                    lines.append(data[1:] if data.startswith(b"..") else data)
                self.save(b"".join(lines))
                self.send("250 OK: queued")
            elif verb in ("RSET", "NOOP"):
                self.send("250 OK")
            elif verb == "QUIT":
                self.send("221 Bye")
                return
            else:
                self.send("502 Command not implemented")

    def save(self, message):
        global _count
        with _lock:
            _count += 1
            name = "%s-%04d.eml" % (time.strftime("%Y%m%d%H%M%S"), _count)
        os.makedirs(FOLDER, exist_ok=True)
        with open(os.path.join(FOLDER, name), "wb") as f:
            f.write(message)


def start(port, folder):
    """Serves SMTP on 127.0.0.1:port in a background thread, writing messages into folder."""
    global FOLDER
    FOLDER = folder
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(("127.0.0.1", port), Session)
    server.daemon_threads = True
    threading.Thread(target=server.serve_forever, daemon=True).start()
    return server
