#!/usr/bin/env python3
"""Stand-in for the program's server: version.htm, time.htm, the viewer pages /live/NAME.htm (each visit
is one more viewer) and the User, PublishingPoint and PubStats SOAP services. The program reaches it as
its HTTP proxy, so it routes on the path, any host. Users: users.txt, "email password username" lines."""
import argparse, os, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit
from xml.etree import ElementTree
from xml.sax.saxutils import escape

args = argparse.ArgumentParser()
args.add_argument('port', nargs='?', type=int, default=8080)
args.add_argument('--release', default='0.5')
args.add_argument('--ad-time', default='600000')
options = args.parse_args()

users = {}  # guid -> [email, password, username]
for line in open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'users.txt')):
    if line.strip() and not line.startswith('#'):
        users[str(uuid.uuid5(uuid.NAMESPACE_URL, line.split()[0]))] = line.split()
points = {}  # username -> [current, peak]
lock = threading.Lock()


def point(guid):
    return points.setdefault(users[guid][2], [0, 0]) if guid in users else [0, 0]


def authenticate(p):
    for guid, user in users.items():
        if user[:2] == [p['email'], p['password']]:
            return '<Guid>%s</Guid><UserName>%s</UserName>' % (guid, escape(user[2]))


def restart(p):
    point(p['guid'])[0] = 0


def delete(p):
    if p['guid'] in users:
        points.pop(users[p['guid']][2], None)


METHODS = {
    'Authenticate': authenticate,
    'Restart': restart,
    'Delete': delete,
    'GetCurrentUsers': lambda p: point(p['guid'])[0],
    'GetPeakUsers': lambda p: point(p['guid'])[1],
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def answer(self, body, kind='text/html', status=200):
        body = str(body).encode()
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = urlsplit(self.path).path
        if path in ('/version.htm', '/time.htm'):
            return self.answer(options.release if path == '/version.htm' else options.ad_time)
        if not (path.startswith('/live/') and path.endswith('.htm')):
            return self.answer('not found', status=404)
        name = path[6:-4]
        with lock:
            counts = points.setdefault(name, [0, 0])
            counts[0] += 1
            counts[1] = max(counts)
        self.answer('<html><body><h1>%s is live</h1></body></html>' % escape(name))

    def do_POST(self):
        envelope = ElementTree.fromstring(self.rfile.read(int(self.headers['Content-Length'])))
        call = next(e for e in envelope.iter() if e.tag.endswith('}Body'))[0]
        space, method = call.tag[1:].split('}')
        if method not in METHODS:
            return self.answer('unknown method ' + method, status=500)
        with lock:
            result = METHODS[method]({e.tag.split('}')[-1]: e.text or '' for e in call})
        inner = '' if result is None else '<%sResult>%s</%sResult>' % (method, result, method)
        self.answer('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
                    '<soap:Body><%sResponse xmlns="%s">%s</%sResponse></soap:Body></soap:Envelope>' % (method, space, inner, method),
                    'text/xml; charset=utf-8')


print('server stand-in on 127.0.0.1:%d' % options.port, flush=True)
ThreadingHTTPServer(('127.0.0.1', options.port), Handler).serve_forever()
