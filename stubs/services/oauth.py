"""Stands in for the OAuth sign-in of Facebook (www.facebook.com/dialog/oauth, graph.facebook.com/oauth/access_token
and /me), Google (accounts.google.com/o/oauth2/auth, oauth2 token, oauth2/v1/userinfo) and Instagram
(api.instagram.com/oauth/authorize and /oauth/access_token). Not a sign-in service: the dialog asks nothing, it hands
the redirect URI a one-time code for a profile of data/profiles.json (the first, or the one whose e-mail is given as
login_hint); the code is exchanged once, by the client it was issued to, for an access token, and the token reads
the profile.
"""
import secrets

import common
from common import BadRequest, redirect, reply


def profile(email):
    profiles = common.data("profiles.json")
    return next((p for p in profiles if p["email"] == email), profiles[0])


def issue_code(req, provider, error):
    client_id, redirect_uri = req.query.get("client_id"), req.query.get("redirect_uri")
    if not client_id or not redirect_uri:
        raise BadRequest(error("client_id and redirect_uri are required."))
    code = secrets.token_hex(16)
    with common.STORE.lock:
        common.STORE.table("oauth_codes", dict)[code] = {
            "provider": provider, "client_id": client_id, "profile": profile(req.query.get("login_hint"))["email"]}
        common.STORE.save()
    # Appended last, so that "?code=" is all a redirect URI without its own query gets.
    return redirect(redirect_uri + ("&" if "?" in redirect_uri else "?") + "code=" + code)


def exchange(provider, values, error):
    """The token for a code issued to this client, once; else BadRequest."""
    if not values.get("client_secret"):
        raise BadRequest(error("client_secret is required."))
    with common.STORE.lock:
        issued = common.STORE.table("oauth_codes", dict).get(values.get("code", ""))
        if not issued or issued["provider"] != provider or issued["client_id"] != values.get("client_id"):
            raise BadRequest(error("The code is not valid for this client, or was already used."))
        del common.STORE.table("oauth_codes", dict)[values["code"]]
        token = secrets.token_hex(24)
        common.STORE.table("oauth_tokens", dict)[token] = {"provider": provider, "profile": issued["profile"]}
        common.STORE.save()
    return token, profile(issued["profile"])


def token_profile(provider, token):
    with common.STORE.lock:
        issued = common.STORE.table("oauth_tokens", dict).get(token or "")
    return profile(issued["profile"]) if issued and issued["provider"] == provider else None


def facebook_error(message, code=100):
    return {"error": {"message": message, "type": "OAuthException", "code": code}}


def facebook_token(req):
    token, _ = exchange("facebook", req.query, facebook_error)
    return reply({"access_token": token, "token_type": "bearer", "expires_in": 5183944})


def facebook_me(req):
    p = token_profile("facebook", req.query.get("access_token"))
    if p is None:
        return reply(facebook_error("Invalid OAuth access token.", 190), 400)
    me = dict((k, p[k]) for k in ("id", "email", "first_name", "last_name", "gender", "locale", "link"))
    fields = req.query.get("fields")
    if fields:
        me = dict((k, v) for k, v in me.items() if k == "id" or k in fields.split(","))
    return reply(me)


def google_error(message):
    return {"error": "invalid_grant", "error_description": message}


def google_token(req):
    values = req.form()
    if values.get("grant_type") != "authorization_code":
        return reply({"error": "unsupported_grant_type"}, 400)
    token, _ = exchange("google", values, google_error)
    return reply({"access_token": token, "token_type": "Bearer", "expires_in": 3599})


def google_userinfo(req):
    p = token_profile("google", req.query.get("access_token"))
    if p is None:
        return reply({"error": {"code": 401, "message": "Invalid Credentials"}}, 401)
    return reply({"id": p["id"], "email": p["email"], "verified_email": True, "name": p["name"],
                  "given_name": p["first_name"], "family_name": p["last_name"], "link": p["link"],
                  "picture": p["picture"], "gender": p["gender"], "locale": p["locale"]})


def instagram_error(message):
    return {"code": 400, "error_type": "OAuthException", "error_message": message}


def instagram_token(req):
    values = req.form()
    if values.get("grant_type") != "authorization_code":
        return reply(instagram_error("Invalid grant_type"), 400)
    token, p = exchange("instagram", values, instagram_error)
    return reply({"access_token": token, "user": {"id": p["id"], "username": p["email"].split("@")[0],
                                                  "full_name": p["name"], "profile_picture": p["picture"]}})


def instagram_has_token(token):
    """An access token that the exchange issued or that data/instagram.json lists."""
    return token_profile("instagram", token) is not None or token in common.data("instagram.json")["tokens"]


ROUTES = [
    ("GET", r"/facebook/dialog/oauth", lambda req: issue_code(req, "facebook", facebook_error)),
    ("GET", r"/facebook/oauth/access_token", facebook_token),
    ("GET", r"/facebook/me", facebook_me),
    ("GET", r"/google/o/oauth2/auth", lambda req: issue_code(req, "google", google_error)),
    ("POST", r"/google/oauth2/token", google_token),
    ("GET", r"/google/oauth2/v1/userinfo", google_userinfo),
    ("GET", r"/instagram/oauth/authorize/?", lambda req: issue_code(req, "instagram", instagram_error)),
    ("POST", r"/instagram/oauth/access_token", instagram_token),
]
