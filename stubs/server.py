#!/usr/bin/env python3
"""Stand-in for the program's server (live.quarevan.com and its pages): the version and ad-time pages,
the viewer pages that count viewers, and the User, PublishingPoint and PubStats SOAP services.
The program reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so it routes on the path
of any host. Users come from users.txt beside it, one "email password username" a line."""
import argparse, os, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit
from xml.etree import ElementTree
from xml.sax.saxutils import escape

args = argparse.ArgumentParser()
args.add_argument('port', nargs='?', type=int, default=8080)
args.add_argument('--release', default='0.5', help='the release that version.htm announces')
args.add_argument('--ad-time', default='600000', help='ms to the next ad, as time.htm gives it')
options = args.parse_args()

users = {}  # guid -> (email, password, username)
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'users.txt')) as f:
    for line in f:
        if line.strip():
            email, password, username = line.split()
            users[str(uuid.uuid5(uuid.NAMESPACE_URL, email))] = (email, password, username)
points = {}  # username -> {'current': n, 'peak': n}
lock = threading.Lock()


def point(guid):
    return points.setdefault(users[guid][2], {'current': 0, 'peak': 0}) if guid in users else {'current': 0, 'peak': 0}


def authenticate(email, password):
    for guid, user in users.items():
        if user[:2] == (email, password):
            return '<Guid>%s</Guid><UserName>%s</UserName>' % (guid, escape(user[2]))


def restart(guid):
    point(guid)['current'] = 0


def delete(guid):
    if guid in users:
        points.pop(users[guid][2], None)


METHODS = {
    'Authenticate': lambda p: authenticate(p.get('email'), p.get('password')),
    'Restart': lambda p: restart(p.get('guid')),
    'Delete': lambda p: delete(p.get('guid')),
    'GetCurrentUsers': lambda p: point(p.get('guid'))['current'],
    'GetPeakUsers': lambda p: point(p.get('guid'))['peak'],
}


def local(tag):
    return tag.rsplit('}', 1)[-1]


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def answer(self, status, body, kind='text/html'):
        body = body.encode()
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = urlsplit(self.path).path
        if path == '/version.htm':
            return self.answer(200, options.release)
        if path == '/time.htm':
            return self.answer(200, options.ad_time)
        if path.startswith('/live/') and path.endswith('.htm'):
            name = path[len('/live/'):-len('.htm')]
            with lock:
                counts = points.setdefault(name, {'current': 0, 'peak': 0})
                counts['current'] += 1
                counts['peak'] = max(counts['peak'], counts['current'])
            return self.answer(200, '<html><body><h1>%s is live</h1></body></html>' % escape(name))
        self.answer(404, 'not found')

    def do_POST(self):
        body = ElementTree.fromstring(self.rfile.read(int(self.headers.get('Content-Length', 0))))
        call = next(e for e in body.iter() if local(e.tag) == 'Body')[0]
        method = local(call.tag)
        if method not in METHODS:
            return self.answer(500, 'unknown method ' + method)
        with lock:
            result = METHODS[method]({local(e.tag): e.text or '' for e in call})
        inner = '' if result is None else '<%sResult>%s</%sResult>' % (method, result, method)
        self.answer(200, '<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
                    '<soap:Body><%sResponse xmlns="%s">%s</%sResponse></soap:Body></soap:Envelope>'
                    % (method, call.tag[1:].split('}')[0] if '}' in call.tag else '', inner, method), 'text/xml; charset=utf-8')


print('server stand-in on 127.0.0.1:%d' % options.port, flush=True)
ThreadingHTTPServer(('127.0.0.1', options.port), Handler).serve_forever()
