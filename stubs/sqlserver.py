#!/usr/bin/env python3
# Stands in for SQL Server, which can't be had here: speaks the part of TDS that the program's
# SqlClient calls use and runs db/RoleRight.sql on an in-memory SQLite database. It listens on
# 127.0.0.1 at the port of src/App.config's connection string.
import os, re, socketserver, sqlite3, struct, threading

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..')
COLLATION = bytes.fromhex('0904d00034')
db = sqlite3.connect(':memory:', check_same_thread=False, isolation_level=None)
lock = threading.Lock()
procs = {}
for batch in re.split(r'^GO\s*$', open(os.path.join(ROOT, 'db', 'RoleRight.sql')).read(), flags=re.M | re.I):
    proc = re.search(r'CREATE\s+PROCEDURE\s+(\w+).*?\bAS\b(.*)', batch, re.S | re.I)
    if proc:
        procs[proc[1].lower()] = proc[2].strip()
    elif batch.strip():
        db.execute(batch)


def ucs(text, size='B', unit=2):  # UTF-16 text after its length, in characters or (unit 1) bytes
    data = text.encode('utf-16-le')
    return struct.pack('<' + size, len(data) // unit) + data


def done(token, status, count=0, command=0):
    return struct.pack('<BHHQ', token, status, command, count)


def parse_rpc(data):
    data = data[struct.unpack_from('<I', data)[0]:]  # ALL_HEADERS
    n = struct.unpack_from('<H', data)[0]
    name, i, params = data[2:2 + 2 * n].decode('utf-16-le'), 4 + 2 * n, []
    while i < len(data):
        n = data[i]
        pname, status, kind = data[i + 1:i + 1 + 2 * n].decode('utf-16-le'), data[i + 1 + 2 * n], data[i + 2 + 2 * n]
        i += 3 + 2 * n
        if kind == 0xE7:  # nvarchar: max length, collation, length, text
            size = struct.unpack_from('<H', data, i + 7)[0]
            value = None if size == 0xFFFF else data[i + 9:i + 9 + size].decode('utf-16-le')
            info, i = data[i - 1:i + 7], i + 9 + (0 if size == 0xFFFF else size)
        else:  # int: max length, length, value
            size = data[i + 1]
            value = struct.unpack_from('<i', data, i + 2)[0] if size else None
            info, i = data[i - 1:i + 1], i + 2 + size
        params.append((pname, status, info, value))
    return name, params


def call(name, params):
    args = {p[0][1:]: p[3] for p in params}
    body, out = procs[name.lower()], b''
    setter = re.match(r'SET\s+@(\w+)\s*=\s*\((.*)\)\s*;?$', body, re.S | re.I)
    with lock:
        if setter:
            args[setter[1]] = db.execute(setter[2], args).fetchone()[0]
        else:
            cursor = db.execute(body, args)
            if cursor.description:
                out += b'\x81' + struct.pack('<H', len(cursor.description))
                for column in cursor.description:
                    out += b'\0\0\0\0\x01\x00\xe7\x40\x1f' + COLLATION + ucs(column[0])
                rows = cursor.fetchall()
                for row in rows:
                    out += b'\xd1' + b''.join(b'\xff\xff' if v is None else ucs(str(v), 'H', 1) for v in row)
                out += done(0xFF, 0x11, len(rows), 0xC1)
            else:
                out += done(0xFF, 0x11, cursor.rowcount)
    for ordinal, (pname, status, info, _) in enumerate(params):
        if status & 1:
            value = args[pname[1:]]
            out += b'\xac' + struct.pack('<H', ordinal) + ucs(pname) + b'\x01\0\0\0\0\0\0' + info
            out += b'\0' if value is None else struct.pack('<Bi', 4, value)
    return out + done(0xFE, 0)


class Session(socketserver.BaseRequestHandler):
    def receive(self, size):
        data = b''
        while len(data) < size:
            part = self.request.recv(size - len(data))
            if not part:
                raise EOFError
            data += part
        return data

    def handle(self):
        try:
            while True:
                kind, status, size = struct.unpack('>BBH', self.receive(4))
                message = self.receive(size - 4)[4:]
                while not status & 1:  # more packets of the same message follow
                    status, size = struct.unpack('>xBH', self.receive(4))
                    message += self.receive(size - 4)[4:]
                if kind == 0x12:
                    reply = bytes.fromhex('0100060001ff02')
                elif kind == 0x10:
                    reply = (b'\xe3' + struct.pack('<H', 8) + b'\x07\x05' + COLLATION + b'\0'
                             + b'\xad' + struct.pack('<H', 10) + b'\x01\x74\x00\x00\x04\0\0\0\0\0' + done(0xFD, 0))
                elif kind == 0x03:
                    try:
                        reply = call(*parse_rpc(message))
                    except sqlite3.Error as error:
                        text = str(error)
                        body = struct.pack('<iBB', 2627 if 'UNIQUE' in text else 50000, 1, 16) + ucs(text, 'H') + b'\0\0' + struct.pack('<i', 1)
                        reply = b'\xaa' + struct.pack('<H', len(body)) + body + done(0xFE, 0x02)
                else:
                    continue
                self.request.sendall(struct.pack('>BBHHBB', 4, 1, len(reply) + 8, 0, 1, 0) + reply)
        except (EOFError, ConnectionError):
            pass


if __name__ == '__main__':
    port = int(re.search(r'Data Source=[^,;]+,(\d+)', open(os.path.join(ROOT, 'src', 'App.config')).read())[1])
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer(('127.0.0.1', port), Session).serve_forever()
