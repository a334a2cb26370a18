"""Stands in for the remote photo hosts the image handlers download from: the MLS photo servers that
SIBORPhotosHandler and YGLPhotosHandler pass requests on to (mls.sibor.com, the ygl-photos S3 bucket), the hosts of
listing photos that GetMedia, GetResizedImage and ImageProxy are given by URL, and the "photo not available" picture
they fall back to (www.listing-photos.example). Each host lays its photos out in folders of its own, so a GET
/images/<any folders>/<name> answers the file data/images/<name> (the last segment of the path), with the content
type of its extension; an unknown name is a 404, as such a host gives.
"""
import os

import common
from common import reply

TYPES = {".jpg": "image/jpeg", ".jpeg": "image/jpeg", ".png": "image/png", ".gif": "image/gif"}


def image(req, path):
    name = path.rstrip("/").split("/")[-1]
    kind = TYPES.get(os.path.splitext(name)[1].lower())
    file = os.path.join(common.HERE, "data", "images", name)
    if not kind or not os.path.isfile(file):
        return reply("Not Found", 404, "text/plain; charset=utf-8")
    return reply(common.data(os.path.join("images", name)), content_type=kind)


ROUTES = [
    ("GET", r"/images/(.+)", image),
    ("HEAD", r"/images/(.+)", image),
]
