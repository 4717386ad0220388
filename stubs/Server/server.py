#!/usr/bin/env python3
# Stand-in for the maker's web services: one plain HTTP/HTTPS server on loopback that answers the host
# names the code calls (stubs/Server/hosts, which the start script adds to /etc/hosts). Its answers are
# built from each request and from the plain data files in stubs/Server/data; Python 3 standard library
# only, plus the `openssl` command line for the certificate.
#
#   python3 stubs/Server/server.py [--state DIR] [--data DIR] [--http-port 80] [--https-port 443]
#
# It prints "ready" on stdout once both ports listen and stops cleanly on SIGTERM or SIGINT.
# State folder (default stubs/Server/.state, ignored by git):
#   tls/server.crt, tls/server.key  self-signed certificate made with openssl at the first start, with every
#                                   name of the hosts file as subjectAltName (made again when that list changes)
#   requests.jsonl                  one JSON line per request: what the code sent (time, scheme, method, host,
#                                   path, query, headers, form, files, body) and the status answered
#   server.log                      what the server answered (also on stdout)
#   uploads/                        files received by the log upload
#   bi-events.jsonl                 one JSON line per BI report received by the log collector (name, params, user id)
#   cdn/                            zips packed at start from folders of data/cdn
#   cloud/                          upload tokens (tokens.json), the bytes sent under each (<token>.<fileType>) and the
#                                   users' cloud models (models.json: userId -> resId -> record)
#   talking-head/                   portraits made (<id>.png) and portraits.json (next id, owner of each id, choices)
#
# Routes dispatch on (Host header, path); both ports serve every route; an unknown route answers 404 and is
# logged. To add a route, write a function taking a Request and returning reply(...), and decorate it with
# @route(HOSTS, "/path") (prefix=True to match a path prefix).
#
#   host                                   path                                     answer
#   material-api.example (online ids)      POST /rest/zt/material/briefs            groups of materials of kpn/subBiz
#   material-staging(2).example (staging)  POST /rest/zt/material/multi             details of the materials in ids
#   hosts of the cdn URLs in materials.json GET /material/<path>                    files of data/cdn (Range honoured)
#   api.example, api-staging.example,      POST /rest/pc-client/live/mate/startUpConfig  data/startup_config.json
#     test.api.example                     POST /rest/app/upgrade/check             built from data/versions.json
#                                          POST /rest/pc-client/live/mate/file/upload  saves under <state>/uploads
#                                          POST /rest/pc-client/live/mate/announce  {msg, data {version, data [...]}} of data/announce.json
#                                          (below, under /rest/pc-client/live/mate; a user is the form's userId)
#                                          POST /file/uploadToken                   a token for one upload (fileType, bizName)
#                                          POST /file/cdnUpload?token=T             stores the body as <state>/cloud/T.<fileType>
#                                          POST /cloud/uploadEnable                 true while the user has < data/cloud.json maxModels
#                                          POST /cloud/upload|modify|remove         the user's models in <state>/cloud/models.json
#                                          POST /cloud/detail                       {resourceUrl, resourceConfig} of a model
#                                          GET  /cloud/file/<token>.<fileType>      an uploaded file (Range honoured)
#                                          POST /talkingHead/download               `count` new portraits {code, msg, data [{id, url}]}
#                                          GET  /talkingHead/portrait/<id>.png      a portrait made by the download
#                                          POST /talkingHead/select                 records the chosen ids of the user's portraits
#                                          POST /rest/zt/live/web/startPlay         the signed-in user's live room {liveId}
#                                          POST /rest/zt/live/web/gift/list         the gifts of the user's room (data/live_gifts.json)
#   log-sdk.example                        POST /rest/wd/common/log/collect/misc2   BI reports, decoded to <state>/bi-events.jsonl
#   id.portal.example, id.staging.example  POST /rest/app/login/sms/send            sends an SMS code (to the server log)
#                                          POST /rest/app/login/mobileCode          signs in mobile with its code
#                                          POST /rest/app/token/get                 st token of a signed-in user (cookie)
#                                          POST /rest/app/login/sns/code            signs in with a partner authorization code
#   scan.portal.example                    POST /rest/pc-direct/qr/start|scanResult|acceptResult  portal QR login
#   id.oauth.example                       POST /rest/c/infra/ks/new/qr/start|scanResult|acceptResult  partner QR
#   the three above                        POST /stand-in/scan?token=T[&account=A][&action=cancel]  the phone
#   images.example                         GET  /avatar/<id>.png                    a user's avatar
#   rooms.example, test.rooms.example      POST /CreateBnsRoom|JoinBnsRoom          multiplayer rooms {code, msg, data.room}
#                                          POST /CreateRoom|EnterRoom|ExitRoom|Heartbeat|DestroyRoom  co-streaming
#                                                                                   video rooms {code, msg, roomnum}
#   link.example                           POST /klink/init|send|close, GET /klink/poll  the push link (klink stand-in)
import argparse
import binascii
import datetime
import email.utils
import hashlib
import io
import json
import os
import re
import shutil
import signal
import ssl
import subprocess
import sys
import threading
import time
import urllib.parse
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))

API_HOSTS = ("api.example", "api-staging.example", "test.api.example")


# ---------------------------------------------------------------------------------------------- logging

class Logs:
    """The server's own log (stdout and <state>/server.log) and the request record (<state>/requests.jsonl)."""

    def __init__(self, state):
        self.lock = threading.Lock()
        self.log_file = open(os.path.join(state, "server.log"), "a", encoding="utf-8")
        self.req_file = open(os.path.join(state, "requests.jsonl"), "a", encoding="utf-8")

    def log(self, text):
        line = time.strftime("%Y-%m-%d %H:%M:%S ") + text
        with self.lock:
            print(line, flush=True)
            self.log_file.write(line + "\n")
            self.log_file.flush()

    def record(self, entry):
        with self.lock:
            self.req_file.write(json.dumps(entry, ensure_ascii=False) + "\n")
            self.req_file.flush()


LOGS = None
DATA = None
STATE = None


# ---------------------------------------------------------------------------------------------- routes

ROUTES = []  # (hosts as a set, path, prefix, methods, function)


def route(hosts, path, methods=("GET", "POST"), prefix=False):
    def add(fn):
        ROUTES.append((frozenset(h.lower() for h in hosts), path, prefix, tuple(methods), fn))
        return fn
    return add


def find_route(host, path, method):
    for hosts, rpath, prefix, methods, fn in ROUTES:
        if host in hosts and (path.startswith(rpath) if prefix else path == rpath) and method in methods:
            return fn
    return None


class Reply:
    def __init__(self, status=200, body=b"", content_type="application/json; charset=utf-8", headers=None,
                 note="", file_path=None):
        self.status = status
        self.body = body
        self.content_type = content_type
        self.headers = headers or {}
        self.note = note
        self.file_path = file_path


def reply(obj, status=200, note=""):
    """A JSON answer; note says in the server log what was answered."""
    return Reply(status, json.dumps(obj, ensure_ascii=False).encode("utf-8"), note=note)


def error(msg, status=200):
    return reply({"result": 0, "error_msg": msg}, status, note="error: " + msg)


class Request:
    def __init__(self, scheme, method, host, host_header, path, query, headers, body):
        self.scheme = scheme
        self.method = method
        self.host = host                  # lower case, without the port
        self.host_header = host_header    # as sent, with the port when there is one
        self.path = path
        self.query = query                # dict name -> str (or list when repeated)
        self.headers = headers
        self.body = body
        self.form = {}
        self.files = []                   # dicts: field, filename, content_type, data (bytes)
        self.text = None                  # the body as text when it is neither a form nor multipart
        self._parse_body()

    @property
    def base_url(self):
        return "%s://%s" % (self.scheme, self.host_header or self.host)

    def param(self, name, default=None):
        """A field of the form, else of the query string."""
        for source in (self.form, self.query):
            if name in source:
                value = source[name]
                return value[-1] if isinstance(value, list) else value
        return default

    def _parse_body(self):
        if not self.body:
            return
        ctype = self.headers.get("Content-Type", "")
        kind = ctype.split(";")[0].strip().lower()
        if kind == "multipart/form-data":
            self.form, self.files = parse_multipart(self.body, ctype)
        elif kind == "application/x-www-form-urlencoded":
            self.form = to_dict(urllib.parse.parse_qsl(self.body.decode("utf-8", "replace"), keep_blank_values=True))
        elif kind == "application/octet-stream":  # raw file bytes: recorded by size, not as text
            self.files = [{"field": "", "filename": "", "content_type": kind, "data": self.body}]
        else:
            self.text = self.body.decode("utf-8", "replace")[:65536]

    def record(self):
        return {
            "scheme": self.scheme, "method": self.method, "host": self.host, "path": self.path,
            "query": self.query, "headers": self.headers, "form": self.form,
            "files": [{"field": f["field"], "filename": f["filename"], "size": len(f["data"])} for f in self.files],
            "body": self.text,
        }


def to_dict(pairs):
    out = {}
    for k, v in pairs:
        if k in out:
            out[k] = (out[k] if isinstance(out[k], list) else [out[k]]) + [v]
        else:
            out[k] = v
    return out


def parse_multipart(body, ctype):
    m = re.search(r'boundary="?([^";]+)"?', ctype, re.I)
    fields, files = [], []
    delimiter = b"--" + m.group(1).strip().encode("latin-1") if m else None
    if delimiter is None or delimiter not in body:
        # The declared boundary does not match the body: take the delimiter from the body's first line.
        first = body.lstrip(b"\r\n").split(b"\n", 1)[0].rstrip(b"\r")
        if not first.startswith(b"--"):
            return {}, files
        delimiter = first
    for part in body.split(delimiter)[1:]:
        if part.startswith(b"--"):
            break
        part = part[2:] if part.startswith(b"\r\n") else part.lstrip(b"\n")
        sep = part.find(b"\r\n\r\n")
        head, data = (part[:sep], part[sep + 4:]) if sep >= 0 else part.split(b"\n\n", 1) if b"\n\n" in part else (part, b"")
        if data.endswith(b"\r\n"):
            data = data[:-2]
        elif data.endswith(b"\n"):
            data = data[:-1]
        headers = {}
        for line in head.decode("utf-8", "replace").splitlines():
            if ":" in line:
                k, v = line.split(":", 1)
                headers[k.strip().lower()] = v.strip()
        disp = headers.get("content-disposition", "")
        name = re.search(r'\bname="([^"]*)"', disp)
        filename = re.search(r'\bfilename="([^"]*)"', disp)
        field = name.group(1) if name else ""
        if filename:
            files.append({"field": field, "filename": filename.group(1), "data": data,
                          "content_type": headers.get("content-type", "")})
        else:
            fields.append((field, data.decode("utf-8", "replace")))
    return to_dict(fields), files


# ---------------------------------------------------------------------------------------------- data

def file_md5_size(path):
    h = hashlib.md5()
    size = 0
    with open(path, "rb") as f:
        for chunk in iter(lambda: f.read(1 << 16), b""):
            h.update(chunk)
            size += len(chunk)
    return h.hexdigest(), size


def pack_folder(folder, zip_path):
    """Packs a folder into a zip whose bytes depend only on the files (names sorted, fixed dates)."""
    os.makedirs(os.path.dirname(zip_path), exist_ok=True)
    entries = []
    for root, dirs, names in os.walk(folder):
        dirs.sort()
        for n in sorted(names):
            full = os.path.join(root, n)
            entries.append((os.path.relpath(full, folder).replace(os.sep, "/"), full))
    tmp = zip_path + ".tmp"
    with zipfile.ZipFile(tmp, "w", zipfile.ZIP_DEFLATED) as z:
        for rel, full in sorted(entries):
            info = zipfile.ZipInfo(rel, date_time=(1980, 1, 1, 0, 0, 0))
            info.compress_type = zipfile.ZIP_DEFLATED
            info.external_attr = 0o644 << 16
            with open(full, "rb") as f:
                z.writestr(info, f.read())
    os.replace(tmp, zip_path)


class Data:
    """The data files, read once at start; sizes and MD5s of the CDN files are computed here."""

    def __init__(self, data_dir, state):
        self.dir = data_dir
        self.cdn_dir = os.path.join(data_dir, "cdn")
        self.packed_dir = os.path.join(state, "cdn")
        self.startup = self._json("startup_config.json")
        self.versions = self._json("versions.json")
        self.cloud = self._json("cloud.json")
        self.talking_head = self._json("talking_head.json")
        self.live_gifts = self._json("live_gifts.json")
        self.announce = self._json("announce.json")
        m = self._json("materials.json")
        self.material_hosts = {h.lower(): env for h, env in m["hosts"].items()}
        self.cdn_bases = list(m["cdn"])
        self.groups = list(m["groups"])            # enum order
        self.group_by_type = {g["type"]: g for g in self.groups}
        self.files = {}                            # url path under the cdn base -> (file, md5, size)
        self.materials = {}                        # id -> material (with its catalogue)
        self.catalogues = []
        for cat in m["catalogues"]:
            mats = []
            for mat in cat["materials"]:
                if mat["id"] in self.materials:
                    raise ValueError("materials.json: id %s is listed twice" % mat["id"])
                if mat["group"] not in self.group_by_type:
                    raise ValueError("materials.json: material %s names unknown group %s" % (mat["id"], mat["group"]))
                item = dict(mat, kpn=cat["kpn"], subBiz=cat["subBiz"])
                item["resourceFile"] = self._cdn_file(mat.get("resource"))
                item["coverFile"] = self._cdn_file(mat.get("cover"))
                md5s = [f[1] for f in (item["resourceFile"], item["coverFile"]) if f]
                # The material's checksum changes whenever one of its files changes.
                item["checksum"] = hashlib.md5("".join(md5s).encode("ascii")).hexdigest() if md5s else ""
                self.materials[mat["id"]] = item
                mats.append(item)
            self.catalogues.append({"kpn": cat["kpn"], "subBiz": cat["subBiz"], "materials": mats})

    def _json(self, name):
        with open(os.path.join(self.dir, name), encoding="utf-8") as f:
            return json.load(f)

    def _cdn_file(self, rel):
        """(url path, md5, size, local file) of a resource or cover; a folder is packed into <folder>.zip."""
        if not rel:
            return None
        rel = rel.strip("/")
        full = os.path.join(self.cdn_dir, *rel.split("/"))
        if os.path.isdir(full):
            zip_rel = rel + ".zip"
            local = os.path.join(self.packed_dir, *zip_rel.split("/"))
            pack_folder(full, local)
            rel, full = zip_rel, local
        elif not os.path.isfile(full):
            raise ValueError("materials.json names %s, which is not under data/cdn" % rel)
        md5, size = file_md5_size(full)
        self.files[rel] = (full, md5, size)
        return (rel, md5, size, full)

    def cdn_hosts(self):
        """(host, path prefix) of each CDN base URL."""
        out = []
        for base in self.cdn_bases:
            u = urllib.parse.urlsplit(base)
            out.append((u.hostname.lower(), u.path if u.path.endswith("/") else u.path + "/"))
        return out

    def group_id(self, group_type, env):
        g = self.group_by_type[group_type]
        return g["stagingId"] if env == "staging" else g["onlineId"]

    def urls(self, rel):
        return [base + urllib.parse.quote(rel) for base in self.cdn_bases]


# ---------------------------------------------------------------------------------------------- material server

def material_env(req):
    return DATA.material_hosts.get(req.host, "online")


def brief_of(mat):
    return {"id": mat["id"], "name": mat["name"], "checksum": mat["checksum"]}


def file_entries(f):
    if not f:
        return []
    rel, md5, size, _ = f
    return [{"url": url, "md5": md5, "size": size} for url in DATA.urls(rel)]


def detail_of(mat, env):
    res = mat["resourceFile"]
    return {
        "id": mat["id"],
        "name": mat["name"],
        "groupId": DATA.group_id(mat["group"], env),
        "groupType": mat["group"],
        "checksum": mat["checksum"],
        "md5": res[1] if res else "",
        "size": res[2] if res else 0,
        "resource": file_entries(res),
        "cover": file_entries(mat["coverFile"]),
    }


MATERIAL_HOSTS_ALL = ("material-api.example", "material-staging.example", "material-staging2.example")


@route(MATERIAL_HOSTS_ALL, "/rest/zt/material/briefs")
def material_briefs(req):
    kpn, sub_biz = req.param("kpn"), req.param("subBiz")
    if not kpn:
        return error("kpn missing")
    cat = next((c for c in DATA.catalogues if c["kpn"] == kpn and c["subBiz"] == sub_biz), None)
    if cat is None:
        return error("no materials for kpn %s subBiz %s" % (kpn, sub_biz))
    env = material_env(req)
    groups = []
    for g in DATA.groups:  # only groups that hold materials are listed
        mats = [brief_of(m) for m in cat["materials"] if m["group"] == g["type"]]
        if mats:
            groups.append({"groupId": DATA.group_id(g["type"], env), "groupName": g["type"], "material": mats})
    return reply({"result": 1, "groupMaterials": groups},
                 note="%s %s/%s: %s" % (env, kpn, sub_biz,
                                         ", ".join("%s(%d)=%d" % (g["groupName"], g["groupId"], len(g["material"]))
                                                   for g in groups) or "no groups"))


@route(MATERIAL_HOSTS_ALL, "/rest/zt/material/multi")
def material_multi(req):
    kpn = req.param("kpn")
    if not kpn:
        return reply({"result": 0, "error_msg": "kpn missing", "materialList": []}, note="error: kpn missing")
    if not any(c["kpn"] == kpn for c in DATA.catalogues):
        return reply({"result": 0, "error_msg": "unknown kpn " + kpn, "materialList": []}, note="error: unknown kpn")
    ids_text = req.param("ids", "")
    try:
        if isinstance(ids_text, list):  # a JSON body may carry the list itself
            ids = ids_text
        elif str(ids_text).strip().startswith("["):
            ids = json.loads(ids_text)
        else:
            ids = [x for x in str(ids_text).split(",") if x.strip()]
        ids = [int(i) for i in ids]
    except (ValueError, TypeError):
        return reply({"result": 0, "error_msg": "bad ids %s" % (ids_text,), "materialList": []}, note="error: bad ids")
    env = material_env(req)
    found = [detail_of(DATA.materials[i], env) for i in ids if i in DATA.materials]
    missing = [i for i in ids if i not in DATA.materials]
    return reply({"result": 1, "materialList": found},
                 note="%s ids %s -> %d material(s)%s" % (env, ids, len(found),
                                                         ", unknown ids %s" % missing if missing else ""))


def cdn_file(req):
    for host, prefix in DATA.cdn_hosts():
        if req.host == host and req.path.startswith(prefix):
            rel = urllib.parse.unquote(req.path[len(prefix):])
            entry = DATA.files.get(rel)
            if entry is None:
                return error("no file " + rel, 404)
            return Reply(200, file_path=entry[0], content_type=content_type_of(rel),
                         note="file %s (%d bytes, md5 %s)" % (rel, entry[2], entry[1]))
    return error("no file", 404)


def content_type_of(name):
    ext = name.rsplit(".", 1)[-1].lower()
    return {"zip": "application/zip", "png": "image/png", "jpg": "image/jpeg", "json": "application/json",
            "txt": "text/plain; charset=utf-8"}.get(ext, "application/octet-stream")


# ---------------------------------------------------------------------------------------------- api.example

@route(API_HOSTS, "/rest/pc-client/live/mate/startUpConfig")
def startup_config(req):
    kpn = req.param("kpn")
    if not kpn:
        return error("kpn missing")
    data = DATA.startup["products"].get(kpn)
    if data is None:
        return error("unknown kpn " + kpn)
    return reply({"result": 1, "data": data}, note="start-up config of " + kpn)


@route(API_HOSTS, "/rest/pc-client/live/mate/announce", methods=("POST",))
def announce(req):
    if not req.param("kpn"):
        return reply({"result": 0, "msg": "kpn missing"}, note="error: kpn missing")
    items = DATA.announce["announcements"]
    return reply({"result": 1, "msg": "OK", "data": {"version": DATA.announce["version"], "data": items}},
                 note="announcements v%d: %d item(s)" % (DATA.announce["version"], len(items)))


def parse_version(text):
    """The first three numbers of a dotted version, as ObsaTo.AppVersion compares them; None when invalid."""
    parts = (text or "").strip().split(".")
    if not 1 <= len(parts) <= 4 or not all(p.isdigit() and int(p) <= 99 for p in parts):
        return None
    nums = [int(p) for p in parts] + [0] * (4 - len(parts))
    return tuple(nums[:3])


def update_info(entry, request_version, min_version):
    v = parse_version(entry["version"])
    can = request_version < v
    info = dict(entry)
    info["versionCode"] = v[0] * 10000 + v[1] * 100 + v[2]
    info["forceUpdate"] = bool(can and min_version is not None and request_version < min_version)
    for k, default in (("downloadUrl", ""), ("title", ""), ("message", ""), ("useMarket", False),
                       ("silentUpdate", False)):
        info.setdefault(k, default)
    return info, can


@route(API_HOSTS, "/rest/app/upgrade/check")
def upgrade_check(req):
    product = req.param("productName")
    if not product:
        return error("productName missing")
    entry = DATA.versions["products"].get(product)
    if entry is None:
        return error("unknown productName " + product)
    version = parse_version(req.param("version"))
    if version is None:
        return error("bad version %r" % req.param("version"))
    min_version = parse_version(entry.get("minVersion") or "")
    release, can_release = update_info(entry["release"], version, min_version)
    beta, can_beta = (update_info(entry["beta"], version, min_version) if entry.get("beta") else (None, False))
    if beta is not None and not can_beta:
        beta = None
    can = can_release or can_beta
    return reply({"result": 1, "releaseInfo": release, "betaInfo": beta, "canUpgrade": can},
                 note="%s %s: latest %s, canUpgrade %s, forceUpdate %s" % (
                     product, req.param("version"), release["version"], can,
                     release["forceUpdate"] or bool(beta and beta["forceUpdate"])))


UPLOAD_LOCK = threading.Lock()


def safe_name(name):
    name = os.path.basename((name or "").replace("\\", "/")) or "upload.bin"
    return re.sub(r"[^A-Za-z0-9._-]", "_", name)


@route(API_HOSTS, "/rest/pc-client/live/mate/file/upload", methods=("POST",))
def file_upload(req):
    files = [(f["filename"], f["data"]) for f in req.files]
    if not files:
        return error("no file")
    folder = os.path.join(STATE, "uploads")
    os.makedirs(folder, exist_ok=True)
    urls = []
    with UPLOAD_LOCK:
        for name, data in files:
            n = len(os.listdir(folder)) + 1
            stored = "%d-%s" % (n, safe_name(name))
            with open(os.path.join(folder, stored), "wb") as f:
                f.write(data)
            urls.append(stored)
    return reply({"result": 1, "files": urls},
                 note="saved %s" % ", ".join("%s (%d bytes)" % (n, len(d)) for n, d in files))


# ---------------------------------------------------------------------------------------------- analytics (BI)
# The log collector: a multipart POST with a "common" part (app and identity package) and a "logs" part (a JSON
# array of reports). Each report is decoded into one line of <state>/bi-events.jsonl.

BI_HOSTS = ("log-sdk.example",)
BI_LOCK = threading.Lock()


def bi_event_line(report, common):
    """The report's kind, name (the element's action, or the stat's name), params, user id and client time."""
    identity = (report.get("common_package") or common or {}).get("identity_package") or {}
    line = {"time": report.get("client_timestamp"), "time_zone": report.get("time_zone"),
            "increment_id": report.get("client_increment_id"), "user_id": identity.get("user_id"),
            "device_id": identity.get("device_id"), "event_id": report.get("event_id")}
    package = report.get("event_package") or {}
    stat = report.get("stat_package") or {}
    for kind, event in list(package.items()) + list(stat.items()):
        if not isinstance(event, dict):
            continue
        element = event.get("element_package")
        line["kind"] = kind
        if isinstance(element, dict):
            line["name"] = element.get("action")
            params = element.get("params")
            try:
                line["params"] = json.loads(params) if isinstance(params, str) else params
            except ValueError:
                line["params"] = params
            line.update({k: v for k, v in event.items() if k != "element_package"})
        else:
            line["name"] = kind
            line["params"] = event
    return line


@route(BI_HOSTS, "/rest/wd/common/log/collect/misc2", methods=("POST",))
def bi_collect(req):
    try:
        common = json.loads(req.form.get("common") or "{}")
        logs = json.loads(req.form.get("logs") or "")
    except ValueError as e:
        return error("bad common or logs: %s" % e)
    if not isinstance(logs, list):
        return error("logs is not an array")
    lines = [bi_event_line(r, common) for r in logs if isinstance(r, dict)]
    with BI_LOCK, open(os.path.join(STATE, "bi-events.jsonl"), "a", encoding="utf-8") as f:
        for line in lines:
            f.write(json.dumps(line, ensure_ascii=False) + "\n")
    return reply({"result": 1}, note="%d event(s): %s" % (len(lines), ", ".join(str(l.get("name")) for l in lines)))


# ---------------------------------------------------------------------------------------------- sign-in (launcher)
# The ID server signs in the account a request names: an SMS code it sends (written to the server log, as the
# phone would show it), the portal's QR login, and the partner's OAuth QR login. The phone
# that scans a QR code is played by POST /stand-in/scan?token=<qrLoginToken>[&account=NAME][&action=cancel].
# A QR code lives QR_LIFE seconds; the scan and accept waits answer within that time, below the client's 15 s
# request timeout.
import base64
import secrets
import struct
import zlib

ID_HOSTS = ("id.portal.example", "id.staging.example")
SCAN_HOSTS = ("scan.portal.example",)
OAUTH_HOSTS = ("id.oauth.example",)
AVATAR_HOSTS = ("images.example",)
QR_LIFE = 12
SMS_LIFE = 300

LOGIN_LOCK = threading.Condition()
SMS_CODES = {}   # mobile -> (code, time sent)
PASS_TOKENS = {}  # acPassToken -> user record
QR_CODES = {}    # qrLoginToken -> dict(kind, signature, created, scanned, accepted, canceled, user, code)
OAUTH_CODES = {}  # partner authorization code -> user record


def refuse(msg, result=1):
    """A refusal of the ID server, whose success is result 0."""
    return reply({"result": result, "error_msg": msg}, note="refused: " + msg)


def user_of(account, via):
    """The user record of an account: the same account always gets the same id, name and avatar."""
    uid = str(int(hashlib.md5(account.encode("utf-8")).hexdigest()[:8], 16) % 900000000 + 100000000)
    name = ("用户" + account[-4:]) if account.isdigit() else account
    token = secrets.token_hex(16)
    user = {"account": account, "userid": uid, "username": name, "via": via, "acPassToken": token,
            "avatar": "https://images.example/avatar/%s.png" % uid}
    with LOGIN_LOCK:
        PASS_TOKENS[token] = user
    return user


def png(width, height, pixel):
    """A PNG of width x height; pixel(x, y) gives (r, g, b)."""
    rows = b"".join(b"\x00" + b"".join(bytes(pixel(x, y)) for x in range(width)) for y in range(height))

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


def qr_picture(token):
    """A 25x25-module picture drawn from the token's hash (a stand-in picture, not a scannable code), 4 px a module."""
    bits = bin(int(hashlib.sha256(token.encode("ascii")).hexdigest() * 3, 16))[2:]
    return png(100, 100, lambda x, y: (0, 0, 0) if bits[(y // 4) * 25 + x // 4] == "1" else (255, 255, 255))


@route(ID_HOSTS, "/rest/app/login/sms/send", methods=("POST",))
def sms_send(req):
    mobile = (req.param("mobile") or "").strip()
    if not re.match(r"^1\d{10}$", mobile):
        return refuse("手机号格式错误")
    code = "%06d" % secrets.randbelow(1000000)
    with LOGIN_LOCK:
        SMS_CODES[mobile] = (code, time.time())
    LOGS.log("SMS to %s: verification code %s" % (mobile, code))
    return reply({"result": 0}, note="SMS code sent to %s" % mobile)


@route(ID_HOSTS, "/rest/app/login/mobileCode", methods=("POST",))
def sms_login(req):
    mobile, code = (req.param("mobile") or "").strip(), (req.param("code") or "").strip()
    with LOGIN_LOCK:
        sent = SMS_CODES.get(mobile)
    if sent is None:
        return refuse("请先获取验证码")
    if time.time() - sent[1] > SMS_LIFE:
        return refuse("验证码已过期")
    if code != sent[0]:
        return refuse("验证码错误")
    with LOGIN_LOCK:
        SMS_CODES.pop(mobile, None)
    user = user_of(mobile, "sms")
    return reply({"result": 0, "mobile": mobile, "userid": user["userid"], "username": user["username"],
                  "acPassToken": user["acPassToken"], "avatar": user["avatar"]},
                 note="signed in %s as %s" % (mobile, user["userid"]))


@route(ID_HOSTS, "/rest/app/token/get", methods=("POST",))
def st_token(req):
    cookie = {}
    for part in (req.headers.get("cookie") or req.headers.get("Cookie") or "").split(";"):
        if "=" in part:
            k, v = part.split("=", 1)
            cookie[k.strip()] = v.strip()
    sid = req.param("sid") or ""
    with LOGIN_LOCK:
        user = PASS_TOKENS.get(cookie.get("acPasstoken", ""))
    if not sid:
        return refuse("sid missing")
    if user is None or user["userid"] != cookie.get("auth_key"):
        return refuse("token invalid")
    return reply({"result": 0, sid + "_st": secrets.token_hex(24), "ssecurity": secrets.token_hex(8),
                  "userId": user["userid"]}, note="%s token for %s" % (sid, user["userid"]))


@route(ID_HOSTS, "/rest/app/login/sns/code", methods=("POST",))
def partner_code_login(req):
    with LOGIN_LOCK:
        user = OAUTH_CODES.pop(req.param("code") or "", None)
    if user is None:
        return refuse("授权码无效")
    user = user_of(user["account"], "partner")
    return reply({"result": 0, "userid": user["userid"], "username": user["username"],
                  "acPassToken": user["acPassToken"], "avatar": user["avatar"]},
                 note="signed in partner account %s as %s" % (user["account"], user["userid"]))


def qr_start(kind, ok):
    token, signature = secrets.token_hex(16), secrets.token_hex(8)
    with LOGIN_LOCK:
        QR_CODES[token] = {"kind": kind, "signature": signature, "created": time.time(), "scanned": False,
                           "accepted": False, "canceled": False, "user": None, "code": None}
    LOGS.log("QR code %s (%s), scan it with POST /stand-in/scan?token=%s" % (token, kind, token))
    return reply({"result": ok, "qrLoginToken": token, "qrLoginSignature": signature,
                  "imageData": base64.b64encode(qr_picture(token)).decode("ascii"),
                  "expireTime": int((time.time() + QR_LIFE) * 1000)}, note="%s QR code %s" % (kind, token))


def qr_wait(req, kind, stage, fail):
    """Waits until the phone has done stage ("scanned" or "accepted") for the token, the code has expired, or the
    phone has canceled; answers the QR code's entry or a refusal built by fail(msg)."""
    token, signature = req.param("qrLoginToken") or "", req.param("qrLoginSignature") or ""
    with LOGIN_LOCK:
        qr = QR_CODES.get(token)
        if qr is None or qr["kind"] != kind or qr["signature"] != signature:
            return None, fail("二维码失效")
        while not (qr[stage] or qr["canceled"]) and time.time() < qr["created"] + QR_LIFE:
            LOGIN_LOCK.wait(qr["created"] + QR_LIFE - time.time())
        if qr["canceled"]:
            return None, fail("token canceled")
        if not qr[stage]:
            return None, fail("token expired")
        if stage == "scanned":
            qr["signature"] = secrets.token_hex(8)  # the accept step must present the new signature
        return qr, None


@route(SCAN_HOSTS, "/rest/pc-direct/qr/start", methods=("POST",))
def portal_qr_start(req):
    return qr_start("portal", 0)


@route(SCAN_HOSTS, "/rest/pc-direct/qr/scanResult", methods=("POST",))
def portal_qr_scan(req):
    qr, refusal = qr_wait(req, "portal", "scanned", refuse)
    return refusal or reply({"result": 0, "qrLoginSignature": qr["signature"]}, note="QR code scanned")


@route(SCAN_HOSTS, "/rest/pc-direct/qr/acceptResult", methods=("POST",))
def portal_qr_accept(req):
    qr, refusal = qr_wait(req, "portal", "accepted", refuse)
    if refusal:
        return refusal
    user = qr["user"]
    return reply({"result": 0, "userId": user["userid"], "ac_username": user["username"],
                  "acPasstoken": user["acPassToken"], "ac_userimg": user["avatar"]},
                 note="QR sign-in of %s as %s" % (user["account"], user["userid"]))


@route(OAUTH_HOSTS, "/rest/c/infra/ks/new/qr/start", methods=("POST",))
def partner_qr_start(req):
    try:
        params = json.loads(req.param("serviceOwnParams") or "")
    except ValueError:
        params = None
    if not isinstance(params, dict) or not params.get("appId"):
        return error("serviceOwnParams missing")
    return qr_start("partner", 1)


@route(OAUTH_HOSTS, "/rest/c/infra/ks/new/qr/scanResult", methods=("POST",))
def partner_qr_scan(req):
    qr, refusal = qr_wait(req, "partner", "scanned", error)
    return refusal or reply({"result": 1, "qrLoginSignature": qr["signature"]}, note="QR code scanned")


@route(OAUTH_HOSTS, "/rest/c/infra/ks/new/qr/acceptResult", methods=("POST",))
def partner_qr_accept(req):
    qr, refusal = qr_wait(req, "partner", "accepted", error)
    if refusal:
        return refusal
    return reply({"result": 1, "serviceOwnToken": json.dumps({"code": qr["code"]})},
                 note="partner authorization code for %s" % qr["user"]["account"])


@route(ID_HOSTS + SCAN_HOSTS + OAUTH_HOSTS, "/stand-in/scan", methods=("POST",))
def stand_in_scan(req):
    """The phone: scans the QR code of token as account and confirms (action=cancel refuses instead)."""
    token = req.param("token") or ""
    with LOGIN_LOCK:
        qr = QR_CODES.get(token)
        if qr is None or time.time() >= qr["created"] + QR_LIFE:
            return refuse("no live QR code " + token)
        account = req.param("account")
        if not account and req.param("action") != "cancel":
            return refuse("name the account that scans: &account=NAME")
        qr["scanned"] = True
        if req.param("action") == "cancel":
            qr["canceled"] = True
        elif qr["kind"] == "portal":
            qr["user"], qr["accepted"] = user_of(account, "qr"), True
        else:
            qr["code"], qr["user"], qr["accepted"] = secrets.token_hex(12), {"account": account}, True
            OAUTH_CODES[qr["code"]] = qr["user"]
        LOGIN_LOCK.notify_all()
    return reply({"result": 0, "token": token, "account": account, "canceled": qr["canceled"]},
                 note="phone %s %s QR code %s" % (account, "canceled" if qr["canceled"] else "accepted", token))


@route(AVATAR_HOSTS, "/avatar/", methods=("GET", "HEAD"), prefix=True)
def avatar(req):
    """A user's avatar: a plain 64x64 picture in a colour drawn from the path."""
    rgb = tuple(hashlib.md5(req.path.encode("utf-8")).digest()[:3])
    return Reply(200, png(64, 64, lambda x, y: rgb), content_type="image/png", note="avatar " + req.path)


# ---------------------------------------------------------------------------------------------- cloud models
# A model goes up in three steps: a token per file (/file/uploadToken), the file's bytes under its token
# (/file/cdnUpload), then the record naming both tokens (/cloud/upload). A token takes one upload, and its file
# belongs to one record. Answers are {"result": 1, "data": ...} or error(msg), as HttpHelper.MateData reads them.

MATE = "/rest/pc-client/live/mate"
CLOUD_LOCK = threading.Lock()


def load_json(path, default):
    if not os.path.isfile(path):
        return default
    with open(path, encoding="utf-8") as f:
        return json.load(f)


def save_json(path, obj):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path + ".tmp", "w", encoding="utf-8") as f:
        json.dump(obj, f, ensure_ascii=False, indent=1)
    os.replace(path + ".tmp", path)


def cloud_path(*names):
    return os.path.join(STATE, "cloud", *names)


def cloud_file_url(req, record):
    """The URL that serves a token's file (GET /cloud/file/<token>.<fileType>)."""
    return req.base_url + MATE + "/cloud/file/" + record["file"]


def user_models(req):
    """(all models, this user's models by resId), or (None, None) when the request names no user."""
    user = req.param("userId") or ""
    if not user:
        return None, None
    models = load_json(cloud_path("models.json"), {})
    return models, models.setdefault(user, {})


def take_token(tokens, token, file_type, user):
    """The uploaded, still unattached token of the user and file type, or an error message."""
    t = tokens.get(token or "")
    if t is None or t["userId"] != user:
        return "unknown token %s" % token
    if t["fileType"] != file_type:
        return "token %s is for a %s file, not %s" % (token, t["fileType"], file_type)
    if "size" not in t:
        return "nothing uploaded under token %s" % token
    if t.get("resId"):
        return "token %s already belongs to model %s" % (token, t["resId"])
    return None


def drop_file(tokens, token):
    t = tokens.pop(token, None)
    if t and os.path.isfile(cloud_path(t["file"])):
        os.remove(cloud_path(t["file"]))


@route(API_HOSTS, MATE + "/file/uploadToken", methods=("POST",))
def upload_token(req):
    file_type, biz, user = req.param("fileType") or "", req.param("bizName") or "", req.param("userId") or ""
    if not re.match(r"^[A-Za-z0-9]{1,8}$", file_type):
        return error("bad fileType %r" % file_type)
    if not biz:
        return error("bizName missing")
    if not user:
        return error("请先登录")
    token = secrets.token_hex(16)
    with CLOUD_LOCK:
        tokens = load_json(cloud_path("tokens.json"), {})
        tokens[token] = {"fileType": file_type.lower(), "bizName": biz, "userId": user, "created": int(time.time()),
                         "file": "%s.%s" % (token, file_type.lower())}
        save_json(cloud_path("tokens.json"), tokens)
    return reply({"result": 1, "data": token}, note="%s token %s for %s of %s" % (file_type, token, biz, user))


@route(API_HOSTS, MATE + "/file/cdnUpload", methods=("POST",))
def cdn_upload(req):
    token = req.param("token") or ""
    if not req.body:
        return error("empty file")
    with CLOUD_LOCK:
        tokens = load_json(cloud_path("tokens.json"), {})
        t = tokens.get(token)
        if t is None:
            return error("unknown token %s" % token)
        if "size" in t:
            return error("token %s was used already" % token)
        with open(cloud_path(t["file"]), "wb") as f:
            f.write(req.body)
        t["size"], t["md5"] = len(req.body), hashlib.md5(req.body).hexdigest()
        save_json(cloud_path("tokens.json"), tokens)
    return reply({"result": 1, "data": {"token": token, "url": cloud_file_url(req, t), "size": t["size"],
                                        "md5": t["md5"]}},
                 note="stored %s (%d bytes)" % (t["file"], t["size"]))


@route(API_HOSTS, MATE + "/cloud/file/", methods=("GET", "HEAD"), prefix=True)
def cloud_file(req):
    name = req.path.rsplit("/", 1)[-1]
    with CLOUD_LOCK:
        t = load_json(cloud_path("tokens.json"), {}).get(name.split(".")[0])
    if t is None or t["file"] != name or "size" not in t:
        return error("no file " + name, 404)
    return Reply(200, file_path=cloud_path(name), content_type=content_type_of(name),
                 note="cloud file %s (%d bytes)" % (name, t["size"]))


@route(API_HOSTS, MATE + "/cloud/uploadEnable", methods=("POST",))
def cloud_upload_enable(req):
    with CLOUD_LOCK:
        _, mine = user_models(req)
    if mine is None:
        return error("请先登录")
    limit = DATA.cloud["maxModels"]
    return reply({"result": 1, "data": len(mine) < limit}, note="%d of %d model(s)" % (len(mine), limit))


@route(API_HOSTS, MATE + "/cloud/upload", methods=("POST",))
def cloud_upload(req):
    p = {k: req.param(k) or "" for k in ("resId", "name", "resType", "iconToken", "zipToken", "resourceConfig", "version")}
    missing = [k for k, v in p.items() if not v]
    if missing:
        return error("missing " + ", ".join(missing))
    try:
        json.loads(p["resourceConfig"])
    except ValueError:
        return error("resourceConfig is not JSON")
    with CLOUD_LOCK:
        models, mine = user_models(req)
        if mine is None:
            return error("请先登录")
        user = req.param("userId")
        if p["resId"] not in mine and len(mine) >= DATA.cloud["maxModels"]:
            return error("云端模型数量已达到上限")
        tokens = load_json(cloud_path("tokens.json"), {})
        problem = take_token(tokens, p["iconToken"], "png", user) or take_token(tokens, p["zipToken"], "zip", user)
        if problem:
            return error(problem)
        old = mine.get(p["resId"])
        if old:  # uploaded again: the new files replace the old ones
            drop_file(tokens, old["iconToken"])
            drop_file(tokens, old["zipToken"])
        for k in ("iconToken", "zipToken"):
            tokens[p[k]]["resId"] = p["resId"]
        now = int(time.time())
        mine[p["resId"]] = dict(p, created=old["created"] if old else now, modified=now)
        icon_url = cloud_file_url(req, tokens[p["iconToken"]])
        save_json(cloud_path("tokens.json"), tokens)
        save_json(cloud_path("models.json"), models)
    return reply({"result": 1, "data": {"resId": p["resId"], "iconUrl": icon_url}},
                 note="%s model %s (%s) of %s, %d in all" % ("replaced" if old else "new", p["resId"], p["resType"],
                                                             user, len(mine)))


@route(API_HOSTS, MATE + "/cloud/modify", methods=("POST",))
def cloud_modify(req):
    res_id = req.param("resId") or ""
    with CLOUD_LOCK:
        models, mine = user_models(req)
        if mine is None:
            return error("请先登录")
        model = mine.get(res_id)
        if model is None:
            return error("unknown resId %s" % res_id)
        changed = []
        config, icon, name = req.param("resourceConfig"), req.param("iconToken"), req.param("name")
        if config is not None:
            try:
                json.loads(config)
            except ValueError:
                return error("resourceConfig is not JSON")
            model["resourceConfig"] = config
            changed.append("resourceConfig")
        tokens = load_json(cloud_path("tokens.json"), {})
        if icon is not None and icon != model["iconToken"]:
            problem = take_token(tokens, icon, "png", req.param("userId"))
            if problem:
                return error(problem)
            drop_file(tokens, model["iconToken"])
            tokens[icon]["resId"], model["iconToken"] = res_id, icon
            changed.append("icon")
        if name:
            model["name"] = name
            changed.append("name")
        model["modified"] = int(time.time())
        save_json(cloud_path("tokens.json"), tokens)
        save_json(cloud_path("models.json"), models)
    return reply({"result": 1, "data": {"resId": res_id, "name": model["name"]}},
                 note="model %s: %s" % (res_id, ", ".join(changed) or "nothing changed"))


@route(API_HOSTS, MATE + "/cloud/remove", methods=("POST",))
def cloud_remove(req):
    res_id = req.param("resId") or ""
    with CLOUD_LOCK:
        models, mine = user_models(req)
        if mine is None:
            return error("请先登录")
        model = mine.pop(res_id, None)
        if model is None:
            return error("unknown resId %s" % res_id)
        tokens = load_json(cloud_path("tokens.json"), {})
        drop_file(tokens, model["iconToken"])
        drop_file(tokens, model["zipToken"])
        save_json(cloud_path("tokens.json"), tokens)
        save_json(cloud_path("models.json"), models)
    return reply({"result": 1, "data": {"resId": res_id}}, note="removed model %s, %d left" % (res_id, len(mine)))


@route(API_HOSTS, MATE + "/cloud/detail", methods=("POST",))
def cloud_detail(req):
    res_id = req.param("resId") or ""
    with CLOUD_LOCK:
        _, mine = user_models(req)
        if mine is None:
            return error("请先登录")
        model = mine.get(res_id)
        if model is None:
            return error("unknown resId %s" % res_id)
        url = cloud_file_url(req, load_json(cloud_path("tokens.json"), {})[model["zipToken"]])
    return reply({"result": 1, "data": {"resourceUrl": url, "resourceConfig": model["resourceConfig"],
                                        "name": model["name"], "resType": model["resType"], "version": model["version"]}},
                 note="model %s -> %s" % (res_id, url))


# ---------------------------------------------------------------------------------------------- talking-head portraits
# /talkingHead/download makes `count` new portraits, each a PNG drawn from its own random seed and kept as
# <state>/talking-head/<id>.png; the answer is {code: 0, msg, data [{id, url}]} (code 1 and no data when refused).

TALKING_LOCK = threading.Lock()


def talking_path(*names):
    return os.path.join(STATE, "talking-head", *names)


def portrait(seed, size):
    """A plain portrait: a head (skin tone) with two eyes and a mouth on a coloured background, all from the seed."""
    d = hashlib.sha256(seed).digest()
    back, skin, eye = tuple(d[0:3]), (200 + d[3] % 56, 150 + d[4] % 70, 110 + d[5] % 70), tuple(b // 4 for b in d[6:9])
    c, r = size / 2.0, size * (0.30 + d[9] % 10 / 100.0)

    def pixel(x, y):
        dx, dy = x - c, y - c
        if (dx / 0.8) ** 2 + dy ** 2 > r * r:
            return back
        ex, ey = abs(dx) - r * 0.3, dy + r * 0.2
        if ex * ex + ey * ey < (r * 0.1) ** 2 or (abs(dx) < r * 0.3 and abs(dy - r * 0.45) < r * 0.05):
            return eye
        return skin
    return png(size, size, pixel)


@route(API_HOSTS, MATE + "/talkingHead/download", methods=("POST",))
def talking_head_download(req):
    limit = DATA.talking_head["maxCount"]
    try:
        count = int(req.param("count") or "")
    except ValueError:
        count = 0
    if not 1 <= count <= limit:
        return reply({"code": 1, "msg": "count must be 1..%d" % limit, "data": []}, note="refused count %s" % req.param("count"))
    user = req.param("userId") or ""
    items = []
    with TALKING_LOCK:
        book = load_json(talking_path("portraits.json"), {"next": 1, "portraits": {}, "selected": {}})
        for _ in range(count):
            pid = book["next"]
            book["next"] += 1
            with open(talking_path("%d.png" % pid), "wb") as f:
                f.write(portrait(secrets.token_bytes(16), DATA.talking_head["size"]))
            book["portraits"][str(pid)] = {"userId": user, "created": int(time.time())}
            items.append({"id": pid, "url": req.base_url + MATE + "/talkingHead/portrait/%d.png" % pid})
        save_json(talking_path("portraits.json"), book)
    return reply({"code": 0, "msg": "ok", "data": items},
                 note="%d portrait(s) for %s: ids %s" % (count, user or "-", [i["id"] for i in items]))


@route(API_HOSTS, MATE + "/talkingHead/portrait/", methods=("GET", "HEAD"), prefix=True)
def talking_head_portrait(req):
    name = req.path.rsplit("/", 1)[-1]
    with TALKING_LOCK:
        book = load_json(talking_path("portraits.json"), {"portraits": {}})
    if not re.match(r"^\d+\.png$", name) or name[:-4] not in book["portraits"]:
        return error("no portrait " + name, 404)
    return Reply(200, file_path=talking_path(name), content_type="image/png", note="portrait " + name)


@route(API_HOSTS, MATE + "/talkingHead/select", methods=("POST",))
def talking_head_select(req):
    user = req.param("userId") or ""
    try:
        ids = [int(x) for x in (req.param("ids") or "").split(",") if x.strip()]
    except ValueError:
        return reply({"code": 1, "msg": "bad ids %r" % req.param("ids")}, note="refused ids %r" % req.param("ids"))
    with TALKING_LOCK:
        book = load_json(talking_path("portraits.json"), {"next": 1, "portraits": {}, "selected": {}})
        unknown = [i for i in ids if book["portraits"].get(str(i), {}).get("userId") != user]
        if not ids or unknown:
            msg = "unknown portrait ids %s" % unknown if ids else "no ids"
            return reply({"code": 1, "msg": msg}, note="refused: " + msg)
        chosen = book["selected"].setdefault(user, [])
        chosen.extend(i for i in ids if i not in chosen)
        save_json(talking_path("portraits.json"), book)
    return reply({"code": 0, "msg": "ok", "data": {"ids": ids}}, note="%s chose %s" % (user or "-", ids))


# ---------------------------------------------------------------------------------------------- live rooms
# A signed-in user (the form's userId with its service token) has one live room, whose id is made from the user id;
# the room's gifts are data/live_gifts.json's list. Answers are {"result": 1, "data": ...} or error(msg).

def live_id_of(user):
    return "live" + hashlib.md5(("room " + user).encode("utf-8")).hexdigest()[:12]


@route(API_HOSTS, "/rest/zt/live/web/startPlay", methods=("POST",))
def live_start_play(req):
    user = req.param("userId") or ""
    if not user or not req.param("fentaro.midground.api_st"):
        return error("请先登录")
    live_id = live_id_of(user)
    return reply({"result": 1, "data": {"liveId": live_id}}, note="%s plays in room %s" % (user, live_id))


@route(API_HOSTS, "/rest/zt/live/web/gift/list", methods=("POST",))
def live_gift_list(req):
    user, live_id = req.param("userId") or "", req.param("liveId") or ""
    if not user or live_id != live_id_of(user):
        return error("unknown live room %r" % live_id)
    gifts = DATA.live_gifts["giftList"]
    return reply({"result": 1, "data": {"giftList": gifts}}, note="%d gifts of room %s" % (len(gifts), live_id))
# ---------------------------------------------------------------------------------------------- rooms and push link
# The multiplayer rooms (PanelMultPlayerMediator through HttpHelper, on rooms.example): a room has a number, a
# password and its members. The co-streaming video rooms (MultPlayerHttp, a JSON body, the room service's codes
# 0 and 1001-1016): at most `maxusers` members, kept alive by heartbeats. The push link (the klink_interface
# stand-in, on link.example): each client's requests are base64 VirtualCsCmd messages (src/Proto/Klink.proto);
# the server hands each payload on as the matching server message (VirtualSc..., same field numbers) to the
# members it concerns, queued per user until the user's next poll.

ROOM_HOSTS = ("rooms.example", "test.rooms.example")
LINK_HOSTS = ("link.example",)
ROOMS_LOCK = threading.Condition()
BNS_ROOMS = {}      # roomId -> {"password", "owner", "members": [userId]}
VIDEO_ROOMS = {}    # roomnum -> {"password", "maxusers", "members": {membername: last beat}}
LINK_QUEUES = {}    # userId -> [base64 VirtualScMessage]
LINK_ROOMS = {}     # roomId -> [userId] (who entered through the push link)


def pb_fields(data):
    """The fields of a protobuf message: {number: [value]} (varints as int, length-delimited as bytes)."""
    out, i = {}, 0
    while i < len(data):
        key, i = pb_varint(data, i)
        num, wire = key >> 3, key & 7
        if wire == 0:
            value, i = pb_varint(data, i)
        elif wire == 2:
            n, i = pb_varint(data, i)
            value, i = data[i:i + n], i + n
        elif wire == 1:
            value, i = data[i:i + 8], i + 8
        elif wire == 5:
            value, i = data[i:i + 4], i + 4
        else:
            raise ValueError("wire type %d" % wire)
        out.setdefault(num, []).append(value)
    return out


def pb_varint(data, i):
    shift = value = 0
    while True:
        b = data[i]
        i += 1
        value |= (b & 0x7F) << shift
        shift += 7
        if not b & 0x80:
            return value, i


def pb_key_bytes(num, raw):
    def varint(v):
        out = bytearray()
        while True:
            b = v & 0x7F
            v >>= 7
            out.append(b | (0x80 if v else 0))
            if not v:
                return bytes(out)
    return varint(num << 3 | 2) + varint(len(raw)) + raw


def pb_str(fields, num):
    return fields.get(num, [b""])[0].decode("utf-8", "replace")


def push(user, message_type, payload):
    """Queues a VirtualScMessage {message_type, payload} (no compression) for user."""
    msg = pb_key_bytes(1, message_type.encode()) + pb_key_bytes(2, payload)
    LINK_QUEUES.setdefault(user, []).append(base64.b64encode(msg).decode())
    ROOMS_LOCK.notify_all()


@route(ROOM_HOSTS, "/CreateBnsRoom", methods=("POST",))
def create_bns_room(req):
    user, password = req.param("userId") or "", req.param("password") or ""
    if not password:
        return reply({"code": 1, "msg": "请输入密码"}, note="refused: no password")
    with ROOMS_LOCK:
        room_id = str(100000 + len(BNS_ROOMS) + 1)
        BNS_ROOMS[room_id] = {"password": password, "owner": user, "members": [user]}
    return reply({"code": 0, "msg": "ok", "data": {"room": {"roomId": room_id, "owner": user}}},
                 note="room %s created by %s" % (room_id, user))


@route(ROOM_HOSTS, "/JoinBnsRoom", methods=("POST",))
def join_bns_room(req):
    user, room_id, password = req.param("userId") or "", req.param("roomId") or "", req.param("password") or ""
    with ROOMS_LOCK:
        room = BNS_ROOMS.get(room_id)
        if not room_id:
            msg = "请输入房间号"
        elif room is None:
            msg = "房间不存在"
        elif room["password"] != password:
            msg = "密码错误"
        else:
            if user not in room["members"]:
                room["members"].append(user)
            return reply({"code": 0, "msg": "ok", "data": {"room": {"roomId": room_id, "owner": room["owner"]}}},
                         note="%s joined room %s" % (user, room_id))
    return reply({"code": 1, "msg": msg}, note="refused: " + msg)


def video_room_request(req):
    try:
        body = json.loads(req.text or "{}")
    except ValueError:
        return None, reply({"code": 1002, "msg": "parse request"}, note="refused: not JSON")
    if req.param("action") != body.get("action") or not req.param("signature"):
        return None, reply({"code": 1003, "msg": "not signed"}, note="refused: unsigned")
    return body, None


@route(ROOM_HOSTS, "/CreateRoom", methods=("POST",))
def video_create(req):
    body, refused = video_room_request(req)
    if refused:
        return refused
    with ROOMS_LOCK:
        num = str(200000 + len(VIDEO_ROOMS) + 1)
        VIDEO_ROOMS[num] = {"password": body.get("password", ""), "maxusers": int(body.get("maxusers", 2)),
                            "members": {body.get("membername", ""): time.time()}}
    return reply({"code": 0, "msg": "ok", "roomnum": num}, note="video room %s" % num)


@route(ROOM_HOSTS, "/EnterRoom", methods=("POST",))
@route(ROOM_HOSTS, "/ExitRoom", methods=("POST",))
@route(ROOM_HOSTS, "/Heartbeat", methods=("POST",))
@route(ROOM_HOSTS, "/DestroyRoom", methods=("POST",))
def video_room(req):
    body, refused = video_room_request(req)
    if refused:
        return refused
    action, num, member = body.get("action"), str(body.get("roomnum", "")), body.get("membername", "")
    with ROOMS_LOCK:
        room = VIDEO_ROOMS.get(num)
        if room is None:
            code = 1007
        elif room["password"] != body.get("password", ""):
            code = 1010
        elif action == "EnterRoom":
            code = 1013 if member in room["members"] else 1014 if len(room["members"]) >= room["maxusers"] else 0
            if code == 0:
                room["members"][member] = time.time()
        elif member not in room["members"]:
            code = 1009
        else:
            code = 0
            if action == "Heartbeat":
                room["members"][member] = time.time()
            elif action == "ExitRoom":
                del room["members"][member]
            elif action == "DestroyRoom":
                del VIDEO_ROOMS[num]
    return reply({"code": code, "msg": "ok" if code == 0 else "error", "roomnum": num},
                 note="%s %s %s: %d" % (action, num, member, code))


@route(LINK_HOSTS, "/klink/init", methods=("POST",))
def klink_init(req):
    with ROOMS_LOCK:
        LINK_QUEUES.setdefault(req.param("uid") or "", [])
    return reply({"result": 1}, note="link of %s" % req.param("uid"))


@route(LINK_HOSTS, "/klink/close", methods=("POST",))
def klink_close(req):
    with ROOMS_LOCK:
        LINK_QUEUES.pop(req.param("uid") or "", None)
    return reply({"result": 1}, note="link of %s closed" % req.param("uid"))


@route(LINK_HOSTS, "/klink/poll", methods=("GET",))
def klink_poll(req):
    user = req.param("uid") or ""
    with ROOMS_LOCK:
        if not LINK_QUEUES.get(user):
            ROOMS_LOCK.wait(1.0)
        lines = LINK_QUEUES.get(user) or []
        if user in LINK_QUEUES:
            LINK_QUEUES[user] = []
    return Reply(200, "".join(l + "\n" for l in lines).encode(), content_type="text/plain",
                 note="%d push(es) to %s" % (len(lines), user))


@route(LINK_HOSTS, "/klink/send", methods=("POST",))
def klink_send(req):
    user = req.param("uid") or ""
    try:
        cmd = pb_fields(base64.b64decode(req.text or ""))
        cmd_type, room_id = pb_str(cmd, 1), pb_str(cmd, 3)
        payload = cmd.get(2, [b""])[0]
        fields = pb_fields(payload)
    except (ValueError, IndexError, binascii.Error) as e:
        return reply({"result": 0, "error_msg": "bad request: %s" % e}, note="refused: %s" % e)
    with ROOMS_LOCK:
        members = LINK_ROOMS.setdefault(room_id, [])
        others = [m for m in members if m != user]
        if cmd_type == "VirtualCsEnterRoom":
            if user not in members:
                members.append(user)
            targets = others
            out = "VirtualScEnterRoomMessage"
        elif cmd_type == "VirtualCsLeaveRoom":
            if user in members:
                members.remove(user)
            targets, out = others, "VirtualScLeaveRoomMessage"
        elif cmd_type == "VirtualCsLinkageInvitation":
            targets, out = [pb_str(fields, 4)], "VirtualScLinkageInvitationMessage"
        elif cmd_type == "VirtualCsLinkageInvitationRes":
            targets, out = [pb_str(fields, 6)], "VirtualScLinkageInvitationResMessage"
        elif cmd_type == "VirtualCsVideoRoomInfoSync":
            targets, out = [pb_str(fields, 4)], "VirtualScVideoRoomInfoSyncMessage"
        elif cmd_type == "VirtualCsVideoRoomUserStatusSync":
            targets, out = list(members), "VirtualCsVideoRoomUserStatusSyncMessage"
        else:  # heartbeats and unknown commands: recorded only
            targets, out = [], None
        for t in targets:
            push(t, out, payload)
    return reply({"result": 1}, note="%s from %s in room %s -> %s" % (cmd_type, user, room_id, targets))


# ---------------------------------------------------------------------------------------------- HTTP handler

class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"   # keep-alive, and "Expect: 100-continue" answered as .NET clients want
    server_version = "StandInServer/1.0"
    scheme = "http"
    timeout = 120                   # an idle kept-alive connection is closed after this many seconds

    def log_message(self, fmt, *args):  # the server's own log is written by handle_one
        pass

    def do_GET(self):
        self.handle_one()

    do_POST = do_PUT = do_DELETE = do_HEAD = do_OPTIONS = do_PATCH = do_GET

    def read_body(self):
        if "chunked" in self.headers.get("Transfer-Encoding", "").lower():
            out = io.BytesIO()
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if size == 0:
                    while self.rfile.readline() not in (b"\r\n", b"\n", b""):
                        pass
                    return out.getvalue()
                out.write(self.rfile.read(size))
                self.rfile.readline()
        length = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(length) if length > 0 else b""

    def handle_one(self):
        body = self.read_body()
        host_header = self.headers.get("Host", "")
        host = re.sub(r":\d+$", "", host_header).lower()
        split = urllib.parse.urlsplit(self.path)
        path = split.path
        query = to_dict(urllib.parse.parse_qsl(split.query, keep_blank_values=True))
        headers = {k: v for k, v in self.headers.items()}
        req = Request(self.scheme, self.command, host, host_header, path, query, headers, body)
        fn = find_route(host, path, self.command)
        if fn is None:
            for h, prefix in DATA.cdn_hosts():
                if host == h and path.startswith(prefix) and self.command in ("GET", "HEAD"):
                    fn = cdn_file
        try:
            rep = fn(req) if fn else error("no route for %s %s%s" % (self.command, host, path), 404)
        except Exception as e:  # a broken handler answers 500 and says why in the log
            rep = error("%s: %s" % (type(e).__name__, e), 500)
        sent = self.send(rep)
        entry = {"time": datetime.datetime.now().isoformat(timespec="milliseconds")}
        entry.update(req.record())
        entry["status"] = rep.status
        LOGS.record(entry)
        params = req.form or req.query
        LOGS.log("%s %s://%s%s%s -> %d %s%s" % (
            req.method, self.scheme, host, path,
            (" " + "&".join("%s=%s" % (k, str(v)[:60]) for k, v in params.items())) if params else "",
            rep.status, rep.note, "" if sent else " (client gone)"))

    def send(self, rep):
        try:
            if rep.file_path:
                return self.send_file(rep)
            self.send_response(rep.status)
            self.send_header("Content-Type", rep.content_type)
            self.send_header("Content-Length", str(len(rep.body)))
            for k, v in rep.headers.items():
                self.send_header(k, v)
            self.end_headers()
            if self.command != "HEAD":
                self.wfile.write(rep.body)
            return True
        except (ConnectionError, ssl.SSLError, OSError):
            self.close_connection = True
            return False

    def send_file(self, rep):
        size = os.path.getsize(rep.file_path)
        start, end, status = 0, size - 1, 200
        m = re.match(r"bytes=(\d*)-(\d*)$", self.headers.get("Range", "").strip())
        if m and (m.group(1) or m.group(2)):
            if m.group(1):
                start = int(m.group(1))
                end = min(int(m.group(2)), size - 1) if m.group(2) else size - 1
            else:
                start = max(0, size - int(m.group(2)))
            if start >= size or start > end:
                self.send_response(416)
                self.send_header("Content-Range", "bytes */%d" % size)
                self.send_header("Content-Length", "0")
                self.end_headers()
                return True
            status = 206
        self.send_response(status)
        self.send_header("Content-Type", rep.content_type)
        self.send_header("Content-Length", str(end - start + 1))
        self.send_header("Accept-Ranges", "bytes")
        self.send_header("Last-Modified", email.utils.formatdate(os.path.getmtime(rep.file_path), usegmt=True))
        if status == 206:
            self.send_header("Content-Range", "bytes %d-%d/%d" % (start, end, size))
        self.end_headers()
        if self.command != "HEAD":
            with open(rep.file_path, "rb") as f:
                f.seek(start)
                left = end - start + 1
                while left > 0:
                    chunk = f.read(min(left, 1 << 16))
                    if not chunk:
                        break
                    self.wfile.write(chunk)
                    left -= len(chunk)
        return True


class HttpsHandler(Handler):
    scheme = "https"

    def setup(self):
        super().setup()
        self.request.do_handshake()  # in this connection's thread; a failure ends only this connection


class Server(ThreadingHTTPServer):
    daemon_threads = True
    allow_reuse_address = True

    def handle_error(self, request, client_address):
        exc = sys.exc_info()[1]
        if not isinstance(exc, (ConnectionError, ssl.SSLError, TimeoutError)):
            LOGS.log("error with %s: %s: %s" % (client_address[0], type(exc).__name__, exc))


# ---------------------------------------------------------------------------------------------- certificate

def read_hosts(path):
    names = []
    with open(path, encoding="utf-8") as f:
        for line in f:
            parts = line.split("#", 1)[0].split()
            names.extend(parts[1:])
    return names


def ensure_certificate(state, hosts):
    """Makes <state>/tls/server.crt and server.key with openssl unless they exist for the same host list."""
    tls = os.path.join(state, "tls")
    os.makedirs(tls, exist_ok=True)
    crt, key, names_file = (os.path.join(tls, n) for n in ("server.crt", "server.key", "names.txt"))
    wanted = "\n".join(hosts) + "\n"
    if os.path.isfile(crt) and os.path.isfile(key) and os.path.isfile(names_file):
        with open(names_file, encoding="utf-8") as f:
            if f.read() == wanted:
                return crt, key
    san = ",".join(["DNS:" + h for h in hosts] + ["DNS:localhost", "IP:127.0.0.1"])
    cmd = ["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-sha256", "-days", "3650",
           "-keyout", key, "-out", crt, "-subj", "/CN=" + hosts[0] + "/O=Stand-in web services/OU=" + secrets.token_hex(4),  # unique: Mono's trust store finds issuers by name
           "-addext", "subjectAltName=" + san, "-addext", "extendedKeyUsage=serverAuth"]
    subprocess.run(cmd, check=True, stdout=subprocess.DEVNULL, stderr=subprocess.PIPE)
    os.chmod(key, 0o600)
    with open(names_file, "w", encoding="utf-8") as f:
        f.write(wanted)
    LOGS.log("made certificate %s for %d host names" % (crt, len(hosts)))
    return crt, key


# ---------------------------------------------------------------------------------------------- main

def main():
    global LOGS, DATA, STATE
    ap = argparse.ArgumentParser(description="Stand-in for the maker's web services")
    ap.add_argument("--state", default=os.path.join(HERE, ".state"), help="runtime folder (certificate, logs, uploads)")
    ap.add_argument("--data", default=os.path.join(HERE, "data"), help="data folder")
    ap.add_argument("--hosts", default=os.path.join(HERE, "hosts"), help="hosts file (names for the certificate)")
    ap.add_argument("--bind", default="127.0.0.1")
    ap.add_argument("--http-port", type=int, default=80)
    ap.add_argument("--https-port", type=int, default=443)
    args = ap.parse_args()

    STATE = os.path.abspath(args.state)
    for sub in ("cloud", "talking-head"):
        os.makedirs(os.path.join(STATE, sub), exist_ok=True)
    LOGS = Logs(STATE)
    hosts = read_hosts(args.hosts)
    try:
        DATA = Data(os.path.abspath(args.data), STATE)
        crt, key = ensure_certificate(STATE, hosts)
    except (OSError, ValueError, KeyError, subprocess.CalledProcessError) as e:
        LOGS.log("cannot start: %s: %s" % (type(e).__name__, getattr(e, "stderr", None) or e))
        return 1
    for h, _ in DATA.cdn_hosts():
        if h not in hosts:
            LOGS.log("warning: CDN host %s is not in %s" % (h, args.hosts))

    try:
        http = Server((args.bind, args.http_port), Handler)
        https = Server((args.bind, args.https_port), HttpsHandler)
    except OSError as e:
        LOGS.log("cannot listen: %s" % e)
        return 1
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(crt, key)
    # The handshake runs in the connection's own thread, so a stalled client cannot hold up the others.
    https.socket = ctx.wrap_socket(https.socket, server_side=True, do_handshake_on_connect=False)

    stop = threading.Event()
    signal.signal(signal.SIGTERM, lambda *a: stop.set())
    signal.signal(signal.SIGINT, lambda *a: stop.set())
    threads = [threading.Thread(target=s.serve_forever, kwargs={"poll_interval": 0.2}, daemon=True)
               for s in (http, https)]
    for t in threads:
        t.start()
    LOGS.log("listening on %s: http %d, https %d; state %s; %d material(s), %d CDN file(s)" % (
        args.bind, args.http_port, args.https_port, STATE, len(DATA.materials), len(DATA.files)))
    print("ready", flush=True)
    while not stop.wait(0.5):
        pass
    for s in (http, https):
        s.shutdown()
        s.server_close()
    LOGS.log("stopped")
    return 0


if __name__ == "__main__":
    sys.exit(main())
