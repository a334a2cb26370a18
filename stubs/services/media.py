"""Stands in for three media and review lists, each served from its file in stubs/services/data: Instagram's API v1
recent media (api.instagram.com/v1/tags/{tag}/media/recent, /v1/users/self/media/recent; data/instagram.json, for an
access token that oauth.py issued or that the file lists), YouTube Data API v3 playlistItems
(www.googleapis.com/youtube/v3/playlistItems; data/youtube.json) and Zillow's ProReviews web service
(www.zillow.com/webservice/ProReviews.htm, JSON output; data/zillow.json).
"""
import common
import oauth
from common import reply


def instagram_media(req, items):
    token = req.query.get("access_token")
    if not token:
        return reply({"meta": {"code": 400, "error_type": "OAuthParameterException",
                               "error_message": "Missing client_id or access_token URL parameter."}}, 400)
    if not oauth.instagram_has_token(token):
        return reply({"meta": {"code": 400, "error_type": "OAuthAccessTokenException",
                               "error_message": "The access_token provided is invalid."}}, 400)
    shown = [dict((k, v) for k, v in item.items() if k != "id") for item in items]
    last = items[-1]["id"] if items else None
    return reply({"pagination": {"next_min_id": last, "min_tag_id": last}, "data": shown, "meta": {"code": 200}})


def instagram_tag(req, tag):
    media = common.data("instagram.json")["media"]
    return instagram_media(req, [m for m in media if tag.lower() in [t.lower() for t in m.get("tags", [])]])


def instagram_self(req):
    try:
        count = int(req.query.get("count", "20"))
    except ValueError:
        count = 20
    return instagram_media(req, common.data("instagram.json")["media"][:max(count, 0)])


def youtube_error(status, reason, message, location=None):
    detail = {"domain": "youtube.parameter" if location else "global", "reason": reason, "message": message}
    if location:
        detail.update(locationType="parameter", location=location)
    return reply({"error": {"code": status, "message": message, "errors": [detail]}}, status)


def youtube_playlist_items(req):
    if not req.query.get("key"):
        return youtube_error(403, "forbidden", "The request is missing a valid API key.")
    parts = [p.strip() for p in req.query.get("part", "").split(",") if p.strip()]
    if not parts or any(p not in ("id", "snippet", "contentDetails") for p in parts):
        return youtube_error(400, "unknownPart", "'part' must name id, snippet or contentDetails.", "part")
    try:
        max_results = int(req.query.get("maxResults", "5"))
    except ValueError:
        max_results = -1
    if not 0 <= max_results <= 50:
        return youtube_error(400, "invalidParameter", "'maxResults' must be between 0 and 50.", "maxResults")
    items = common.data("youtube.json")["playlists"].get(req.query.get("playlistId", ""))
    if items is None:
        return youtube_error(404, "playlistNotFound",
                             "The playlist identified with the request's playlistId parameter cannot be found.",
                             "playlistId")
    shown = []
    for item in items[:max_results]:
        entry = {"kind": "youtube#playlistItem", "etag": "stand-in-" + item["id"], "id": item["id"]}
        entry.update((p, item[p]) for p in parts if p != "id" and p in item)
        shown.append(entry)
    return reply({"kind": "youtube#playlistItemListResponse", "etag": "stand-in",
                  "pageInfo": {"totalResults": len(items), "resultsPerPage": max_results}, "items": shown})


def zillow_reviews(req):
    def message(code, text):
        return {"message": {"code": code, "text": text}}
    if not req.query.get("zws-id"):
        return reply(message(2, "Error: the specified ZWSID parameter was invalid or not specified in the request"))
    agent = common.data("zillow.json")["agents"].get((req.query.get("screenname") or "").lower())
    if agent is None:
        return reply(message(500, "Error: invalid or missing screenname parameter"))
    try:
        count = int(req.query.get("count", "3"))
    except ValueError:
        count = 3
    result = message(0, "Request successfully processed")
    result["response"] = {"results": {"proInfo": agent["proInfo"],
                                      "proReviews": {"review": agent["reviews"][:max(count, 0)]}}}
    return reply(result)


ROUTES = [
    ("GET", r"/instagram/v1/tags/([^/]+)/media/recent/?", instagram_tag),
    ("GET", r"/instagram/v1/users/self/media/recent/?", instagram_self),
    ("GET", r"/youtube/v3/playlistItems", youtube_playlist_items),
    ("GET", r"/zillow/webservice/ProReviews.htm", zillow_reviews),
]
