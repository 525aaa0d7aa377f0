"""Stand-in of the master and sign-in server (not the real one), loaded by server.py.

Answers the HTTP form posts of HttpRequest (MASTER, AUTH and OPERATION modes) from the files in
DIR/master/ (a copy of stubs/server/data/master). Every request carries UserCode and Password,
each the Base64 of the UTF-8 text (LoginDlg.Encrypt); account.json holds the accounts.
Replies: a header line "CODE,OK,..." (counts at the places MasterStorage reads them) or
"CODE,NG,<DataType>,<error code>,<message>", then comma-separated rows. The HttpClient requests
(GLP/GTK/GPF and their updates) have no header. Updates are written back into DIR/master/.

Delivery months and business calendars are made from months.json and calendar.json for the
current and the next year, so they stay valid whatever the date; market.py may import
open_months(), trade_date() and instruments() from here.
"""
import base64, calendar, csv, datetime, json, os
from server import route

NG_AUTH = ("E001", "ユーザーIDまたはパスワードが違います。")


def _rows(state, name):
    with open(state.path("master", name), encoding="utf-8") as f:
        return [r for r in csv.reader(f) if r]


def _lines(state, name):
    p = state.path("master", name)
    if not os.path.exists(p):
        return []
    with open(p, encoding="utf-8") as f:
        return [l for l in f.read().split("\n") if l]


def _write_lines(state, name, lines):
    with open(state.path("master", name), "w", encoding="utf-8") as f:
        f.write("".join(l + "\n" for l in lines))


def _decode(text):
    try:
        return base64.b64decode(text.encode("ascii")).decode("utf-8")
    except Exception:
        return None


def _user(state, req):
    """The account id when UserCode/Password match account.json, else None."""
    uid, pw = _decode(req.get("UserCode")), _decode(req.get("Password"))
    acc = state.read_json("master/account.json", {}).get(uid)
    return uid if acc is not None and acc["password"] == pw else None


def _reply(code, dt, *fields, rows=()):
    return "\n".join([",".join([code, "OK", dt] + [str(f) for f in fields])] + [",".join(r) for r in rows]) + "\n"


def _ng(code, dt, err=NG_AUTH):
    return ",".join([code, "NG", dt, err[0], err[1]]) + "\n"


def master(code, with_count=True):
    """Registers a header reply for DataType: fn(state, req, uid) -> rows."""
    def deco(fn):
        dt = fn.__name__.upper()

        @route(dt)
        def handler(state, req):
            uid = _user(state, req)
            if uid is None:
                return _ng(code, dt)
            with state.lock:
                rows = fn(state, req, uid)
            return _reply(code, dt, *([len(rows)] if with_count else []), rows=rows)
        return fn
    return deco


# ---- dates: business calendars and delivery months -------------------------------------------

def _today():
    return datetime.date.today()


def _calendar_rule(state):
    return state.read_json("master/calendar.json", {"holidays": [], "weekdays_only": []})


def is_open(state, refcd, day):
    rule = _calendar_rule(state)
    if day.weekday() >= 5:
        return False
    return refcd in rule["weekdays_only"] or day.strftime("%m%d") not in rule["holidays"]


def _open_day(state, refcd, day):
    while not is_open(state, refcd, day):
        day -= datetime.timedelta(days=1)
    return day


def trade_date(state, refcd, day=None):
    """The latest business day on or before day (today), as YYYYMMDD."""
    return _open_day(state, refcd, day or _today()).strftime("%Y%m%d")


def _last_trade(state, refcd, year, month):
    """Last trading day of delivery month year/month: the last business day on or before the
    25th of the month before."""
    y, m = (year, month - 1) if month > 1 else (year - 1, 12)
    return _open_day(state, refcd, datetime.date(y, m, 25))


def delivery_months(state, refcd):
    """Rows (refcd, dlvm, firsttrade, lasttrade, finalsett) of the contracts listed from last
    year to two years ahead: each opens the day after the contract `listed` places before it
    expires, so `listed` months are open on every day."""
    rule = state.read_json("master/months.json", {}).get(refcd)
    if rule is None:
        return []
    y0 = _today().year
    seq = [(y, m) for y in range(y0 - 2, y0 + 4) for m in rule["months"]]
    last = [_last_trade(state, refcd, y, m) for y, m in seq]
    out = []
    for i in range(rule["listed"], len(seq)):
        first = last[i - rule["listed"]] + datetime.timedelta(days=1)
        y, m = seq[i]
        out.append((refcd, "%04d%02d" % (y, m), first.strftime("%Y%m%d"), last[i].strftime("%Y%m%d"),
                    last[i].strftime("%Y%m%d")))
    return [r for r in out if int(r[1][:4]) >= y0 - 1 and int(r[1][:4]) <= y0 + 2]


def open_months(state, refcd, day=None):
    """The delivery months (YYYYMM) open on day (default: the trade date), nearest first."""
    d = day or trade_date(state, refcd)
    return [r[1] for r in delivery_months(state, refcd) if r[2] <= d <= r[3]]


def instruments(state):
    """The instrument master rows as dicts (refcd.csv, first line = column names)."""
    rows = _rows(state, "refcd.csv")
    return [dict(zip(rows[0], r)) for r in rows[1:]]


def _stamp():
    return _today().strftime("%Y%m%d") + "000000"


def _since(rows, last):
    """Rows whose ldate (last field) is newer than the client's LastUpdate."""
    last = last if last not in ("", "0") else ""
    return [r for r in rows if r[-1] > last]


# ---- sign-in and maintenance ---------------------------------------------------------------------

@route("LGN")
def lgn(state, req):
    uid = _user(state, req)
    if uid is None:
        return _ng("RLG", "LGN")
    a = state.read_json("master/account.json")[uid]
    row = [a["usergroup"], a["userlevel"], a["realumax"], a["dlvmumax"], a["initdisp"], a["wspace"], a["autonet"],
           a["expired"], a["username"], a["colorid"], a["noverup"]]
    return _reply("RLG", "LGN", 1, rows=[[str(v) for v in row]])


@route("MNT")
def mnt(state, req):
    if _user(state, req) is None:
        return NG_AUTH[1] + "\n"
    return "OK\n"


# ---- masters -------------------------------------------------------------------------------------

@master("EXL", with_count=False)
def gel(state, req, uid):
    return _rows(state, "exchange.csv")


@master("RIV", with_count=False)
def giv(state, req, uid):
    return [[inv] for inv in state.read_json("master/account.json")[uid]["inv"]]


@master("RLI", with_count=False)
def gli(state, req, uid):
    return _rows(state, "literal.csv")


@master("RGC", with_count=False)
def ggc(state, req, uid):
    return _rows(state, "genre.csv")


def _argb(v):
    """A colour "#RRGGBB" (alpha FF) or a plain number (line widths) as the signed ARGB int."""
    if isinstance(v, str):
        v = 0xFF000000 | int(v[1:], 16)
    return v - (1 << 32) if v >= 1 << 31 else v


@master("RUS", with_count=False)
def gus(state, req, uid):
    """Colour sets: colors.json {colorid: {datatype: {detailtype: [values]}}}; a colorid without
    its own set gets the standard set 00000001. Field 0 of a row is the colorid."""
    sets = state.read_json("master/colors.json", {})
    cid = req.get("ColorId")
    rows = []
    for dt, details in sets.get(cid, sets.get("00000001", {})).items():
        for no, values in details.items():
            rows.append([cid, dt, no, "20260101000000"] + [str(_argb(v)) for v in values])
    return rows


@route("GRL")
def grl(state, req):
    if _user(state, req) is None:
        return _ng("RCL", "GRL")
    rows = _rows(state, "refcd.csv")[1:]
    return _reply("RCL", req.get("ReferenceCode"), len(rows), rows=rows)


@route("GDI")
def gdi(state, req):
    if _user(state, req) is None:
        return _ng("DMI", "GDI")
    stamp = _stamp()
    rows = _since([list(r) + [stamp] for i in instruments(state) for r in delivery_months(state, i["refcd"])],
                  req.get("LastUpdate"))
    return _reply("DMI", req.get("ReferenceCode"), req.get("LastUpdate"), len(rows), rows=rows)


@route("GCI")
def gci(state, req):
    if _user(state, req) is None:
        return _ng("CLI", "GCI")
    y0, rows = _today().year, []
    for i in instruments(state):
        for y in (y0, y0 + 1):
            for m in range(1, 13):
                n = calendar.monthrange(y, m)[1]
                days = "".join("0" if is_open(state, i["refcd"], datetime.date(y, m, d)) else "1" for d in range(1, n + 1))
                rows.append([i["refcd"], "%04d" % y, "%02d" % m, days.ljust(31, "1"), "%04d0101000000" % y0])
    rows = _since(rows, req.get("LastUpdate"))
    return _reply("CLI", req.get("ReferenceCode"), req.get("Year"), req.get("LastUpdate"), len(rows), rows=rows)


@master("RSD")
def gsd(state, req, uid):
    return _since(_rows(state, "stkdata.csv"), req.get("LastUpdate"))


@master("RCD")
def gcd(state, req, uid):
    # 海外中心限月: 海外の銘柄は無いので0件
    return []


@master("RAB")
def gab(state, req, uid):
    return _rows(state, "actbmst.csv")


@master("RAD")
def gad(state, req, uid):
    # 中心限月は先限（開いている限月の最後）
    rows = []
    for refcd in state.read_json("master/months.json", {}):
        if req.get("ReferenceCode") not in ("", refcd):
            continue
        opened = open_months(state, refcd)
        for r in delivery_months(state, refcd):
            if opened and r[1] == opened[-1]:
                rows.append([refcd, r[1], r[2], r[2], "0845", r[3], r[3], "1530"])
    return rows


@master("RUA", with_count=False)
def gua(state, req, uid):
    return [[uid] + r for r in state.read_json("master/alerts.json", {}).get(uid, [])]


@master("RCT")
def gct(state, req, uid):
    return [[i["refcd"], trade_date(state, i["refcd"])] for i in instruments(state)]


@master("RRT")
def grt(state, req, uid):
    return _rows(state, "reftype.csv")


@master("RUI")
def gui(state, req, uid):
    return _rows(state, "services.csv")


@master("RTI", with_count=False)
def gti(state, req, uid):
    """Ticker masters: B,<key>,gccd,gcname,refcd,refname,tbltyp / H,<key>,refcd,refname."""
    return _rows(state, "ticker.csv")


@route("GMI")
def gmi(state, req):
    uid = _user(state, req)
    if uid is None:
        return _ng("RMI", "GMI")
    rows = _rows(state, "menu.csv")
    return _reply("RMI", "GMI", state.read_json("master/account.json")[uid]["userlevel"], len(rows), rows=rows)


# ---- updates -------------------------------------------------------------------------------------

def _body(req):
    return [l.split("\t") for l in req.get("Data").split("\n") if l]


@master("RUS")
def uus(state, req, uid):
    sets = state.read_json("master/colors.json", {})
    new = {}
    for r in _body(req):
        new.setdefault(r[0], {})[r[1]] = [int(v) for v in r[2:]]
    sets[req.get("ColorId")] = new
    state.write_json("master/colors.json", sets)
    return []


@master("RUA")
def uua(state, req, uid):
    alerts = state.read_json("master/alerts.json", {})
    alerts[uid] = [[_stamp()] + r[:5] for r in _body(req)]
    state.write_json("master/alerts.json", alerts)
    return []


@master("RUI")
def uui(state, req, uid):
    accounts = state.read_json("master/account.json")
    autonet, wspace, dlvmumax = _body(req)[0]
    accounts[uid].update(autonet=autonet, wspace=wspace, dlvmumax=int(dlvmumax))
    state.write_json("master/account.json", accounts)
    return []


def _store(name):
    """GLP/GTK/GPF return the account's lines; ULP/UTK/UPF replace them and answer the count."""
    def get(state, req):
        uid = _user(state, req)
        if uid is None:
            return ""
        return "".join(l + "\n" for l in _lines(state, name) if l.split("\t")[0] == uid)

    def update(state, req):
        uid = _user(state, req)
        if uid is None:
            return "0\n"
        with state.lock:
            lines = [l for l in _lines(state, name) if l.split("\t")[0] != uid]
            new = [l for l in req.get("Data").split("\n") if l]
            _write_lines(state, name, lines + new)
        return "%d\n" % (len(new) if name == "layouts.tsv" else 1)
    return get, update


for _get, _upd, _name in (("GLP", "ULP", "layouts.tsv"), ("GTK", "UTK", "tickerset.tsv"), ("GPF", "UPF", "portfolio.tsv")):
    _g, _u = _store(_name)
    route(_get)(_g)
    route(_upd)(_u)


# ---- operation log and log upload ------------------------------------------------------------------

@master("RUL")
def wul(state, req, uid):
    with open(state.path("master", "oplog.csv"), "a", encoding="utf-8") as f:
        f.write(",".join([datetime.datetime.now().strftime("%Y%m%d%H%M%S"), uid, req.get("Uproc"),
                          req.get("Refcd"), req.get("Chtashi")]) + "\n")
    return []


@master("RUP")
def lup(state, req, uid):
    name, data = req.files.get("File", ("logupload.zip", b""))
    os.makedirs(state.path("master", "uploads"), exist_ok=True)
    stamp = datetime.datetime.now().strftime("%Y%m%d%H%M%S")
    with open(state.path("master", "uploads", "%s_%s_%s" % (stamp, uid, os.path.basename(name))), "wb") as f:
        f.write(data)
    return []
