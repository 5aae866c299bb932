#!/usr/bin/env python3
"""Writes StreamingAssets/<categoryId>1.dat from quotes.txt, in the layout Trivia.SetupPuzzles reads.

Per quote: flag byte 3, the id's high byte (the category id), the id's low 32 bits little-endian,
a level byte, the signature and the body; a string is a byte 1, a big-endian 32-bit length and the
UTF-8 bytes. 50 zero bytes end the reader's rows. An id is categoryId << 32 plus the CRC-32 of the
body unless quotes.txt fixes it; the signature is the body's MD5 in hex.
Run: python3 StreamingAssets/tools/make.py
"""
import hashlib, os, struct, zlib
from collections import defaultdict

here = os.path.dirname(os.path.abspath(__file__))


def string(s):
    data = s.encode("utf-8")
    return b"\x01" + struct.pack(">I", len(data)) + data


def lines(body, width=20):
    """The number of lines Trivia.SetupPuzzle wraps the body into."""
    count, subtotal = 0, " "
    for word in body.split(" "):
        if len(subtotal) + len(word) >= width:
            count, subtotal = count + 1, ""
        subtotal += " " + word
    return count + 1


quotes, heights = defaultdict(list), defaultdict(float)
for line in open(os.path.join(here, "quotes.txt"), encoding="ascii"):
    if line.strip() and not line.startswith("#"):
        category, fixed, body = line.rstrip("\n").split("\t")
        assert "  " not in body and lines(body) <= 4, body
        category = int(category)
        quote_id = int(fixed) if fixed else (category << 32) + zlib.crc32(body.encode())
        assert quote_id >> 32 == category, body
        quotes[category].append((quote_id, body))
        heights[category] += lines(body) * 0.75 + 1

# GameScene scrolls the quote list between 0 and its height less 10, so a shorter list would
# spring between the two every step.
assert min(heights.values()) >= 10, heights
for category, entries in quotes.items():
    data = b""
    for quote_id, body in entries:
        data += bytes([3, quote_id >> 32]) + struct.pack("<I", quote_id & 0xFFFFFFFF) + b"\x00"
        data += string(hashlib.md5(body.encode()).hexdigest()) + string(body)
    with open(os.path.join(here, "..", "%d1.dat" % category), "wb") as f:
        f.write(data + bytes(50))
