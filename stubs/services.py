#!/usr/bin/env python3
"""Stand-in for the three servers the add-in calls, on one port of 127.0.0.1:

- licensing, POST .../api/license/redeem: always refuses the key, with the error body the add-in
  parses (reasonCode, message); it makes no key and activates nothing.
- billing, GET .../api/billing/create-checkout: creates a checkout and answers its URL on this
  server; the checkout page says it is unpaid, and nothing here marks anything paid.
- P/E volatility, GET .../peVolitility/{date}/{symbol}: statistics over the 52 weeks up to the date,
  computed from pe_history.csv beside this file.

Usage: services.py PORT
"""
import collections
import csv
import datetime
import json
import math
import os
import re
import sys
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote

BAND_WIDTH = 5.0
BAR_SLOTS = 21
HISTORY_FILE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "pe_history.csv")


def load_history(path):
    """Symbol -> [(date, pe)] in date order."""
    history = collections.defaultdict(list)
    with open(path, newline="") as handle:
        for row in csv.DictReader(line for line in handle if not line.startswith("#")):
            history[row["symbol"].upper()].append((datetime.date.fromisoformat(row["date"]), float(row["pe"])))
    for rows in history.values():
        rows.sort()
    return history


HISTORY = load_history(HISTORY_FILE)
CHECKOUTS = {}


def number(value):
    return "%.2f" % value


def pe_volatility(date_text, symbol):
    """(status, body) for one symbol over the 52 weeks up to the date."""
    rows = HISTORY.get(symbol.upper())
    if not rows:
        return 404, {"description": "Unknown stock symbol: %s." % symbol}
    try:
        day = datetime.date.fromisoformat(date_text)
    except ValueError:
        return 400, {"description": "The date must be yyyy-MM-dd, not %s." % date_text}

    window = [pe for when, pe in rows if day - datetime.timedelta(weeks=52) < when <= day]
    if not window:
        return 404, {"description": "No P/E history for %s in the 52 weeks up to %s." % (symbol.upper(), date_text)}

    current, low, high = window[-1], min(window), max(window)
    position = 0.0 if high == low else (current - low) / (high - low) * 100
    mark = round(position / 100 * (BAR_SLOTS - 1))
    percentile = sum(1 for pe in window if pe <= current) / len(window) * 100

    bands = collections.Counter(math.floor(pe / BAND_WIDTH) * BAND_WIDTH for pe in window)
    current_band = math.floor(current / BAND_WIDTH) * BAND_WIDTH
    common_band = max(bands, key=lambda band: (bands[band], -band))
    comparison = "same" if current_band == common_band else ("above" if current_band > common_band else "below")

    if percentile >= 80:
        signal, meaning = "EXPENSIVE", "higher than on %d of the %d dates" % (sum(1 for pe in window if pe < current), len(window))
    elif percentile <= 20:
        signal, meaning = "CHEAP", "lower than on %d of the %d dates" % (sum(1 for pe in window if pe > current), len(window))
    else:
        signal, meaning = "NORMAL", "within its usual range"

    return 200, {
        "stockSymbol": symbol.upper(),
        "minPe_52_week": number(low),
        "maxPe_52_week": number(high),
        "current_pe": number(current),
        "current_position_percent": number(position),
        "current_position_ascii": "[" + "".join("#" if slot == mark else "-" for slot in range(BAR_SLOTS)) + "]",
        "pe_52w_percentile": number(percentile),
        "current_pe_band_low": number(current_band),
        "current_pe_band_high": number(current_band + BAND_WIDTH),
        "days_in_current_pe_band": str(bands[current_band]),
        "days_in_current_pe_band_percent": number(bands[current_band] / len(window) * 100),
        "most_common_pe_band_low": number(common_band),
        "most_common_pe_band_high": number(common_band + BAND_WIDTH),
        "most_common_pe_band_days": str(bands[common_band]),
        "most_common_pe_band_percent": number(bands[common_band] / len(window) * 100),
        "current_band_vs_common_band": comparison,
        "pe_behavior_signal": signal,
        "pe_behavior_interpretation": "The P/E of %s is %s in the 52 weeks up to %s." % (number(current), meaning, day.isoformat()),
        "date_run": day.isoformat(),
        "dates_analyzed": str(len(window)),
    }


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if not self.path.endswith("/api/license/redeem"):
            return self.answer(404, {"message": "No such endpoint."})
        try:
            body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"null")
        except ValueError:
            body = None
        if not isinstance(body, dict) or not body.get("licenseKey"):
            return self.answer(400, {"reasonCode": "BAD_REQUEST", "message": "A licenseKey is required."})
        self.answer(422, {"reasonCode": "INVALID_LICENSE", "message": "The licence key %s is not valid." % body["licenseKey"]})

    def do_GET(self):
        path = self.path.split("?")[0]
        pe = re.search(r"/peVolitility/([^/]+)/([^/]+)$", path)
        checkout = re.fullmatch(r"/checkout/([0-9a-f]+)", path)
        if pe:
            self.answer(*pe_volatility(unquote(pe.group(1)), unquote(pe.group(2))))
        elif path.endswith("/api/billing/create-checkout"):
            checkout_id = uuid.uuid4().hex
            CHECKOUTS[checkout_id] = "unpaid"
            host, port = self.server.server_address[:2]
            self.answer(200, {"checkoutUrl": "http://%s:%d/checkout/%s" % (host, port, checkout_id)})
        elif checkout and checkout.group(1) in CHECKOUTS:
            page = "<html><body><h1>Checkout %s</h1><p>Status: %s</p></body></html>" % (checkout.group(1), CHECKOUTS[checkout.group(1)])
            self.answer(200, page, "text/html")
        else:
            self.answer(404, {"description": "No such endpoint."})

    def answer(self, status, body, content_type="application/json"):
        data = (body if isinstance(body, str) else json.dumps(body)).encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        sys.stderr.write("services.py: %s\n" % (format % args))


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
