"""Stands in for Google reCAPTCHA v2 (www.google.com/recaptcha/api.js and /recaptcha/api/siteverify). The script
data/recaptcha-api.js draws a checkbox in place of the widget; ticking it fetches a token from api/token, which the
form posts as g-recaptcha-response. siteverify accepts only a token issued here, and only once.
"""
import secrets
import time

import common
from common import reply


def api_js(req):
    script = common.data("recaptcha-api.js").replace(b"%TOKEN_URL%", (req.base + "/recaptcha/api/token").encode())
    return reply(script, content_type="text/javascript; charset=utf-8")


def token(req):
    if not req.query.get("k"):
        return reply({"error": "The site key (k) is required."}, 400, headers={"Access-Control-Allow-Origin": "*"})
    value = secrets.token_urlsafe(24)
    with common.STORE.lock:
        common.STORE.table("recaptcha_tokens", dict)[value] = {"sitekey": req.query["k"], "issued": time.time()}
        common.STORE.save()
    return reply({"token": value}, headers={"Access-Control-Allow-Origin": "*"})


def siteverify(req):
    values = req.form()
    if not values.get("secret"):
        return reply({"success": False, "error-codes": ["missing-input-secret"]})
    if not values.get("response"):
        return reply({"success": False, "error-codes": ["missing-input-response"]})
    with common.STORE.lock:
        issued = common.STORE.table("recaptcha_tokens", dict).pop(values["response"], None)
        common.STORE.save()
    if issued is None:
        return reply({"success": False, "error-codes": ["invalid-input-response"]})
    return reply({"success": True, "challenge_ts": time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime(issued["issued"])),
                  "hostname": "127.0.0.1"})


ROUTES = [
    ("GET", r"/recaptcha/api.js", api_js),
    ("GET", r"/recaptcha/api/token", token),
    ("GET", r"/recaptcha/api/siteverify", siteverify),
    ("POST", r"/recaptcha/api/siteverify", siteverify),
]
