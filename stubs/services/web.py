"""Stands in for two browser-side services: ShareThis's sharer (wd.sharethis.com/api/sharer.php?destination=&url=),
which records the share and shows it, and the page snippets' script hosts of PageBase.LoadCore (Google Analytics'
analytics.js, Google Tags' gtag/js, AddThis' addthis_widget.js, Visistat's sniff.js, Facebook's fbevents.js, and the
Facebook pixel's /tr image, whose hits are recorded), all under /snippets/. The scripts are data/snippet.js.
"""
import base64
import time
from xml.sax.saxutils import escape

import common
from common import reply

PIXEL = base64.b64decode("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7")


def share(req):
    destination, url = req.query.get("destination"), req.query.get("url")
    if not destination or not url:
        return reply("destination and url are required", 400, "text/plain; charset=utf-8")
    with common.STORE.lock:
        shares = common.STORE.table("shares", list)
        shares.append({"destination": destination, "url": url, "at": time.strftime("%Y-%m-%dT%H:%M:%SZ")})
        count = len([s for s in shares if s["url"] == url])
        common.STORE.save()
    return reply("<!DOCTYPE html><html><body><p>Shared <a href=\"%s\">%s</a> on %s (ShareThis stand-in; %d shares of "
                 "this page).</p></body></html>" % (escape(url, {'"': "&quot;"}), escape(url), escape(destination),
                                                   count), content_type="text/html; charset=utf-8")


def script(req, path):
    return reply(common.data("snippet.js"), content_type="text/javascript; charset=utf-8")


def pixel(req):
    with common.STORE.lock:
        common.STORE.table("pixel_hits", list).append(
            {"id": req.query.get("id"), "ev": req.query.get("ev"), "at": time.strftime("%Y-%m-%dT%H:%M:%SZ")})
        common.STORE.save()
    return reply(PIXEL, content_type="image/gif")


ROUTES = [
    ("GET", r"/sharethis/api/sharer.php", share),
    ("GET", r"/snippets/tr", pixel),
    ("GET", r"/snippets/(analytics\.js|gtag/js|js/300/addthis_widget\.js|sniff\.js|en_US/fbevents\.js)", script),
]
