"""Stand-in of the web pages the terminal opens (not the real ones), loaded by server.py.

GET pages, plain HTML: the operation page (menu "operation": UPGRSV + [URL] OPERATION, opened in
the system's browser), the link pages of the menu's "L" rows (/link/*.html, shown in WebForm)
and the indicative page ([URL] QUOTES10 + "?exchange=...", shown in Edge). The WebView2 runtime
installer ([URL] WEBVIEW2) is not served: it cannot be had here.
"""
import html
from server import route


def _page(title, *lines):
    body = "".join("<p>%s</p>\n" % html.escape(l) for l in lines)
    return ("text/html; charset=utf-8",
            "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>%s</title></head>\n"
            "<body>\n<h1>%s</h1>\n%s</body></html>\n" % (html.escape(title), html.escape(title), body))


@route("/operation")
def operation(state, req):
    return _page("運用情報", "スタンドインサーバーの運用情報です。", "現在、計画停止の予定はありません。")


@route("/link/guide.html")
def guide(state, req):
    return _page("ご利用ガイド", "メニューのリンク行から開くページです。")


@route("/link/compliance.html")
def compliance(state, req):
    return _page("コンプライアンス情報", "コンプライアンス部門向けのリンクページです。")


@route("/quotes10")
def quotes10(state, req):
    return _page("参考値", "取引所別の参考値ページです（exchange=ose / tce / ODE）。")
