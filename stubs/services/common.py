"""Shared parts of the outside-services stand-in (stubs/services/server.py): the parsed request, the replies, the data
files and the store. Stands in for no service itself.

The store is one JSON file in the run folder; every change is written at once, under one lock.
"""
import json
import os
import threading
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


class BadRequest(Exception):
    """Raised by a handler to answer 400 with a reply body that the stood-in service would give."""

    def __init__(self, reply):
        Exception.__init__(self)
        self.reply = reply


class Request(object):
    """One HTTP request: method, path, the first value of each query key, headers and body."""

    def __init__(self, method, target, headers, body):
        parts = urlsplit(target)
        self.method = method
        self.path = parts.path
        self.query = dict((k, v[0]) for k, v in parse_qs(parts.query, keep_blank_values=True).items())
        self.headers = headers
        self.body = body

    @property
    def base(self):
        """The scheme and host the client used, e.g. http://127.0.0.1:8095."""
        return "http://" + self.headers.get("Host", "127.0.0.1")

    def form(self):
        """The query values, overlaid with a form-encoded body's values."""
        values = dict(self.query)
        text = self.body.decode("utf-8", "replace")
        values.update((k, v[0]) for k, v in parse_qs(text, keep_blank_values=True).items())
        return values

    def json(self, error):
        """The body as a JSON object; else BadRequest with error(message) as the reply."""
        try:
            value = json.loads(self.body.decode("utf-8"))
        except ValueError:
            raise BadRequest(error("The body is not valid JSON."))
        if not isinstance(value, dict):
            raise BadRequest(error("The body must be a JSON object."))
        return value


def reply(body, status=200, content_type="application/json; charset=utf-8", headers=None):
    """A reply: (status, headers, body bytes). A body that is not text or bytes is sent as JSON."""
    if not isinstance(body, (str, bytes)):
        body = json.dumps(body, indent=1)
    if isinstance(body, str):
        body = body.encode("utf-8")
    all_headers = {"Content-Type": content_type}
    all_headers.update(headers or {})
    return status, all_headers, body


def redirect(location, status=302):
    return reply("", status, "text/plain", {"Location": location})


def data(name):
    """A data file of stubs/services/data, read on each call so that edits apply at once."""
    with open(os.path.join(HERE, "data", name), "rb") as f:
        content = f.read()
    return json.loads(content.decode("utf-8")) if name.endswith(".json") else content


class Store(object):
    """The stand-ins' state (CRM people, events, notes; codes and tokens; short links; shares) in one JSON file."""

    def __init__(self, path):
        self.path = path
        self.lock = threading.RLock()
        self.data = {}
        if os.path.exists(path):
            with open(path) as f:
                self.data = json.load(f)

    def table(self, name, empty):
        """The table of that name (a list or a dict, made from empty() when absent)."""
        if name not in self.data:
            self.data[name] = empty()
        return self.data[name]

    def next_id(self, name):
        ids = self.table("ids", dict)
        ids[name] = ids.get(name, 0) + 1
        return ids[name]

    def save(self):
        tmp = self.path + ".tmp"
        with open(tmp, "w") as f:
            json.dump(self.data, f, indent=1)
        os.replace(tmp, self.path)


STORE = None
