#!/usr/bin/env python3
"""Stand-in for the quote site (bash.org.ru), for runs and tests of the quote reader; never the real site.

The program reaches it through its proxy setting, so a request line holds the full URL
("GET http://bash.org.ru/abyss HTTP/1.1"); plain paths work too. Pages are served in code page 1251,
built from quotes.txt next to this file, in the form that _thread_threadevent (src/b4p.PageParsing.cs) parses.
Votes and added quotes are kept in memory only; the data file is never written.

Usage: python3 stubs/quotesite.py PORT [LOGIN PASSWORD]
  With LOGIN and PASSWORD every request needs "Proxy-Authorization: Basic ...", else it gets 407.
  PORT 0 picks a free port; the line "listening on 127.0.0.1:PORT" is printed once the server is up.

GET  /, /index/N      approved quotes, newest first, PAGE per page; page M (the count) is the newest, "/" is page M
     /abyss           abyss quotes, newest first          /abysstop   abyss quotes by rating
     /abyssbest[/N]   saved abyss quotes, paged like /index
     /random          PAGE approved quotes in random order
     /best            the BEST approved quotes by rating  /byrating[/N]  approved by rating, page 1 the top
     /?text=, /abyss?text=, /abyssbest?text=   case-insensitive substring search in that section
     /quote/N         one approved quote
POST /quote/N/ACT, /abyss/N/ACT (ACT rulez, sux or bayan)  rating +1, -1, -1
     /add (email=...&text=...)  the text joins the abyss, newest, dated now, rating 0
"""
import base64
import html
import os
import random
import re
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote_to_bytes, urlsplit

PAGE = 7    # quotes per page; more than the 5 the program keeps in demo mode
BEST = 10   # quotes on /best
VOTES = {'rulez': 1, 'sux': -1, 'bayan': -1}
DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'quotes.txt')
ADDED = '<p style="margin: 0 0 10px 0; padding: 0;"><b>{}</b></p>'  # the program reads the text in <b>
quotes = {}  # number -> {'section', 'number', 'date', 'rating', 'text'}
lock = threading.Lock()
auth = None  # "LOGIN:PASSWORD" when the proxy login is required


def load():
    with open(DATA, encoding='utf-8') as f:
        for line in f:
            if line.strip() and not line.startswith('#'):
                sec, num, date, rating, text = line.rstrip('\n').split('\t')
                quotes[int(num)] = dict(section=sec, number=int(num), date=date, rating=int(rating), text=text)


def now():
    return time.strftime('%Y-%m-%d %H:%M')


def section(name):
    """The quotes of one section, newest (highest number) first."""
    with lock:  # /add may insert meanwhile
        items = [q for q in quotes.values() if q['section'] == name]
    return sorted(items, key=lambda q: -q['number'])


def by_rating(items):
    return sorted(items, key=lambda q: (-q['rating'], -q['number']))


def paged(items, n, newest_high):
    """Page n of items (None: the default page) and the page count M. With newest_high the first
    PAGE items are page M, as on /index; otherwise they are page 1, as on /byrating."""
    m = max(1, -(-len(items) // PAGE))
    n = min(max(n or (m if newest_high else 1), 1), m)
    k = m - n if newest_high else n - 1
    return items[k * PAGE:(k + 1) * PAGE], m


def head(kind, q, pos):
    """The markers the parser pairs with the quote block that follows them. Each is searched from
    the end of the previous quote, so they must come before this quote's <div>."""
    n, r, d = q['number'], q['rating'], q['date']
    at = d.replace(' ', ' в ', 1)  # the parser turns " в " back into " " for утверждена/сохранена
    votes = ' '.join(f'[ <a href="/abyss/{n}/{a}">{s}</a> ]' for a, s in (('rulez', '+'), ('sux', '-'), ('bayan', '[:||||:]')))
    if kind == 'last':  # number: "\t<a href="/quote/" to '">'; rating: <span id="vN">; date to </div>
        return (f'\t<a href="/quote/{n}">#{n}</a>\n\t<a href="/quote/{n}/rulez">+</a> <span id="v{n}">{r}</span> '
                f'<a href="/quote/{n}/sux">-</a> <a href="/quote/{n}/bayan">[:||||:]</a>\n\tутверждена {at}')
    if kind == 'abyss':  # number: '[ <a href="/abyss/' to "/rulez"; date to </div>
        return f'{votes} добавлена {d}'
    if kind == 'top':  # rating: the first <span>; no number
        return f'<b>{pos}.</b> <span>{r}</span> добавлена {d}'
    return f'\t\t\t<b>{n}</b> (сохранена {at}) {votes}'  # abyssbest: number "\t\t\t<b>" to "</b> "; date to ")"


def block(kind, q, pos=0):
    # The quote is the text between "<div>" and the next "</div>": other divs carry a class.
    return f'<div class="q">\n<div class="head">\n{head(kind, q, pos)}</div>\n<div>{q["text"]}</div>\n</div>\n'


def pager(base, m, n=None):
    if base == 'byrating':  # the parser takes the last page number from '<span>…</span><a href="/byrating/'
        links = ''.join(f'<a href="/byrating/{p}">{p}</a> ' for p in range(1, m))
        last = f'<span>{m}</span>' if n == m else f'<span>…</span><a href="/byrating/{m}">{m}</a>'  # no link to the page shown
        return f'<p class="pager">Страницы: {links}{last}</p>\n'
    # /index and /abyssbest: the page count follows "Страницы:</span><span>" and ends at "</span><a href="
    links = ' '.join(f'<a href="/{base}/{p}">{p}</a>' for p in range(m, 0, -1))
    return f'<p class="pager"><span>Страницы:</span><span>{m}</span>{links}</p>\n'


def page(title, kind, items, nav='', notice=None):
    """A page of quote blocks. With a notice (abyss, abyssbest and their search pages) one extra block,
    which the program drops, comes first; it is left out when there are no quotes, so that the
    program reports "Таких цитат не найдено"."""
    blocks = [block(kind, q, i) for i, q in enumerate(items, 1)]
    if notice and items:
        blocks.insert(0, block(kind, dict(number=0, date=now(), rating=0, text=notice)))
    return (f'<html><head><meta http-equiv="Content-Type" content="text/html; charset=windows-1251">'
            f'<title>Цитатник: {title}</title></head>\n<body>\n<h1>{title}</h1>\n{nav}{"".join(blocks)}</body></html>\n')


def plain(text):
    return html.unescape(text.replace('<br>', '\n')).lower()


def get(path, args):
    parts = [p for p in path.split('/') if p] or ['']
    name = parts[0]
    n = int(parts[1]) if len(parts) > 1 and parts[1].isdigit() else None
    if 'text' in args and name in ('', 'abyss', 'abyssbest'):
        kind, sec = {'': ('last', 'approved'), 'abyss': ('abyss', 'abyss'), 'abyssbest': ('best', 'abyssbest')}[name]
        text = args['text']
        found = [q for q in section(sec) if text.lower() in plain(q['text'])]
        # The program clears its search mode as soon as the download starts, so it drops the first
        # block of abyss and abyssbest pages only: a search in Последние has no extra block.
        notice = None if kind == 'last' else f'Поиск «{html.escape(text)}»: найдено цитат: {len(found)}.'
        return page('Поиск', kind, found, notice=notice)
    if name in ('', 'index'):
        items, m = paged(section('approved'), n, True)
        return page('Последние', 'last', items, pager('index', m))
    if name == 'abyss':
        return page('Бездна', 'abyss', section('abyss'), notice='Бездна: новые цитаты, ещё не прошедшие отбор.')
    if name == 'abysstop':
        return page('Топ бездны', 'top', by_rating(section('abyss'))[:25])
    if name == 'abyssbest':
        items, m = paged(section('abyssbest'), n, True)
        return page('Лучшее из бездны', 'best', items, pager('abyssbest', m), notice='Лучшее из бездны: цитаты, сохранённые голосованием.')
    if name == 'random':
        approved = section('approved')
        return page('Случайные', 'last', random.sample(approved, min(PAGE, len(approved))))
    if name == 'best':
        return page('Лучшие', 'last', by_rating(section('approved'))[:BEST])
    if name == 'byrating':
        items, m = paged(by_rating(section('approved')), n, False)
        return page('По рейтингу', 'last', items, pager('byrating', m, n))
    if name == 'quote' and len(parts) == 2 and n in quotes and quotes[n]['section'] == 'approved':
        return page(f'Цитата #{n}', 'last', [quotes[n]])
    return None


def post(path, args):
    parts = [p for p in path.split('/') if p]
    if parts == ['add']:
        text = args.get('text', '').replace('\r\n', '\n').replace('\r', '\n').strip()
        if not text:
            return page('Добавление', 'last', [], ADDED.format('Пустую цитату добавить нельзя.'))
        with lock:
            n = max(q['number'] for q in quotes.values() if q['section'] != 'approved') + 1
            quotes[n] = dict(section='abyss', number=n, date=now(), rating=0,
                             text=html.escape(text).replace('\n', '<br>'))
        return page('Добавление', 'last', [], ADDED.format('Цитата добавлена в бездну.'))
    if len(parts) == 3 and parts[0] in ('quote', 'abyss') and parts[1].isdigit() and parts[2] in VOTES:
        q = quotes.get(int(parts[1]))
        if q and (q['section'] == 'approved') == (parts[0] == 'quote'):
            with lock:
                q['rating'] += VOTES[parts[2]]
                return f'<b>Голос принят.</b> Рейтинг цитаты #{q["number"]}: {q["rating"]}'
    return None


UTF8 = re.compile(rb'[\xc2-\xdf][\x80-\xbf]|[\xe0-\xef][\x80-\xbf]{2}|[\xf0-\xf4][\x80-\xbf]{3}')


def utf8ish(seq):
    # The program writes only Ё/ё (A8/B8) in the UTF-8 continuation range as cp1251 escapes.
    return any(c not in (0xa8, 0xb8) for c in seq[1:])


def decode(value):
    """A form value. The program's _encode writes Russian letters as cp1251 escapes and any other
    character UrlEncoded as UTF-8, so a UTF-8 sequence is taken as UTF-8 unless its continuation
    bytes are all A8/B8 ("Её" is C5 B8). Text that is UTF-8 throughout (curl, browsers) is UTF-8."""
    raw = unquote_to_bytes(value.replace(b'+', b' '))
    try:
        if any(utf8ish(seq) for seq in UTF8.findall(raw)):
            return raw.decode('utf-8')
    except UnicodeDecodeError:
        pass
    out, pos = [], 0
    for m in UTF8.finditer(raw):
        try:
            char = m.group().decode('utf-8')
        except UnicodeDecodeError:
            continue
        if utf8ish(m.group()):
            out += [raw[pos:m.start()].decode('cp1251', 'replace'), char]
            pos = m.end()
    return ''.join(out) + raw[pos:].decode('cp1251', 'replace')


def form(raw):
    pairs = (p.partition(b'=') for p in raw.split(b'&') if p)
    return {k.decode('latin-1'): decode(v) for k, _, v in pairs}


def authorized(header):
    scheme, _, cred = header.strip().partition(' ')
    try:
        return scheme.lower() == 'basic' and base64.b64decode(cred.strip()).decode('utf-8') == auth
    except ValueError:
        return False


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def log_message(self, *args):
        pass

    def reply(self, code, body, extra=()):
        data = body.encode('cp1251', 'xmlcharrefreplace')
        self.send_response(code)
        self.send_header('Content-Type', 'text/html; charset=windows-1251')
        self.send_header('Content-Length', str(len(data)))
        for name, value in extra:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(data)

    def serve(self, method):
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))  # read before any reply
        if auth and not authorized(self.headers.get('Proxy-Authorization', '')):
            return self.reply(407, 'Proxy authentication required', [('Proxy-Authenticate', 'Basic realm="quotes"')])
        url = urlsplit(self.path)  # http.server decoded the request line as latin-1
        if method == 'GET':
            out = get(url.path or '/', form(url.query.encode('latin-1')))
        else:
            out = post(url.path or '/', form(body))
        if out is None:
            return self.reply(404, 'Нет такой страницы')
        self.reply(200, out)

    def do_GET(self):
        self.serve('GET')

    def do_POST(self):
        self.serve('POST')


def main():
    global auth
    if len(sys.argv) not in (2, 4) or not sys.argv[1].isdigit():
        sys.exit('usage: quotesite.py PORT [LOGIN PASSWORD]')
    if len(sys.argv) == 4:
        auth = f'{sys.argv[2]}:{sys.argv[3]}'
    load()
    server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    print(f'listening on 127.0.0.1:{server.server_address[1]}', flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
