"""Stands in for Google's URL shortener API v1 (www.googleapis.com/urlshortener/v1/url): POST {"longUrl": ...} with
?key= stores the link and answers {"kind", "id": short URL, "longUrl"}; GET ?shortUrl= resolves it; the short URL
itself (/s/{code} on this server) redirects to the long one. The same long URL keeps its short URL.
"""
import json
import secrets

import common
from common import redirect, reply


def error(status, reason, message, location=None):
    detail = {"domain": "global", "reason": reason, "message": message}
    if location:
        detail.update(locationType="parameter", location=location)
    return reply({"error": {"errors": [detail], "code": status, "message": message}}, status)


def insert(req):
    if not req.query.get("key"):
        return error(403, "dailyLimitExceededUnreg", "Daily Limit for Unauthenticated Use Exceeded.")
    try:
        body = json.loads(req.body.decode("utf-8"))
    except ValueError:
        return error(400, "parseError", "Parse Error")
    long_url = body.get("longUrl") if isinstance(body, dict) else None
    if not isinstance(long_url, str) or not long_url:
        return error(400, "required", "Required", "resource.longUrl")
    if not long_url.startswith(("http://", "https://")):
        return error(400, "invalid", "Invalid Value", "resource.longUrl")
    with common.STORE.lock:
        links = common.STORE.table("short_links", dict)
        code = next((c for c, u in links.items() if u == long_url), None)
        if code is None:
            code = secrets.token_urlsafe(5)
            links[code] = long_url
            common.STORE.save()
    return reply({"kind": "urlshortener#url", "id": req.base + "/s/" + code, "longUrl": long_url})


def get(req):
    short_url = req.query.get("shortUrl", "")
    if not short_url:
        return error(400, "required", "Required", "shortUrl")
    code = short_url.rstrip("/").rsplit("/", 1)[-1]
    with common.STORE.lock:
        long_url = common.STORE.table("short_links", dict).get(code)
    if long_url is None or "/s/" not in short_url:
        return error(404, "notFound", "Not Found")
    return reply({"kind": "urlshortener#url", "id": short_url, "longUrl": long_url, "status": "OK"})


def follow(req, code):
    with common.STORE.lock:
        long_url = common.STORE.table("short_links", dict).get(code)
    return redirect(long_url, 301) if long_url else reply("Not Found", 404, "text/plain")


ROUTES = [
    ("POST", r"/urlshortener/v1/url", insert),
    ("GET", r"/urlshortener/v1/url", get),
    ("GET", r"/s/([A-Za-z0-9_-]+)", follow),
]
