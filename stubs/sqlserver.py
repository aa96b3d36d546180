#!/usr/bin/env python3
# 替身：代替 SQL Server，只说 db_class 用到的那点 TDS 协议（MS-TDS），SQL 交给内存中的 sqlite3 执行。
# 用法: python3 stubs/sqlserver.py PORT   （只听 127.0.0.1）
import socketserver, sqlite3, struct, sys, threading

db = sqlite3.connect(":memory:", check_same_thread=False, isolation_level=None)
lock = threading.Lock()
COLLATION = bytes.fromhex("0408d00000")  # Chinese_PRC，varchar 按 GBK（936）编码


def b_varchar(s):
    return bytes([len(s)]) + s.encode("utf-16le")


def token(kind, body):
    return struct.pack("<BH", kind, len(body)) + body


def done(status=0, count=0):
    return struct.pack("<BHHQ", 0xFD, status, 0, count)


def error(message):
    body = struct.pack("<IBBH", 50000, 1, 16, len(message)) + message.encode("utf-16le")
    return token(0xAA, body + b_varchar("sqlite") + b_varchar("") + struct.pack("<I", 1)) + done(0x02)


def result(cur):
    if cur.description is None:
        return done(0x10, cur.rowcount) if cur.rowcount >= 0 else done()
    rows = cur.fetchall()
    kinds, out = [], struct.pack("<BH", 0x81, len(cur.description))
    for i, column in enumerate(cur.description):
        values = [r[i] for r in rows if r[i] is not None]
        kind = 0xE7
        if values and all(type(v) in (int, float) for v in values):
            kind = 0x26 if all(type(v) is int for v in values) else 0x6D
        kinds.append(kind)
        info = struct.pack("<H", 8000) + COLLATION if kind == 0xE7 else b"\x08"
        out += struct.pack("<IHB", 0, 1, kind) + info + b_varchar(column[0])
    for r in rows:
        out += b"\xd1"
        for kind, v in zip(kinds, r):
            if kind == 0xE7:
                text = None if v is None else str(v).encode("utf-16le")
                out += b"\xff\xff" if text is None else struct.pack("<H", len(text)) + text
            else:
                out += b"\x00" if v is None else struct.pack("<Bq" if kind == 0x26 else "<Bd", 8, v)
    return out + done(0x10, len(rows))


def rpc(p, i):
    """sp_executesql：第一个参数是语句，第二个是声明，其后是真正的参数"""
    args = []
    while i < len(p):
        n = p[i]
        name, i = p[i + 1:i + 1 + 2 * n].decode("utf-16le"), i + 2 + 2 * n
        kind = p[i]
        if kind == 0x26:
            n = p[i + 2]
            v, i = int.from_bytes(p[i + 3:i + 3 + n], "little", signed=True) if n else None, i + 3 + n
        elif kind in (0xA7, 0xE7):
            n = struct.unpack_from("<H", p, i + 8)[0]
            v = None if n == 0xFFFF else p[i + 10:i + 10 + n].decode("gbk" if kind == 0xA7 else "utf-16le")
            i += 10 + n % 0xFFFF
        else:  # NUMERICN / DECIMALN
            scale, n = p[i + 3], p[i + 4]
            v = (1 if p[i + 5] else -1) * int.from_bytes(p[i + 6:i + 5 + n], "little") / 10 ** scale if n else None
            i += 5 + n
        args.append((name, v))
    return args[0][1], {name[1:]: v for name, v in args[2:]}


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        while True:
            kind, p = None, b""
            while True:
                head = self.rfile.read(8)
                if len(head) < 8:
                    return
                kind, p = head[0], p + self.rfile.read(struct.unpack(">H", head[2:4])[0] - 8)
                if head[1] & 0x01:
                    break
            if kind == 0x12:  # PRELOGIN：不加密
                out = bytes.fromhex("0100060001ff02")
            elif kind == 0x10:  # LOGIN7：不验证
                out = (token(0xE3, b"\x07\x05" + COLLATION + b"\x00")
                       + token(0xAD, b"\x01\x74\x00\x00\x04" + b_varchar("sqlite") + b"\x01\x00\x00\x00") + done())
            else:
                p = p[struct.unpack_from("<I", p)[0]:]  # ALL_HEADERS
                sql, args = (p.decode("utf-16le"), {}) if kind == 0x01 else rpc(p, 6)
                with lock:
                    try:
                        out = result(db.execute(sql, args))
                    except Exception as e:
                        out = error(str(e))
            for i in range(0, len(out), 4088):
                part = out[i:i + 4088]
                last = i + 4088 >= len(out)
                self.wfile.write(struct.pack(">BBHHBB", 0x04, last, len(part) + 8, 0, 1, 0) + part)


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer.daemon_threads = True
socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
