"""Stand-in of the data distribution server (not the real one), loaded by server.py.

Prices are computed, not recorded: for each instrument of DIR/master/refcd.csv, a deterministic
random walk (seeded by code and date, parameters in DIR/market/market.json) gives the daily bars
from 2016 on, and each trade date's intraday path runs from its open to its close in steps of
`step_seconds`, from 00:00 of the trade date to 00:00 of the next business day. Ticks, snapshots,
quote boards of past days and chart history all read the same walk, so they agree, and the ticks
change as time passes. Delivery months, trade dates and calendars come from master.py.
Server workspaces, headlines and notices are kept in DIR/market/.

TCP real-time link (CommManage), 127.0.0.1:<tcp-port>, UTF-8 text, one message a line, fields
separated by ','. A quote record is a list of name=value items (the fields of
DataStorage.QUOTE_DATA; prices are integers in units of 10^-dispdecp, NOVAL = no value).

  client -> server
    CON,<user>,<password>,<version>   sign in (user, password: Base64 of UTF-8, as LoginDlg sends)
    CNF,<user>,<password>,<version>   sign in and take over the account's session elsewhere
    ADS,<no>,<refcd>,<dlvm>[,<refcd>,<dlvm>...]   start real-time (dlvm of 6 spaces: all months)
    DLS,<no>,<refcd>,<dlvm>...        stop real-time
    GPS,<no>,<refcd>,<dlvm>...        snapshot
  server -> client
    CON,OK,<text> | CON,E1,<text> (user or password) | CON,E2,<text> (version too old)
      | CON,E3,<text> (signed in elsewhere; CNF takes over, and the other session gets NTC E203)
    ACK,<no>                          request done (after any SNP it caused)
    NAK,<no>,E114,<text>              registration refused: more symbols than the account's realumax
    SNP,<refcd>,<dlvm>,<n>  then n lines  QTE,<quote record>   snapshot (months in order, then the
                                      DLVM_SUM row for futures: the totals of the account's first
                                      dlvmumax months, as its boards list them)
    TCK,<quote record>                real-time tick of a registered symbol (qflag T; qflag M on a new
                                      trade date, after a new SNP of the instrument)
    PTK,<quote record>                past tick: on a new trade date, the settled rows of the day before
    LTH,<refcd>,<ftype>,<ddate>,<ldate>,<headline>   headline (market reports, news)
    INF,<refcd>,<ddate>               notice published: its text is the body of refcd+ddate
    NTC,<code>,<text>                 notification (M001, M002, M004, E203, ...)

Notices: entries of DIR/market/notices.json ({"at": "yyyyMMddHHmmss", "code": "INF"|"M004"|...,
"refcd", "ddate", "head", "body"}) are sent to every session when their time comes (entries
added while the server runs are picked up). Code "LTH" publishes an article (headline + body)
as an LTH push; with "ftype": "D" it deletes the article refcd+ddate (LTH push with ftype D).
Market reports (literal codes of market.json "reports") are one article per code and trade date,
rewritten every `report_minutes`.

HTTP (DataStorage, REQMODE.HISTORICAL): DataType HQT quote board, HMM chart span, HCH chart
history, HLH headlines, HLC text body, HSL snapshot list, HWL/HWU/HWD server workspaces.
Header "Rxx,OK,<DataType>,..." then rows, or "Rxx,NG,<DataType>,<code>,<text>".
"""
import datetime, json, math, random, re, socketserver, sys, threading, time, zlib
from server import route
import master

NOVAL = 2147483647          # Commons.VALUE_7F
DLVM_SUM = "999999"         # Commons.DLVM_SUM: the totals row of a futures board
ALL = "      "              # dlvm of every month
ANCHOR = datetime.date(2016, 1, 4)

_lock = threading.RLock()
_cache = {}


def _memo(key, fn):
    """fn() kept for a few seconds (the data files are read again after that)."""
    with _lock:
        hit = _cache.get(("memo", key))
        if hit is None or time.time() - hit[0] > 5:
            hit = _cache[("memo", key)] = (time.time(), fn())
        return hit[1]


def _cfg(state):
    return _memo("cfg", lambda: state.read_json("market/market.json"))


def _inst(state, refcd):
    return _memo("inst", lambda: {i["refcd"]: i for i in master.instruments(state)}).get(refcd)


def _is_open(state, refcd, day):
    key = ("open", refcd, day)
    if key not in _cache:
        _cache[key] = master.is_open(state, refcd, day)
    return _cache[key]


def _rand(*key):
    return random.Random(zlib.crc32("|".join(str(k) for k in key).encode("utf-8")))


def _d(s):
    return datetime.date(int(s[:4]), int(s[4:6]), int(s[6:8]))


def _s(day):
    return day.strftime("%Y%m%d")


def _next_open(state, refcd, day):
    day += datetime.timedelta(days=1)
    while not _is_open(state, refcd, day):
        day += datetime.timedelta(days=1)
    return day


# ---- the walk ------------------------------------------------------------------------------------

def _daily(state, refcd, upto):
    """Daily bars (date, open, high, low, close, volume) of the underlying, anchor .. upto."""
    with _lock:
        bars = _cache.setdefault(("daily", refcd), [])
        p = _cfg(state)["instruments"][refcd]
        sigma, mu = p["sigma"], math.log(p["base"])
        day = bars[-1][0] if bars else ANCHOR - datetime.timedelta(days=1)
        x = math.log(bars[-1][4]) if bars else mu
        while day < upto:
            day += datetime.timedelta(days=1)
            if not _is_open(state, refcd, day):
                continue
            r = _rand(refcd, _s(day))
            o = x + 0.25 * sigma * r.gauss(0, 1)
            x = x + 0.02 * (mu - x) + sigma * r.gauss(0, 1)
            h = max(o, x) + abs(0.5 * sigma * r.gauss(0, 1))
            l = min(o, x) - abs(0.5 * sigma * r.gauss(0, 1))
            v = int(p["volume"] * (0.6 + 0.8 * r.random()))
            bars.append((day, math.exp(o), math.exp(h), math.exp(l), math.exp(x), v))
        return [b for b in bars if b[0] <= upto]


def _bar(state, refcd, day):
    for b in reversed(_daily(state, refcd, day)):
        if b[0] == day:
            return b
    return None


def _path(state, refcd, day):
    """Intraday path of trade date `day`: (start, step, prices, running max, running min)."""
    key = ("path", refcd, day)
    with _lock:
        if key in _cache:
            return _cache[key]
        step = _cfg(state)["step_seconds"]
        b = _bar(state, refcd, day)
        start = datetime.datetime.combine(day, datetime.time())
        end = datetime.datetime.combine(_next_open(state, refcd, day), datetime.time())
        n = int((end - start).total_seconds()) // step
        r = _rand(refcd, _s(day), "path")
        lo, lc = math.log(b[1]), math.log(b[4])
        s = (math.log(b[2]) - math.log(b[3])) / math.sqrt(n) * 0.8
        w, walk = 0.0, [0.0]
        for _ in range(n):
            w += r.gauss(0, 1)
            walk.append(w)
        prices, hi, lw = [], [], []
        for k in range(n + 1):
            x = lo + (lc - lo) * k / n + s * (walk[k] - walk[n] * k / n)
            v = min(max(math.exp(x), b[3]), b[2])
            prices.append(v)
            hi.append(max(v, hi[-1]) if hi else v)
            lw.append(min(v, lw[-1]) if lw else v)
        paths = [k for k in _cache if k[0] == "path"]
        for k in paths[:len(paths) - 40]:
            del _cache[k]
        _cache[key] = (start, step, prices, hi, lw)
        return _cache[key]


def _months(state, refcd, day):
    """Open delivery months on day; [ALL] for an instrument without months."""
    if refcd not in state.read_json("master/months.json", {}):
        return [ALL]
    key = ("months", refcd, day)
    with _lock:
        if key not in _cache:
            _cache[key] = master.open_months(state, refcd, _s(day))
        return _cache[key]


def _factor(refcd, dlvm, day):
    """Price of a delivery month relative to the underlying (carry of 0.2 % a month); 1 for the
    underlying itself (no month, or a continuous series)."""
    if not dlvm.isdigit():
        return 1.0
    return 1.0 + 0.002 * ((int(dlvm[:4]) * 12 + int(dlvm[4:])) - (day.year * 12 + day.month))


def _weight(months, dlvm):
    """Share of the volume and open interest of a month (the far months trade most)."""
    if dlvm == ALL:
        return 1.0
    return (months.index(dlvm) + 1) * 2.0 / (len(months) * (len(months) + 1))


class _Price:
    def __init__(self, inst, cfg):
        self.decp = int(inst["dispdecp"] or 0)
        self.move = int(inst["minmove"] or 1)

    def __call__(self, v):
        u = v * 10 ** self.decp
        return int(round(u / self.move)) * self.move


# ---- quote records -------------------------------------------------------------------------------

FIELDS = ["refcd", "dlvm", "tdate", "ddate", "dtime", "qflag", "cbds", "excseq", "open", "high", "low", "close",
          "ask", "bid", "sett", "psett", "pclose", "volume", "pvol", "openint", "poi", "opencd", "highcd", "lowcd",
          "closecd", "maxprice", "maxpriced", "minprice", "minpriced", "maxvol", "maxvold", "minvol", "minvold",
          "maxoi", "maxoid", "minoi", "minoid"]


TEXT = {"refcd", "dlvm", "tdate", "ddate", "dtime", "qflag", "cbds", "opencd", "highcd", "lowcd", "closecd",
        "maxpriced", "minpriced", "maxvold", "minvold", "maxoid", "minoid"}


def _record(q):
    return ",".join("%s=%s" % (f, q.get(f, "" if f in TEXT else NOVAL)) for f in FIELDS)


def trade_day(state, refcd):
    return _d(master.trade_date(state, refcd))


def board(state, refcd, day, now=None, n=None):
    """Quote rows of refcd for trade date `day`: the live state at `now` for the current trade
    date, the closing state otherwise. Months in order, then DLVM_SUM for futures: the totals of
    the first n months (an account's dlvmumax, the months its boards list), of all when n is None."""
    inst = _inst(state, refcd)
    if inst is None or refcd not in _cfg(state)["instruments"]:
        return []
    p = _cfg(state)["instruments"][refcd]
    price = _Price(inst, p)
    b = _bar(state, refcd, day)
    if b is None:
        return []
    days = _daily(state, refcd, day)
    prev = days[-2] if len(days) > 1 else b
    live = now is not None
    if live:
        start, step, path, hi, lw = _path(state, refcd, day)
        k = min(len(path) - 1, max(0, int((now - start).total_seconds()) // step))
        o, h, l, c = b[1], hi[k], lw[k], path[k]
        frac = k / (len(path) - 1)
        stamp = start + datetime.timedelta(seconds=k * step)
        ddate, dtime = stamp.strftime("%Y%m%d"), stamp.strftime("%H%M%S")
    else:
        o, h, l, c, frac = b[1], b[2], b[3], b[4], 1.0
        ddate, dtime = _s(day), "235959"
    months = _months(state, refcd, day)
    rows, tv, toi, tpv, tpoi = [], 0, 0, 0, 0
    for i, m in enumerate(months):
        f, w = _factor(refcd, m, day), _weight(months, m)
        vol, pvol = int(b[5] * w * frac), int(prev[5] * w)
        oi = int(p["openint"] * w * (1 + 0.1 * math.sin(day.toordinal() / 9.0))) if m != ALL else NOVAL
        poi = int(p["openint"] * w * (1 + 0.1 * math.sin((day.toordinal() - 1) / 9.0))) if m != ALL else NOVAL
        if n is None or i < n:
            tv, toi, tpv, tpoi = tv + vol, toi + (oi if m != ALL else 0), tpv + pvol, tpoi + (poi if m != ALL else 0)
        close = price(c * f)
        q = {"refcd": refcd, "dlvm": m, "tdate": _s(day), "ddate": ddate, "dtime": dtime, "qflag": "T", "cbds": " ",
             "excseq": 1, "open": price(o * f), "high": price(h * f), "low": price(l * f), "close": close,
             "ask": close + price.move, "bid": close - price.move, "sett": NOVAL if live else close,
             "psett": price(prev[4] * f), "pclose": price(prev[4] * f), "volume": vol, "pvol": pvol,
             "openint": oi, "poi": poi, "opencd": " ", "highcd": " ", "lowcd": " ", "closecd": " "}
        q.update(_records(state, refcd, m, day, price, f, p, w))
        rows.append(q)
    if months != [ALL]:
        s = {f: NOVAL for f in ("open", "high", "low", "close", "ask", "bid", "sett", "psett", "pclose")}
        s.update(refcd=refcd, dlvm=DLVM_SUM, tdate=_s(day), ddate=ddate, dtime=dtime, qflag="T", cbds=" ",
                 excseq=1, volume=tv, pvol=tpv, openint=toi, poi=tpoi)
        rows.append(s)
    return rows


def _records(state, refcd, dlvm, day, price, f, p, w):
    """Highs and lows of the past year (price, volume, open interest) with their dates."""
    key = ("rec", refcd, dlvm, day)
    with _lock:
        if key not in _cache:
            bars = [b for b in _daily(state, refcd, day) if (day - b[0]).days < 365]
            hb, lb = max(bars, key=lambda b: b[2]), min(bars, key=lambda b: b[3])
            mv, nv = max(bars, key=lambda b: b[5]), min(bars, key=lambda b: b[5])
            _cache[key] = {"maxprice": price(hb[2] * f), "maxpriced": _s(hb[0]), "minprice": price(lb[3] * f),
                           "minpriced": _s(lb[0]), "maxvol": int(mv[5] * w), "maxvold": _s(mv[0]),
                           "minvol": int(nv[5] * w), "minvold": _s(nv[0]),
                           "maxoi": int(p["openint"] * w * 1.1), "maxoid": _s(hb[0]),
                           "minoi": int(p["openint"] * w * 0.9), "minoid": _s(lb[0])}
        return _cache[key]


def _dlvmumax(state, uid):
    """The number of months the account's boards list (運用設定 → 表示する限月数)."""
    return int(state.read_json("master/account.json", {})[uid]["dlvmumax"])


def _rows_for(rows, dlvm):
    return rows if dlvm.strip() == "" else [q for q in rows if q["dlvm"] == dlvm]


# ---- sessions ------------------------------------------------------------------------------------

class Session:
    def __init__(self, handler, uid):
        self.handler, self.uid = handler, uid
        self.symbols = set()        # (refcd, dlvm)
        self.sent = {}              # refcd -> (trade date, step index) last ticked
        self.wlock = threading.Lock()
        self.closed = False

    def send(self, *lines):
        with self.wlock:
            try:
                self.handler.wfile.write("".join(l + "\n" for l in lines).encode("utf-8"))
                self.handler.wfile.flush()
            except OSError:
                self.close()

    def close(self):
        self.closed = True
        try:
            self.handler.request.shutdown(2)
        except OSError:
            pass


_sessions = {}
_slock = threading.Lock()


def _version(v):
    return tuple(int(x) for x in v.split(".") if x.isdigit())


class Handler(socketserver.StreamRequestHandler):
    state = None

    def handle(self):
        state = self.state
        f = self.rfile.readline().decode("utf-8").strip().split(",")
        if len(f) < 4 or f[0] not in ("CON", "CNF"):
            return
        uid, pw = master._decode(f[1]), master._decode(f[2])
        acc = state.read_json("master/account.json", {}).get(uid)
        if acc is None or acc["password"] != pw:
            self.wfile.write(("CON,E1,%s\n" % master.NG_AUTH[1]).encode("utf-8"))
            return
        need = state.read_json("market/market.json")["min_version"]
        if _version(f[3]) < _version(need):
            self.wfile.write(("CON,E2,バージョンが古いため接続出来ません。最新版（%s）に更新して下さい。\n" % need).encode("utf-8"))
            return
        with _slock:
            old = _sessions.get(uid)
            if old is not None and not old.closed:
                if f[0] == "CON":
                    self.wfile.write("CON,E3,既に他のＰＣでログインされています。\n".encode("utf-8"))
                    return
                old.send("NTC,E203,他の場所でログインされました。")
                old.close()
            me = _sessions[uid] = Session(self, uid)
        me.send("CON,OK,%s" % datetime.datetime.now().strftime("%Y%m%d%H%M%S"))
        try:
            for raw in self.rfile:
                self.command(me, acc, raw.decode("utf-8").rstrip("\r\n").split(","))
                if me.closed:
                    break
        except OSError:
            pass
        finally:
            me.closed = True
            with _slock:
                if _sessions.get(uid) is me:
                    del _sessions[uid]

    def command(self, me, acc, f):
        state = self.state
        if f[0] not in ("ADS", "DLS", "GPS") or len(f) < 2:
            return
        syms = list(zip(f[2::2], f[3::2]))
        if f[0] == "ADS":
            with _lock:
                new = set(syms) - me.symbols
                if len(me.symbols) + len(new) > int(acc["realumax"]):
                    me.send("NAK,%s,E114,要求可能なシンボル数を超えています。" % f[1])
                    return
                me.symbols |= new
                for refcd, _ in new:
                    if refcd not in me.sent and _inst(state, refcd) is not None:
                        day = trade_day(state, refcd)
                        me.sent[refcd] = (day, _step(state, refcd, day))
        elif f[0] == "DLS":
            with _lock:
                me.symbols -= set(syms)
        else:
            now = datetime.datetime.now()
            for refcd, dlvm in syms:
                rows = _rows_for(board(state, refcd, trade_day(state, refcd), now, _dlvmumax(state, me.uid)) if _inst(state, refcd) else [], dlvm)
                me.send("SNP,%s,%s,%d" % (refcd, dlvm, len(rows)), *["QTE," + _record(q) for q in rows])
        me.send("ACK,%s" % f[1])


def _step(state, refcd, day):
    start, step, path, _, _ = _path(state, refcd, day)
    return min(len(path) - 1, int((datetime.datetime.now() - start).total_seconds()) // step)


def _tick(state, me, now):
    """Ticks of one session's registered symbols whose walk moved on since the last ones."""
    with _lock:
        symbols = sorted(me.symbols)
    n = _dlvmumax(state, me.uid)
    for refcd in sorted({s[0] for s in symbols}):
        if _inst(state, refcd) is None or refcd not in me.sent:
            continue
        day = trade_day(state, refcd)
        k = _step(state, refcd, day)
        if (day, k) == me.sent[refcd]:
            continue
        rows = board(state, refcd, day, now, n)
        if day != me.sent[refcd][0]:
            # the day before is settled (past ticks), then the new day's board and its M ticks
            lines = ["PTK," + _record(q) for q in board(state, refcd, me.sent[refcd][0], n=n)]
            lines += ["SNP,%s,%s,%d" % (refcd, ALL, len(rows))] + ["QTE," + _record(q) for q in rows]
            lines += ["TCK," + _record(dict(q, qflag="M")) for q in rows]
        else:
            mine = [d for r, d in symbols if r == refcd]
            lines = ["TCK," + _record(q) for q in rows
                     if any(d.strip() == "" or d == q["dlvm"] or q["dlvm"] == DLVM_SUM for d in mine)]
        me.sent[refcd] = (day, k)
        me.send(*lines)


def _tick_loop(state):
    """Each second: ticks for the registered symbols whose walk moved on, a new board and a
    day-change tick on a new trade date, market reports and notices that are due."""
    seen_notices = set(_notice_keys(state))
    last_report = {}
    while True:
        time.sleep(1)
        try:
            now = datetime.datetime.now()
            with _slock:
                sessions = list(_sessions.values())
            for me in sessions:
                _tick(state, me, now)
            for lit, codes in _cfg(state).get("reports", {}).items():
                refcd = codes[0]
                slot = (trade_day(state, refcd), int(time.time()) // (60 * _cfg(state)["report_minutes"]))
                if last_report.get(lit) != slot:
                    if lit in last_report:
                        h = _report(state, lit, refcd, slot[0], now)
                        _broadcast("LTH,%s,,%s,%s,%s" % (lit, h["ddate"], h["ldate"], h["head"]))
                    last_report[lit] = slot
            stamp = now.strftime("%Y%m%d%H%M%S")
            for n in _notices(state):
                k = _notice_key(n)
                if k in seen_notices or n["at"] > stamp:
                    continue
                seen_notices.add(k)
                if n["code"] == "INF":
                    _broadcast("LTH,%s,,%s,%s,%s" % (n["refcd"], n["ddate"], n["at"], n["head"]),
                               "INF,%s,%s" % (n["refcd"], n["ddate"]))
                elif n["code"] == "LTH":
                    _broadcast("LTH,%s,%s,%s,%s,%s" % (n["refcd"], n.get("ftype", ""), n["ddate"], n["at"], n.get("head", "")))
                else:
                    _broadcast("NTC,%s,%s" % (n["code"], n.get("head", "")))
        except Exception as ex:  # the loop must go on; the log tells why
            sys.stderr.write("market tick loop: %r\n" % ex)


def _broadcast(*lines):
    with _slock:
        sessions = list(_sessions.values())
    for me in sessions:
        me.send(*lines)


def start(state, host, port):
    """Starts the TCP link and the tick thread (called by server.py)."""
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    Handler.state = state
    srv = socketserver.ThreadingTCPServer((host, port), Handler)
    threading.Thread(target=srv.serve_forever, daemon=True).start()
    threading.Thread(target=_tick_loop, args=(state,), daemon=True).start()


# ---- headlines, text bodies and notices ----------------------------------------------------------

def _notices(state):
    return state.read_json("market/notices.json", [])


def _notice_key(n):
    return (n["at"], n["code"], n.get("refcd", ""), n.get("ddate", ""))


def _notice_keys(state):
    stamp = datetime.datetime.now().strftime("%Y%m%d%H%M%S")
    return [_notice_key(n) for n in _notices(state) if n["at"] <= stamp]


def _report(state, lit, refcd, day, now):
    """Market report of literal code `lit` for trade date `day` (as of now for the current day)."""
    live = day == trade_day(state, refcd)
    if not live and ("report", lit, day) in _cache:
        return _cache[("report", lit, day)]
    lines, first = [], None
    for r in _cfg(state)["reports"][lit]:
        inst = _inst(state, r)
        rows = board(state, r, day if not live else trade_day(state, r), now if live else None)
        if inst is None or not rows:
            continue
        q = rows[-2] if rows[-1]["dlvm"] == DLVM_SUM else rows[-1]
        d = int(inst["dispdecp"] or 0)
        last = q["close"] if q["sett"] == NOVAL else q["sett"]
        chg = last - q["pclose"]
        text = "%s %s%s（前日比 %+.*f）" % (inst["refname"], "{:,.{}f}".format(last / 10 ** d, d), inst["unitname"],
                                           d, chg / 10 ** d)
        lines.append(text)
        first = first or text
    stamp = now if live else datetime.datetime.combine(day, datetime.time(15, 30))
    ldate = stamp.strftime("%Y%m%d%H%M%S")
    name = _literal(state).get(lit, {}).get("ltrlname", "")
    head = "【%s】%s" % (name, first or "")
    body = "%s（%s 現在）\n\n%s" % (head, stamp.strftime("%Y/%m/%d %H:%M"), "\n".join(lines))
    art = {"refcd": lit, "ftype": "", "ddate": _s(day), "ldate": ldate, "head": head, "body": body}
    if not live:
        _cache[("report", lit, day)] = art
    return art


LITERAL_COLUMNS = ["refcd", "valid", "cxfxflg", "gccd1", "gccd2", "gccd3", "selectcd", "ltrlname"] + \
    ["hlitem%02d" % i for i in range(1, 33)] + ["enddate", "lastdate", "gcname", "ref3img", "gcname3", "prtltrlnum"]


def _literal(state):
    return {r[0]: dict(zip(LITERAL_COLUMNS, r)) for r in master._rows(state, "literal.csv")}


def _match(lit, where):
    """Evaluates the client's filter on the literal master: name='value' terms joined by OR/AND."""
    text = where.strip()
    if not text or lit is None:
        return lit is not None
    expr = re.sub(r"(\w+)\s*=\s*'([^']*)'", lambda m: repr(lit.get(m.group(1), None) == m.group(2)), text)
    expr = re.sub(r"\bOR\b", " or ", re.sub(r"\bAND\b", " and ", expr, flags=re.I), flags=re.I)
    if re.search(r"[^\sA-Za-z()]", expr) or set(re.findall(r"[A-Za-z]+", expr)) - {"True", "False", "and", "or"}:
        return False
    return eval(expr)


def articles(state, upto=None):
    """Every article (headline + body) up to now: market reports of the last DATESPAN business days,
    news of news.json (days_ago relative to today) and the published notices."""
    now = upto or datetime.datetime.now()
    cfg = _cfg(state)
    out = []
    for lit, codes in cfg.get("reports", {}).items():
        refcd = codes[0]
        day = trade_day(state, refcd)
        for _ in range(cfg["report_days"]):
            out.append(_report(state, lit, refcd, day, now))
            day = _d(master.trade_date(state, refcd, day - datetime.timedelta(days=1)))
    for n in state.read_json("market/news.json", []):
        day = now.date() - datetime.timedelta(days=n["days_ago"])
        out.append({"refcd": n["refcd"], "ftype": "", "ddate": _s(day), "ldate": _s(day) + n["time"],
                    "head": n["head"], "body": n["body"]})
    stamp = now.strftime("%Y%m%d%H%M%S")
    # the latest published notice or article (INF, LTH) of a refcd+ddate replaces it; ftype D deletes it
    latest = {}
    for n in sorted(_notices(state), key=lambda n: n["at"]):
        if n["code"] in ("INF", "LTH") and n["at"] <= stamp:
            latest[(n["refcd"], n["ddate"])] = n
    out = [a for a in out if (a["refcd"], a["ddate"]) not in latest]
    out += [{"refcd": n["refcd"], "ftype": "", "ddate": n["ddate"], "ldate": n["at"], "head": n["head"],
             "body": n["body"]} for n in latest.values() if n.get("ftype") != "D"]
    return sorted(out, key=lambda a: a["ldate"], reverse=True)


def _filtered(state, req):
    lits = _literal(state)
    return [a for a in articles(state) if _match(lits.get(a["refcd"]), req.get("Where"))
            and (req.get("Ddate") in ("", None) or a["ddate"] <= req.get("Ddate"))]


_user, _reply = master._user, master._reply


@route("HLH")
def hlh(state, req):
    """Headlines: Where (literal filter), Ddate (on or before, "" = up to now), MaxCount, Kind."""
    if _user(state, req) is None:
        return master._ng("RLH", "HLH")
    n = int(req.get("MaxCount") or 50)
    rows = [[a["refcd"], a["ftype"], a["ddate"], a["ldate"], a["head"]] for a in _filtered(state, req)[:n]]
    return _reply("RLH", "HLH", len(rows), rows=rows)


@route("HLC")
def hlc(state, req):
    """Text body of Refcd+Ddate (Direction E); P / N: the previous / next article of the filter."""
    if _user(state, req) is None:
        return master._ng("RLC", "HLC")
    arts = _filtered(state, _Req(req.get("Where")))
    key = (req.get("Refcd"), req.get("Ddate"))
    idx = [i for i, a in enumerate(arts) if (a["refcd"], a["ddate"]) == key]
    d = req.get("Direction") or "E"
    if not idx:
        return master._ng("RLC", "HLC", ("E301", "該当する記事がありません。"))
    i = idx[0] + {"E": 0, "P": 1, "N": -1}.get(d, 0)
    if not 0 <= i < len(arts):
        return master._ng("RLC", "HLC", ("E302", "これ以上記事はありません。"))
    a = arts[i]
    return _reply("RLC", "HLC", a["refcd"], a["ddate"], a["ldate"], rows=[[l] for l in a["body"].split("\n")])


class _Req:
    def __init__(self, where):
        self.where = where

    def get(self, key, default=""):
        return self.where if key == "Where" else default


# ---- quote boards and chart history --------------------------------------------------------------

@route("HQT")
def hqt(state, req):
    """Quote board of Refcd on Tdate (the newest business day on or before it; 99999999 = the
    current trade date, live)."""
    uid = _user(state, req)
    if uid is None:
        return master._ng("RQT", "HQT")
    refcd, tdate = req.get("Refcd"), req.get("Tdate")
    if _inst(state, refcd) is None:
        return _reply("RQT", "HQT", "", 0)
    cur = trade_day(state, refcd)
    day = cur if tdate == "99999999" else min(cur, _d(master.trade_date(state, refcd, _d(tdate))))
    if day < ANCHOR:
        return _reply("RQT", "HQT", "", 0)
    rows = _rows_for(board(state, refcd, day, datetime.datetime.now() if day == cur else None, _dlvmumax(state, uid)), req.get("Dlvm") or "")
    return _reply("RQT", "HQT", _s(day), len(rows), rows=[[_record(q)] for q in rows])


MINUTES = {"1": 1, "5": 5, "F": 15, "S": 30, "H": 60, "P": 120, "Q": 240}


def _span(state, refcd, dlvm, chttyp):
    """(first, last) trade date held for a chart kind (not before the month was listed)."""
    cur = trade_day(state, refcd)
    cfg = _cfg(state)
    first = ANCHOR
    if chttyp not in ("D", "W", "M"):
        first = cur
        for _ in range(cfg["intraday_days"].get(chttyp, cfg["intraday_days"]["1"]) - 1):
            first = _d(master.trade_date(state, refcd, first - datetime.timedelta(days=1)))
    listed = [r[2] for r in _memo(("months", refcd), lambda: master.delivery_months(state, refcd)) if r[1] == dlvm]
    if listed:
        first = max(first, _d(listed[0]))
    while not _is_open(state, refcd, first):
        first += datetime.timedelta(days=1)
    return first, cur


@route("HMM")
def hmm(state, req):
    if _user(state, req) is None:
        return master._ng("RMM", "HMM")
    refcd = req.get("Refcd")
    if _inst(state, refcd) is None:
        return _reply("RMM", "HMM", "", "")
    first, last = _span(state, refcd, req.get("Dlvm") or ALL, req.get("Chttyp"))
    return _reply("RMM", "HMM", _s(first), _s(last))


def _lead(state, inst, m, day):
    """The month a continuous series (m = ALL) follows on day: the far month for prevnext N, else the
    near one (as the client's Commons.GetActDlvm and the RAD master choose)."""
    ms = _months(state, inst["refcd"], day)
    if m != ALL or ms in ([], [ALL]):   # (no month listed that far back: the underlying)
        return m
    return ms[-1] if inst["prevnext"] == "N" else ms[0]


def _bars(state, refcd, dlvm, chttyp, since):
    """Chart rows [ddate, dtime, tdate, datedisp, excseq, open, high, low, close, volume, openint,
    dlvmorg, tvol] from `since` (ddate+dtime, inclusive; "" = all held)."""
    inst = _inst(state, refcd)
    p = _cfg(state)["instruments"][refcd]
    price = _Price(inst, p)
    m = dlvm if dlvm.strip() else ALL
    first, cur = _span(state, refcd, m, chttyp)
    now = datetime.datetime.now()
    out = []
    if chttyp in ("D", "W", "M"):
        for b in _daily(state, refcd, cur):
            if b[0] < first:
                continue
            mm = _lead(state, inst, m, b[0])
            f = _factor(refcd, mm, b[0])
            ms = _months(state, refcd, b[0])
            w = _weight(ms, mm) if mm in ms else 1.0   # a month's share, as on the board
            if b[0] == cur:
                q = _rows_for(board(state, refcd, cur, now), mm)
                o, h, l, c, v = ((q[0]["open"], q[0]["high"], q[0]["low"], q[0]["close"], q[0]["volume"])
                                 if q else (price(b[1] * f), price(b[2] * f), price(b[3] * f), price(b[4] * f), 0))
            else:
                o, h, l, c, v = price(b[1] * f), price(b[2] * f), price(b[3] * f), price(b[4] * f), int(b[5] * w)
            oi = int(p["openint"] * w * (1 + 0.1 * math.sin(b[0].toordinal() / 9.0))) if mm != ALL else -1
            out.append([_s(b[0]), "000000", _s(b[0]), _s(b[0]), 1, o, h, l, c, v, oi, mm, v])
        if chttyp != "D":
            groups = {}
            for r in out:
                d = _d(r[0])
                groups.setdefault(d.isocalendar()[:2] if chttyp == "W" else (d.year, d.month), []).append(r)
            out = []
            for g in groups.values():
                last = g[-1]
                v = sum(r[9] for r in g)
                out.append([last[0], "000000", last[2], last[0], 1, g[0][5], max(r[6] for r in g),
                            min(r[7] for r in g), last[8], v, last[10], last[11], v])
    else:
        day = first
        while day <= cur:
            start, step, path, _, _ = _path(state, refcd, day)
            mm = _lead(state, inst, m, day)
            f = _factor(refcd, mm, day)
            end = len(path) - 1 if day < cur else min(len(path) - 1, int((now - start).total_seconds()) // step)
            ms = _months(state, refcd, day)
            vstep = _bar(state, refcd, day)[5] * (_weight(ms, mm) if mm in ms else 1.0) / (len(path) - 1)
            if chttyp == "T":
                prev = None
                for k in range(end + 1):
                    c = price(path[k] * f)
                    if c == prev:
                        continue
                    prev = c
                    t = start + datetime.timedelta(seconds=k * step)
                    out.append([t.strftime("%Y%m%d"), t.strftime("%H%M%S"), _s(day), t.strftime("%Y%m%d%H%M%S"), 1,
                                c, c, c, c, -1, -1, mm, int(vstep * k)])
            else:
                per = MINUTES[chttyp] * 60 // step
                for k0 in range(0, end + 1, per):
                    seg = [price(v * f) for v in path[k0:min(k0 + per, end + 1)]]
                    t = start + datetime.timedelta(seconds=k0 * step)
                    out.append([t.strftime("%Y%m%d"), t.strftime("%H%M%S"), _s(day), t.strftime("%Y%m%d%H%M%S"), 1,
                                seg[0], max(seg), min(seg), seg[-1], int(vstep * len(seg)), -1, mm,
                                int(vstep * (k0 + len(seg)))])
            day = _next_open(state, refcd, day)
        if chttyp == "T":
            out = out[-_cfg(state)["tick_rows"]:]
    return [r for r in out if r[0] + r[1] >= since]


@route("HCH")
def hch(state, req):
    """Chart history of Refcd/Dlvm/Chttyp (T, 1, 5, F=15, S=30, H=60, P=120, Q=240 minutes, D, W, M)
    from Since (ddate+dtime of the newest row the client holds, which comes again; "" = all)."""
    if _user(state, req) is None:
        return master._ng("RCH", "HCH")
    refcd, chttyp = req.get("Refcd"), req.get("Chttyp")
    if _inst(state, refcd) is None or refcd not in _cfg(state)["instruments"] or \
            (chttyp not in MINUTES and chttyp not in ("T", "D", "W", "M")):
        return master._ng("RCH", "HCH", ("E311", "チャートデータがありません。"))
    rows = _bars(state, refcd, req.get("Dlvm") or ALL, chttyp, req.get("Since") or "")
    decp = int(_inst(state, refcd)["dispdecp"] or 0)
    # open/high/low/close in display units, as the chart draws them and converts the live ticks
    return _reply("RCH", "HCH", chttyp, len(rows), rows=[["%.*f" % (decp, v / 10 ** decp) if 5 <= i <= 8 else str(v)
                                                          for i, v in enumerate(r)] for r in rows])


# ---- snapshot lists and server workspaces --------------------------------------------------------

@route("HSL")
def hsl(state, req):
    if _user(state, req) is None:
        return master._ng("RSL", "HSL")
    rows = [[s["refcd"], s["dlvm"]] for s in state.read_json("market/snapshots.json", {}).get(req.get("Code"), [])]
    return _reply("RSL", "HSL", req.get("Code"), len(rows), rows=rows)


def _workspaces(state, uid):
    return state.read_json("market/workspaces.json", {}).get(uid, [])


@route("HWL")
def hwl(state, req):
    uid = _user(state, req)
    if uid is None:
        return master._ng("RWL", "HWL")
    rows = ["\t".join([w["seqno"], w["wsname"], w["data"]]) for w in _workspaces(state, uid)]
    return _reply("RWL", "HWL", len(rows)) + "".join(r + "\n" for r in rows)


@route("HWU")
def hwu(state, req):
    """Saves Data as workspace Wsname: Seqno -1 adds one, else replaces that one."""
    uid = _user(state, req)
    if uid is None:
        return master._ng("RWU", "HWU")
    with state.lock:
        allws = state.read_json("market/workspaces.json", {})
        mine = allws.setdefault(uid, [])
        seqno = req.get("Seqno")
        if seqno == "-1":
            seqno = str(max([int(w["seqno"]) for w in mine] + [0]) + 1)
            mine.append({"seqno": seqno})
        ws = [w for w in mine if w["seqno"] == seqno]
        if not ws:
            return master._ng("RWU", "HWU", ("E321", "ワークスペースがありません。"))
        ws[0].update(wsname=req.get("Wsname"), data=req.get("Data"))
        state.write_json("market/workspaces.json", allws)
    return _reply("RWU", "HWU", seqno)


@route("HWD")
def hwd(state, req):
    uid = _user(state, req)
    if uid is None:
        return master._ng("RWD", "HWD")
    with state.lock:
        allws = state.read_json("market/workspaces.json", {})
        allws[uid] = [w for w in allws.get(uid, []) if w["seqno"] != req.get("Seqno")]
        state.write_json("market/workspaces.json", allws)
    return _reply("RWD", "HWD", req.get("Seqno"))
