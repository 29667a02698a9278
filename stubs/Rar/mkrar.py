#!/usr/bin/env python3
"""Writes a RAR 4 archive whose files are stored (method 0x30, no compression), for the .rar test
pack of the update server stand-in: no Debian tool writes RAR (rar is non-free, 7zip/unar only read it).
usage: mkrar.py ARCHIVE.rar FOLDER   (every file under FOLDER, with its path relative to FOLDER)"""
import os, struct, sys, time, zlib

def block(kind, flags, body, data=b''):
    head = struct.pack('<BHH', kind, flags, 7 + len(body)) + body
    return struct.pack('<H', zlib.crc32(head) & 0xffff) + head + data

def dostime(t):
    t = time.localtime(t)
    return (t.tm_year - 1980) << 25 | t.tm_mon << 21 | t.tm_mday << 16 | t.tm_hour << 11 | t.tm_min << 5 | t.tm_sec // 2

archive, folder = sys.argv[1], sys.argv[2]
out = b'Rar!\x1a\x07\x00' + block(0x73, 0, b'\0' * 6)
for root, dirs, files in sorted(os.walk(folder)):
    for name in sorted(files):
        path = os.path.join(root, name)
        data = open(path, 'rb').read()
        rel = os.path.relpath(path, folder).replace('/', '\\').encode()
        # PACK_SIZE UNP_SIZE HOST_OS(2=Win32) FILE_CRC FTIME UNP_VER METHOD NAME_SIZE ATTR NAME
        body = struct.pack('<IIBIIBBHI', len(data), len(data), 2, zlib.crc32(data), dostime(os.path.getmtime(path)), 20, 0x30, len(rel), 0x20) + rel
        out += block(0x74, 0x8000, body, data)
out += block(0x7b, 0x4000, b'')
open(archive, 'wb').write(out)
