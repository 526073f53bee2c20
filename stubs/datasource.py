#!/usr/bin/env python3
"""Stand-in for the device that streams data to the rate meter (WindowsFormsApplication1).

A device is not rebuilt here: this only listens on 127.0.0.1 at a port and, for each
connection, sends packets in SocketWrapper's framing (4-byte little-endian length, then
the bytes) of a given size at a given pace, until the peer goes.

    python3 stubs/datasource.py [port] [packet size in bytes] [packets per second]
"""
import socket
import struct
import sys
import threading
import time


def serve(conn, size, per_second):
    packet = struct.pack("<i", size) + bytes(i % 256 for i in range(size))
    due = time.monotonic()
    try:
        while True:
            conn.sendall(packet)
            due += 1.0 / per_second
            time.sleep(max(0.0, due - time.monotonic()))
    except OSError:
        pass
    finally:
        conn.close()


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 50000
    size = int(sys.argv[2]) if len(sys.argv) > 2 else 1000
    per_second = float(sys.argv[3]) if len(sys.argv) > 3 else 100
    listener = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("127.0.0.1", port))
    listener.listen(5)
    print("sending %d-byte packets %g times a second on 127.0.0.1:%d" % (size, per_second, port), flush=True)
    while True:
        conn, _ = listener.accept()
        threading.Thread(target=serve, args=(conn, size, per_second), daemon=True).start()


if __name__ == "__main__":
    main()
