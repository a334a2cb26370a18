"""Stands in for the FollowUpBoss CRM's REST API v1 (api.followupboss.com/v1: people, events, notes, users; the API
key is the basic-auth user name) and for the CRM relay (ContactBroker, ContactBrokerNotes, ContactBrokerTags ?siteId=),
which files a site's lead activity into that CRM. People, events and notes are kept in the store, one account per API
key (relay: per site); the agents (users) come from data/crm-users.json. Malformed input gets a 400.
"""
import base64
import re
import time

import common
from common import BadRequest, reply


def error(message):
    return {"errorMessage": message}


def now():
    return time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime())


def account_of(req):
    """The API key sent as the basic-auth user name, or None."""
    auth = req.headers.get("Authorization", "")
    if not auth.startswith("Basic "):
        return None
    try:
        user = base64.b64decode(auth[6:]).decode("utf-8").split(":", 1)[0]
    except (ValueError, UnicodeDecodeError):
        return None
    return user or None


def unauthorized():
    # The challenge makes .NET clients that hold NetworkCredential send them.
    return reply(error("Unauthorized: an API key is needed as the basic-auth user name."), 401,
                 headers={"WWW-Authenticate": 'Basic realm="FollowUpBoss"'})


def check_list(value, name, of_pairs):
    """A list of {"value": text} pairs or of texts; else 400."""
    if value is None:
        return []
    if not isinstance(value, list):
        raise BadRequest(error("%s must be a list." % name))
    for item in value:
        ok = isinstance(item, dict) and isinstance(item.get("value", ""), str) if of_pairs else isinstance(item, str)
        if not ok:
            raise BadRequest(error("%s holds an invalid entry." % name))
    return value


def text_field(body, name, required):
    value = body.get(name)
    if (value is not None and not isinstance(value, str)) or (required and not value):
        raise BadRequest(error("%s is required as text." % name))
    return value


def digits(text):
    return re.sub(r"\D", "", text or "")


def values(pairs):
    return [p.get("value") for p in pairs if p.get("value")]


def find_person(account, emails, phones):
    emails = [e.lower() for e in emails]
    phones = [digits(p) for p in phones if digits(p)]
    for person in common.STORE.table("crm_people", list):
        if person["account"] != account:
            continue
        if any(e.lower() in emails for e in values(person["emails"])):
            return person
        if any(digits(p) in phones for p in values(person["phones"])):
            return person
    return None


def person_by_id(account, person_id):
    for person in common.STORE.table("crm_people", list):
        if person["account"] == account and person["id"] == person_id:
            return person
    return None


def new_person(account, fields):
    person = {"id": common.STORE.next_id("person"), "account": account, "created": now(), "firstName": None,
              "lastName": None, "emails": [], "phones": [], "tags": [], "sourceUrl": None, "assignedTo": None}
    person.update(fields)
    common.STORE.table("crm_people", list).append(person)
    return person


def merge(person, emails, phones, tags):
    """Adds the e-mails, phones and tags the person does not have yet."""
    for field, new in (("emails", emails), ("phones", phones)):
        known = [v.lower() for v in values(person[field])]
        person[field] += [{"value": v} for v in new if v.lower() not in known]
    person["tags"] += [t for t in tags if t not in person["tags"]]
    person["updated"] = now()


def shown(record):
    return dict((k, v) for k, v in record.items() if k != "account")


def page(collection, items, req):
    try:
        offset, limit = int(req.query.get("offset", "0")), int(req.query.get("limit", "10"))
    except ValueError:
        raise BadRequest(error("offset and limit must be numbers."))
    return {"_metadata": {"collection": collection, "offset": offset, "limit": limit, "total": len(items)},
            collection: [shown(i) for i in items[offset:offset + limit]]}


# FollowUpBoss v1

def post_event(req, account):
    body = req.json(error)
    person_in = body.get("person")
    if not isinstance(person_in, dict):
        raise BadRequest(error("person is required."))
    if not isinstance(body.get("type"), str) or not body["type"]:
        raise BadRequest(error("type is required."))
    emails = values(check_list(person_in.get("emails"), "person.emails", True))
    phones = values(check_list(person_in.get("phones"), "person.phones", True))
    tags = check_list(person_in.get("tags"), "person.tags", False)
    person = find_person(account, emails, phones)
    created = person is None
    if created:
        person = new_person(account, dict((k, person_in.get(k)) for k in
                                          ("firstName", "lastName", "sourceUrl", "assignedTo")))
        person["source"] = body.get("source")
    merge(person, emails, phones, tags)
    event = {"id": common.STORE.next_id("event"), "account": account, "personId": person["id"], "created": now()}
    event.update((k, body.get(k)) for k in ("type", "source", "system", "message", "description", "property",
                                            "propertySearch"))
    common.STORE.table("crm_events", list).append(event)
    return reply(shown(event), 201 if created else 200)


def get_people(req, account):
    people = [p for p in common.STORE.table("crm_people", list) if p["account"] == account]
    if "email" in req.query:
        people = [p for p in people if req.query["email"].lower() in [e.lower() for e in values(p["emails"])]]
    if "phone" in req.query:
        people = [p for p in people if digits(req.query["phone"]) in [digits(v) for v in values(p["phones"])]]
    return reply(page("people", people, req))


def get_person(req, account, person_id):
    person = person_by_id(account, int(person_id))
    return reply(shown(person)) if person else reply(error("Person not found."), 404)


def put_person(req, account, person_id):
    person = person_by_id(account, int(person_id))
    if person is None:
        return reply(error("Person not found."), 404)
    body = req.json(error)
    changes = {}
    for key in ("firstName", "lastName", "sourceUrl", "assignedTo"):
        if key in body:
            changes[key] = text_field(body, key, False)
    for key, of_pairs in (("emails", True), ("phones", True), ("tags", False)):
        if key in body:
            changes[key] = check_list(body[key], key, of_pairs)
    person.update(changes)
    person["updated"] = now()
    return reply(shown(person))


def post_note(req, account):
    body = req.json(error)
    if not isinstance(body.get("personId"), int) or person_by_id(account, body["personId"]) is None:
        raise BadRequest(error("personId must be the id of an existing person."))
    if not isinstance(body.get("body"), str) or not body["body"]:
        raise BadRequest(error("body is required."))
    note = {"id": common.STORE.next_id("note"), "account": account, "personId": body["personId"], "created": now(),
            "subject": body.get("subject"), "body": body["body"], "isHtml": bool(body.get("isHtml"))}
    common.STORE.table("crm_notes", list).append(note)
    return reply(shown(note), 201)


def get_records(table, collection):
    def handler(req, account):
        items = [i for i in common.STORE.table(table, list) if i["account"] == account]
        if "personId" in req.query:
            items = [i for i in items if str(i["personId"]) == req.query["personId"]]
        return reply(page(collection, items, req))
    return handler


def get_users(req, account):
    return reply(page("users", common.data("crm-users.json"), req))


def api(handler):
    """FollowUpBoss calls: the API key names the account."""
    def call(req, *args):
        account = account_of(req)
        if account is None:
            return unauthorized()
        with common.STORE.lock:
            result = handler(req, account, *args)
            common.STORE.save()
        return result
    return call


# The relay: one account per site; people are matched by e-mail (or phone).

def relay(handler):
    def call(req):
        if not re.match(r"^\d+$", req.query.get("siteId", "")):
            raise BadRequest(error("siteId is required."))
        with common.STORE.lock:
            result = handler(req, "site-" + req.query["siteId"])
            common.STORE.save()
        return result
    return call


def relay_event(req, account):
    body = req.json(error)
    email, phone = text_field(body, "Email", False), text_field(body, "Phone", False)
    if not email and not phone:
        raise BadRequest(error("Email or Phone is required."))
    tags = check_list(body.get("Tags"), "Tags", False)
    emails, phones = [email] if email else [], [phone] if phone else []
    person = find_person(account, emails, phones) or new_person(account, {
        "firstName": text_field(body, "FirstName", False), "lastName": text_field(body, "LastName", False),
        "sourceUrl": text_field(body, "Url", False), "assignedTo": text_field(body, "AgentName", False)})
    merge(person, emails, phones, tags)
    event = {"id": common.STORE.next_id("event"), "account": account, "personId": person["id"], "created": now(),
             "type": body.get("ActivityType"), "contactType": body.get("ContactType"), "message": body.get("Message"),
             "url": body.get("Url"), "pageUrl": body.get("PageUrl"), "pageTitle": body.get("PageTitle"),
             "property": body.get("LocalListing"), "propertySearch": body.get("LocalSearch")}
    common.STORE.table("crm_events", list).append(event)
    return reply({"personId": person["id"], "eventId": event["id"]})


def relay_person(account, body):
    person = find_person(account, [text_field(body, "personEmailAddress", True)], [])
    if person is None:
        return None, reply(error("No person has that e-mail address."), 404)
    return person, None


def relay_note(req, account):
    body = req.json(error)
    person, missing = relay_person(account, body)
    if missing:
        return missing
    note = {"id": common.STORE.next_id("note"), "account": account, "personId": person["id"], "created": now(),
            "subject": text_field(body, "subject", False), "body": text_field(body, "eventMessage", True),
            "isHtml": bool(body.get("isHtml"))}
    common.STORE.table("crm_notes", list).append(note)
    return reply({"personId": person["id"], "noteId": note["id"]})


def relay_tags(req, account):
    body = req.json(error)
    person, missing = relay_person(account, body)
    if missing:
        return missing
    add = check_list(body.get("tagsToAdd"), "tagsToAdd", False)
    remove = check_list(body.get("tagsToRemove"), "tagsToRemove", False)
    person["tags"] = [t for t in person["tags"] if t not in remove]
    merge(person, [], [], add)
    return reply(shown(person))


def relay_records(req, account):
    """What the relay filed for a site (for a look at the store; the program never reads it)."""
    def mine(table):
        return [shown(i) for i in common.STORE.table(table, list) if i["account"] == account]
    return reply({"people": mine("crm_people"), "events": mine("crm_events"), "notes": mine("crm_notes")})


ROUTES = [
    ("POST", r"/followupboss/v1/events", api(post_event)),
    ("GET", r"/followupboss/v1/events", api(get_records("crm_events", "events"))),
    ("GET", r"/followupboss/v1/people", api(get_people)),
    ("GET", r"/followupboss/v1/people/(\d+)", api(get_person)),
    ("PUT", r"/followupboss/v1/people/(\d+)", api(put_person)),
    ("POST", r"/followupboss/v1/notes", api(post_note)),
    ("GET", r"/followupboss/v1/notes", api(get_records("crm_notes", "notes"))),
    ("GET", r"/followupboss/v1/users", api(get_users)),
    ("POST", r"/crm-relay/api/ContactBroker", relay(relay_event)),
    ("GET", r"/crm-relay/api/ContactBroker", relay(relay_records)),
    ("POST", r"/crm-relay/api/ContactBrokerNotes", relay(relay_note)),
    ("POST", r"/crm-relay/api/ContactBrokerTags", relay(relay_tags)),
]
