#!/usr/bin/env python3
"""Stand-in for the PELTERIA server (the maker's m-ware sync server, default setting
https://mware.example/ws2007/, the user wizard's https://sync.example/server/).
It answers what PELTERIAHttpManager (CommunicationManager) and the console's user
statistics page send, on 127.0.0.1 over TLS, and keeps accounts and everything it was
sent in plain JSON files in a data directory.

Protocol (any path prefix, e.g. /ws2007 or /server; repeated slashes are ignored).
Every /api call authenticates with HTTP Basic (PELTERIA user name : password, UTF-8);
errors answer JSON {"message": ...}.
  GET  .../api/v2/account/login     -> 200 {"result":"OK","userName":u}; 401 bad user/password
  GET  .../api/v2/account/status    -> 200 {"accountType","accountTypeName","status",
         "securityPurchased","plusType","isMobileDisabled","subscriptionType"} (strings, as
         GlobalUtils' parsers read them); 404 unknown user; 401 bad password
  POST .../api/v2/account/password  body {"newPassword"} -> {"result":"OK"}: the account
         logs in with the new password from then on; 401 bad user/password, 400 no newPassword
  POST .../api/v2/sync/config?connectionType=PLUGIN   body: sync config JSON -> {"result":"OK"}
  POST .../api/v2/sync/update?connectionType=PLUGIN   body: PELTERIADataHolder JSON (a data
         chunk) -> {"result":"OK","contactsReceived":n}
  POST .../api/v2/sync/receive?connectionType=PLUGIN  body: acknowledge JSON
         {"contacts":[{"id","bbid"}]}: pending updates it names (by bbid, else by id) are done;
         answer: PELTERIADataHolder JSON of the updates still pending (from the handheld)
  The three sync calls need a paid account: status Expired -> 402 {"message","buyUrl"},
  status Disabled -> 403. 400 on a body that is not JSON.
  POST .../servlet/SubscriberLoginServlet  form Username, Password -> HTML user statistics
Subscription: every account is unpaid (status "Expired") until a test's own call sets it:
admin API, plain HTTP on 127.0.0.1:<admin port> only:
  POST /accounts                 {"userName","password", optional accountTypeName, accountType,
                                  plusType, securityPurchased, subscriptionType} -> 201 (Expired)
  POST /accounts/<user>/status   {"status":"Active"|"Expired"|"Disabled"}
  POST /accounts/<user>/pending  PELTERIADataHolder-like JSON {"contacts":[...], optional
                                  setForSendAllData, setForSendAllActivities}: updates from the handheld
  GET  /accounts/<user>          account and the list of what it was sent
Data dir: accounts.json (seeded from accounts.seed.json: one unpaid example account),
users/<user>/log.json, users/<user>/NNNN-<kind>.json (every body received), pending.json.
Usage: server.py [--port 443] [--admin-port 8444] [--data DIR] [--cert-dir DIR] [--make-cert]
(env PELTERIA_PORT, PELTERIA_ADMIN_PORT, PELTERIA_DATA, PELTERIA_CERT_DIR).
"""
import argparse, base64, datetime, html, json, os, re, shutil, ssl, subprocess, sys, threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
NAMES = ["mware.example", "sync.example", "localhost"]
LOCK = threading.RLock()
DATA = None


def make_cert(cert_dir):
    cert, key = os.path.join(cert_dir, "server.crt"), os.path.join(cert_dir, "server.key")
    if not (os.path.exists(cert) and os.path.exists(key)):
        os.makedirs(cert_dir, exist_ok=True)
        san = ",".join("DNS:" + n for n in NAMES) + ",IP:127.0.0.1"
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-sha256",
                        "-days", "3650", "-keyout", key, "-out", cert, "-subj", "/CN=mware.example",
                        "-addext", "subjectAltName=" + san], check=True, capture_output=True)
    return cert, key


def load(path, default):
    try:
        with open(path, encoding="utf-8") as f:
            return json.load(f)
    except FileNotFoundError:
        return default


def save(path, obj):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    tmp = path + ".tmp"
    with open(tmp, "w", encoding="utf-8") as f:
        json.dump(obj, f, indent=1, ensure_ascii=False)
    os.replace(tmp, path)


def accounts_path():
    return os.path.join(DATA, "accounts.json")


def user_dir(user):
    return os.path.join(DATA, "users", urllib.parse.quote(user, safe=""))


def record(user, kind, body, **extra):
    """Keeps a body the server was sent and logs it for the user's statistics."""
    log_path = os.path.join(user_dir(user), "log.json")
    log = load(log_path, [])
    name = "%04d-%s.json" % (len(log) + 1, kind)
    save(os.path.join(user_dir(user), name), body)
    log.append(dict(time=datetime.datetime.now().isoformat(timespec="seconds"), kind=kind, file=name, **extra))
    save(log_path, log)


def new_account(password, fields):
    acc = {"password": password, "accountType": "Trial", "accountTypeName": "iPhonePro",
           "plusType": "None", "securityPurchased": "false", "isMobileDisabled": "false",
           "subscriptionType": "Pro"}
    acc.update({k: str(v) for k, v in fields.items() if k in acc and k != "password"})
    acc["status"] = "Expired"
    return acc


def strip_n(bbid):
    s = "" if bbid is None else str(bbid)
    return s[1:] if s.startswith("N") else s


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.log_date_time_string(), fmt % args))

    def answer(self, code, body, ctype="application/json; charset=utf-8", headers=()):
        data = (json.dumps(body) if not isinstance(body, str) else body).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        for h in headers:
            self.send_header(*h)
        self.end_headers()
        self.wfile.write(data)

    def fail(self, code, message, **extra):
        headers = [("WWW-Authenticate", 'Basic realm="PELTERIA"')] if code == 401 else []
        self.answer(code, dict(message=message, **extra), headers=headers)

    def parse_request(self):
        self._body = None
        return super().parse_request()

    def body(self):
        """Reads the request body once (also before a refusal, so the connection stays usable)."""
        if self._body is None:
            n = int(self.headers.get("Content-Length") or 0)
            self._body = self.rfile.read(n).decode("utf-8") if n else ""
        return self._body

    def json_body(self):
        try:
            return json.loads(self.body() or "null")
        except ValueError as e:
            self.fail(400, "Invalid JSON: %s" % e)
            return None

    def route(self):
        url = urllib.parse.urlsplit(self.path)
        return re.sub("/+", "/", url.path), urllib.parse.parse_qs(url.query)

    def authenticate(self):
        """Returns (user, account) or (user, None) for a bad password or (user, False) if unknown."""
        auth = self.headers.get("Authorization", "")
        user, pwd = "", None
        if auth.startswith("Basic "):
            try:
                user, _, pwd = base64.b64decode(auth[6:]).decode("utf-8").partition(":")
            except ValueError:
                pass
        acc = load(accounts_path(), {}).get(user)
        if acc is None:
            return user, False
        return user, (acc if acc.get("password") == pwd else None)


class ServerHandler(Handler):
    def do_GET(self):
        path, _ = self.route()
        with LOCK:
            user, acc = self.authenticate()
            if path.endswith("/api/v2/account/status") and acc is False:
                return self.fail(404, "Account %s does not exist." % user)
            if path.endswith(("/api/v2/account/login", "/api/v2/account/status")) and not acc:
                return self.fail(401, "Invalid user name or password.")
            if path.endswith("/api/v2/account/login"):
                return self.answer(200, {"result": "OK", "userName": user})
            if path.endswith("/api/v2/account/status"):
                return self.answer(200, {k: v for k, v in acc.items() if k != "password"})
        self.fail(404, "Not found: " + path)

    def do_POST(self):
        path, query = self.route()
        self.body()
        if path.endswith("/servlet/SubscriberLoginServlet"):
            return self.statistics()
        if path.endswith("/api/v2/account/password"):
            return self.change_password()
        kind = next((k for k in ("config", "update", "receive") if path.endswith("/api/v2/sync/" + k)), None)
        if kind is None:
            return self.fail(404, "Not found: " + path)
        with LOCK:
            user, acc = self.authenticate()
            if not acc:
                return self.fail(401, "Invalid user name or password.")
            status = acc.get("status")
            if status == "Disabled":
                return self.fail(403, "Account %s is disabled." % user)
            if status != "Active":
                base = path[:path.index("/api/")]
                return self.fail(402, "The subscription of account %s has expired." % user,
                                 buyUrl="https://%s%s/servlet/BuyServlet" % (self.headers.get("Host", "mware.example"), base))
            data = self.json_body()
            if data is None:
                return
            conn = (query.get("connectionType") or [""])[0]
            if kind == "config":
                record(user, kind, data, connectionType=conn)
                return self.answer(200, {"result": "OK"})
            if kind == "update":
                n = len((data or {}).get("contacts") or [])
                record(user, kind, data, connectionType=conn, contacts=n, flush=bool((data or {}).get("flush")))
                return self.answer(200, {"result": "OK", "contactsReceived": n})
            self.answer(200, self.receive(user, acc, data or {}, conn))

    def change_password(self):
        with LOCK:
            user, acc = self.authenticate()
            if not acc:
                return self.fail(401, "Invalid user name or password.")
            data = self.json_body()
            if data is None:
                return
            if not (data or {}).get("newPassword"):
                return self.fail(400, "newPassword is required.")
            accounts = load(accounts_path(), {})
            accounts[user]["password"] = data["newPassword"]
            save(accounts_path(), accounts)
            self.answer(200, {"result": "OK"})

    def receive(self, user, acc, ack, conn):
        pending_path = os.path.join(user_dir(user), "pending.json")
        pending = load(pending_path, {"contacts": []})
        acks = ack.get("contacts") or []
        bbids = {strip_n(a.get("bbid")) for a in acks if a.get("bbid") is not None}
        ids = {a.get("id") for a in acks if a.get("id")}
        acked = lambda c: (c.get("bbid") is not None and strip_n(c["bbid"]) in bbids) or c.get("id") in ids
        remaining = [c for c in pending.get("contacts") or [] if not acked(c)]
        answer = dict(pending, contacts=remaining, contactCount=len(remaining),
                      securityPurchased=acc.get("securityPurchased") == "true")
        pending = dict(pending, contacts=remaining)
        pending.pop("setForSendAllData", None)
        pending.pop("setForSendAllActivities", None)
        save(pending_path, pending)
        record(user, "receive", ack, connectionType=conn, acknowledged=len(acks), contacts=len(remaining))
        return answer

    def statistics(self):
        form = urllib.parse.parse_qs(self.body())
        user, pwd = (form.get("Username") or [""])[0], (form.get("Password") or [""])[0]
        with LOCK:
            acc = load(accounts_path(), {}).get(user)
            if acc is None or acc.get("password") != pwd:
                return self.answer(401, "<html><body><h1>Login failed</h1><p>Invalid user name or password.</p></body></html>",
                                   "text/html; charset=utf-8")
            log = load(os.path.join(user_dir(user), "log.json"), [])
            pending = load(os.path.join(user_dir(user), "pending.json"), {"contacts": []})
        last = lambda kind: next((e["time"] for e in reversed(log) if e["kind"] == kind), "never")
        rows = [("User", user), ("Subscription status", acc.get("status")),
                ("Account type", "%s (%s)" % (acc.get("accountTypeName"), acc.get("accountType"))),
                ("Configuration uploads", sum(e["kind"] == "config" for e in log)),
                ("Data chunks received", sum(e["kind"] == "update" for e in log)),
                ("Contacts received", sum(e.get("contacts", 0) for e in log if e["kind"] == "update")),
                ("Last data received", last("update")), ("Last update request", last("receive")),
                ("Updates pending for the desktop", len(pending.get("contacts") or []))]
        table = "".join("<tr><th>%s</th><td>%s</td></tr>" % (html.escape(k), html.escape(str(v))) for k, v in rows)
        self.answer(200, "<html><head><title>PELTERIA user statistics</title></head><body>"
                    "<h1>User statistics</h1><table>%s</table></body></html>" % table, "text/html; charset=utf-8")


class AdminHandler(Handler):
    def do_GET(self):
        m = re.fullmatch(r"/accounts/([^/]+)", self.route()[0])
        with LOCK:
            user = m and urllib.parse.unquote(m.group(1))
            acc = m and load(accounts_path(), {}).get(user)
            if not acc:
                return self.fail(404, "No such account.")
            self.answer(200, dict(account=acc, received=load(os.path.join(user_dir(user), "log.json"), []),
                                  pending=load(os.path.join(user_dir(user), "pending.json"), {"contacts": []})))

    def do_POST(self):
        path = self.route()[0]
        data = self.json_body()
        if data is None:
            return
        with LOCK:
            accounts = load(accounts_path(), {})
            if path == "/accounts":
                user = data.get("userName") or ""
                if not user or not data.get("password"):
                    return self.fail(400, "userName and password are required.")
                if user in accounts:
                    return self.fail(409, "Account %s exists." % user)
                accounts[user] = new_account(data["password"], data)
                save(accounts_path(), accounts)
                return self.answer(201, {"result": "OK", "status": "Expired"})
            m = re.fullmatch(r"/accounts/([^/]+)/(status|pending)", path)
            user = m and urllib.parse.unquote(m.group(1))
            if not m or user not in accounts:
                return self.fail(404, "No such account.")
            if m.group(2) == "status":
                if data.get("status") not in ("Active", "Expired", "Disabled"):
                    return self.fail(400, "status must be Active, Expired or Disabled.")
                accounts[user]["status"] = data["status"]
                save(accounts_path(), accounts)
            else:
                save(os.path.join(user_dir(user), "pending.json"), dict(data, contacts=data.get("contacts") or []))
            self.answer(200, {"result": "OK"})

    do_PUT = do_POST


def main():
    global DATA
    env = os.environ.get
    p = argparse.ArgumentParser(description="PELTERIA server stand-in")
    p.add_argument("--port", type=int, default=int(env("PELTERIA_PORT", "443")))
    p.add_argument("--admin-port", type=int, default=int(env("PELTERIA_ADMIN_PORT", "8444")))
    p.add_argument("--data", default=env("PELTERIA_DATA", os.path.join(HERE, "data")))
    p.add_argument("--cert-dir", default=env("PELTERIA_CERT_DIR", os.path.join(HERE, "cert")))
    p.add_argument("--make-cert", action="store_true", help="only create the certificate if missing")
    a = p.parse_args()
    cert, key = make_cert(a.cert_dir)
    if a.make_cert:
        print(cert)
        return
    DATA = os.path.abspath(a.data)
    os.makedirs(DATA, exist_ok=True)
    if not os.path.exists(accounts_path()):
        shutil.copy(os.path.join(HERE, "accounts.seed.json"), accounts_path())
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(cert, key)
    server = ThreadingHTTPServer(("127.0.0.1", a.port), ServerHandler)
    server.socket = ctx.wrap_socket(server.socket, server_side=True, do_handshake_on_connect=False)
    admin = ThreadingHTTPServer(("127.0.0.1", a.admin_port), AdminHandler)
    threading.Thread(target=admin.serve_forever, daemon=True).start()
    print("PELTERIA server stand-in on https://127.0.0.1:%d, admin http://127.0.0.1:%d, data %s"
          % (a.port, a.admin_port, DATA), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
