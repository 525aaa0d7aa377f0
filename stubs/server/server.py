#!/usr/bin/env python3
"""Stand-in for the terminal's servers (not the real ones): the master and sign-in server
(HTTP) and the data distribution server (TCP real-time link plus its HTTP requests), all on
127.0.0.1, answering from the small data files under data/.

    python3 stubs/server/server.py --data DIR [--http-port 18080] [--tcp-port 18081]

DIR starts as a copy of stubs/server/data (the start script and the tests copy it), and the
updates that the program posts are written back into it.

This file is only the launcher: master.py, market.py and pages.py register their handlers with
@route(DataType) (HTTP form posts are dispatched on their DataType field, or on the path when
a post has none) and market.py starts the TCP link with start(state, host, port).
"""
import argparse, cgi, io, json, os, sys, threading, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

ROUTES = {}


def route(key):
    """Registers fn(state, req) -> str (or (content type, str)) for a DataType code (or a path
    such as '/operation')."""
    def deco(fn):
        ROUTES[key] = fn
        return fn
    return deco


class State:
    """The server's data folder; one lock serialises every read-modify-write."""
    def __init__(self, data_dir):
        self.dir = data_dir
        self.lock = threading.RLock()

    def path(self, *parts):
        return os.path.join(self.dir, *parts)

    def read_json(self, name, default=None):
        p = self.path(name)
        if not os.path.exists(p):
            return default
        with open(p, encoding="utf-8") as f:
            return json.load(f)

    def write_json(self, name, value):
        p = self.path(name)
        os.makedirs(os.path.dirname(p), exist_ok=True)
        tmp = p + ".tmp"
        with open(tmp, "w", encoding="utf-8") as f:
            json.dump(value, f, ensure_ascii=False, indent=1)
        os.replace(tmp, p)


class Request:
    def __init__(self, path, fields, files):
        self.path = path          # URL path of the post
        self.fields = fields      # form fields, str -> str
        self.files = files        # multipart files, name -> (filename, bytes)

    def get(self, key, default=""):
        return self.fields.get(key, default)


def make_handler(state):
    class Handler(BaseHTTPRequestHandler):
        protocol_version = "HTTP/1.1"

        def log_message(self, fmt, *args):
            sys.stderr.write("http: " + (fmt % args) + "\n")

        def do_GET(self):
            self._answer(Request(urllib.parse.urlparse(self.path).path, {}, {}))

        def do_POST(self):
            length = int(self.headers.get("Content-Length") or 0)
            raw = self.rfile.read(length) if length else b""
            ctype = self.headers.get("Content-Type", "")
            fields, files = {}, {}
            if ctype.startswith("multipart/form-data"):
                env = {"REQUEST_METHOD": "POST", "CONTENT_TYPE": ctype, "CONTENT_LENGTH": str(len(raw))}
                form = cgi.FieldStorage(fp=io.BytesIO(raw), environ=env, keep_blank_values=True)
                for k in form.keys():
                    item = form[k]
                    if isinstance(item, list):
                        item = item[0]
                    if item.filename:
                        files[k] = (item.filename, item.value)
                    else:
                        fields[k] = item.value if isinstance(item.value, str) else item.value.decode("utf-8")
            else:
                for k, v in urllib.parse.parse_qsl(raw.decode("utf-8"), keep_blank_values=True):
                    fields[k] = v
            self._answer(Request(urllib.parse.urlparse(self.path).path, fields, files))

        def _answer(self, req):
            fn = ROUTES.get(req.get("DataType")) or ROUTES.get(req.path)
            if fn is None:
                status, text = 404, "NG,unknown request"
            else:
                try:
                    status, text = 200, fn(state, req)
                except Exception as ex:  # the program sees a server error, the log sees why
                    sys.stderr.write("error in %s: %r\n" % (req.get("DataType") or req.path, ex))
                    status, text = 500, "NG,server error"
            ctype = "text/plain; charset=utf-8"
            if isinstance(text, tuple):  # (content type, text), e.g. the HTML pages of pages.py
                ctype, text = text
            body = text.encode("utf-8")
            self.send_response(status)
            self.send_header("Content-Type", ctype)
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)
    return Handler


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--data", required=True)
    ap.add_argument("--http-port", type=int, default=18080)
    ap.add_argument("--tcp-port", type=int, default=18081)
    args = ap.parse_args()
    state = State(os.path.abspath(args.data))
    sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
    sys.modules.setdefault("server", sys.modules[__name__])  # so that `from server import route` shares ROUTES
    import importlib
    modules = [importlib.import_module(m) for m in ("master", "market", "pages")
               if os.path.exists(os.path.join(os.path.dirname(os.path.abspath(__file__)), m + ".py"))]
    for m in modules:
        if hasattr(m, "start"):
            m.start(state, "127.0.0.1", args.tcp_port)
    httpd = ThreadingHTTPServer(("127.0.0.1", args.http_port), make_handler(state))
    print("stand-in server: http 127.0.0.1:%d, tcp 127.0.0.1:%d, data %s" % (args.http_port, args.tcp_port, state.dir), flush=True)
    httpd.serve_forever()


if __name__ == "__main__":
    main()
