"""Stands in for the Google Maps Geocoding API (maps.googleapis.com/maps/api/geocode/json|xml?address=&key=) and the
Street View Static API's metadata (maps/api/streetview/metadata?location=&key=), for the addresses of
data/places.json, and the pictures of the Street View and Static Maps APIs (maps/api/streetview?, maps/api/staticmap?:
one house picture, data/images/house-640x480.jpg, for any place). An address matches a place when it holds the place's street (abbreviations spelled out) and its
city or zip; a location
"lat,lng" matches a place within about 50 metres.
"""
import math
import re
from xml.sax.saxutils import escape

import common
from common import reply


SHORT = {"st": "street", "rd": "road", "ln": "lane", "ave": "avenue", "av": "avenue", "dr": "drive", "ct": "court",
         "pl": "place", "hwy": "highway", "tpke": "turnpike", "n": "north", "s": "south", "e": "east", "w": "west"}


def words(text):
    """Lower-case words with street abbreviations spelled out, between spaces."""
    return " %s " % " ".join(SHORT.get(w, w) for w in re.findall(r"[a-z0-9]+", (text or "").lower()))


def find(address):
    query = words(address)
    for place in common.data("places.json"):
        if words(place["street"]) in query and (words(place["city"]) in query or words(place["zip"]) in query):
            return place
    return None


def near(location):
    try:
        lat, lng = [float(v) for v in location.split(",")]
    except ValueError:
        return find(location)
    for place in common.data("places.json"):
        dy = (place["lat"] - lat) * 111320
        dx = (place["lng"] - lng) * 111320 * math.cos(math.radians(lat))
        if math.hypot(dx, dy) <= 50:
            return place
    return None


def geocode(req, output):
    if not req.query.get("key"):
        status, place = "REQUEST_DENIED", None
    elif not req.query.get("address"):
        status, place = "INVALID_REQUEST", None
    else:
        place = find(req.query["address"])
        status = "OK" if place else "ZERO_RESULTS"
    if output == "json":
        results = [{"formatted_address": place["address"], "place_id": "stand-in-" + place["zip"],
                    "types": ["street_address"],
                    "geometry": {"location": {"lat": place["lat"], "lng": place["lng"]},
                                 "location_type": "ROOFTOP"}}] if place else []
        return reply({"results": results, "status": status})
    result = ("<result><type>street_address</type><formatted_address>%s</formatted_address><geometry><location>"
              "<lat>%s</lat><lng>%s</lng></location><location_type>ROOFTOP</location_type></geometry></result>"
              % (escape(place["address"]), place["lat"], place["lng"])) if place else ""
    return reply('<?xml version="1.0" encoding="UTF-8"?>\n<GeocodeResponse><status>%s</status>%s</GeocodeResponse>'
                 % (status, result), content_type="application/xml; charset=UTF-8")


def streetview_metadata(req):
    if not req.query.get("key"):
        return reply({"status": "REQUEST_DENIED", "error_message": "The provided API key is invalid."})
    if not req.query.get("location") and not req.query.get("pano"):
        return reply({"status": "INVALID_REQUEST"})
    place = near(req.query.get("location", ""))
    if not place or not place.get("streetView"):
        return reply({"status": "ZERO_RESULTS"})
    return reply({"status": "OK", "copyright": "Street View stand-in", "date": "2020-06",
                  "location": {"lat": place["lat"], "lng": place["lng"]}, "pano_id": "stand-in-" + place["zip"]})


def picture(req):
    if not req.query.get("key"):
        return reply("The provided API key is invalid.", 403, "text/plain; charset=utf-8")
    return reply(common.data("images/house-640x480.jpg"), content_type="image/jpeg")


ROUTES = [
    ("GET", r"/maps/api/geocode/(json|xml)", geocode),
    ("GET", r"/maps/api/streetview/metadata", streetview_metadata),
    ("GET", r"/maps/api/(?:streetview|staticmap)", picture),
]
