#!/usr/bin/env python3
"""Stand-in for the WELLANO LTE unit (a device this machine lacks), for gsetools to talk to.

It opens a pseudo-terminal, links its slave at the path given on the command line and serves
what the unit serves there: the boot banners and mode selection, the uShell's queries and
settings, the file upload of firmware bundles and the bootloader protocol. Its state lives in
memory and its settings change what later queries return. It prints a log of what it receives.
SIGUSR1 power-cycles it. Python 3, standard library only.

    python3 stubs/wellano_device.py /tmp/wellano-unit [--rescue] [--set KEY=VALUE ...]
"""
import argparse, os, pty, select, signal, struct, sys, time, tty, zlib

# Starting values; each may be set with --set KEY=VALUE.
DEFAULTS = dict(
    imei='356938035643809', serial=10042, hw=3, type=1,
    mcu_fw='1.20', mcu_bl='1.05', modem_fw='02.000_01.002.03_05', modem_bl='1.300',
    hs_address='home.example.net', hs_port=5000, hs_iref=1, apn='internet',
    internal_sim=1, iccid='8946000000000000001', imsi='240010000000001', pin=1234, puk=12345678,
    sim_lock=0, rsrp=55, rsrq=20, ip='100.64.0.17',
    ain1=2.5, ain2=0.75, ain1_setting='VOLT', ain2_setting='VOLT',
    din1=1, din2=0, din3=0, din1_freq=50.0, din2_freq=0.0, din3_freq=0.0, din1_pulses=1200, din2_pulses=0, din3_pulses=0,
    fw_image_version=0x01000000, bl_image_version=0x01000000)

FW, BL = 1, 2                                                   # image types of the bootloader
ACK_READY, ACK_BUSY, READY, ERROR = 4, 5, 3, 6                  # upload reply types
MODES = {'normal': 0, 'test': 1, 'rescue': 2}
VALUE_QUERIES = {                                               # queries answered with a starting value
    ':MODEM:IMEI?': 'imei', ':FS:HOMESERVER:IREF?': 'hs_iref', ':FS:HOMESERVER:PORT?': 'hs_port',
    ':FS:HOMESERVER:ADDRESS?': 'hs_address', ':FB2:APN?': 'apn', ':DEVICE:TYPE?': 'type', ':DEVICE:HW?': 'hw',
    ':DEVICE:FW:STR?': 'mcu_fw', ':DEVICE:BOOTLOADER:STR?': 'mcu_bl', ':FB1:SERIAL?': 'serial',
    ':MODEM:BOOTLOADER:STR?': 'modem_bl', ':MODEM:FW:STR?': 'modem_fw'}


class Reboot(Exception):
    pass


def log(*a):
    print(time.strftime('%H:%M:%S'), *a, flush=True)


class Unit:
    def __init__(self, link, values, rescue):
        self.v = dict(values)
        self.rescue = rescue
        self.mode = None
        self.pending = {}                                       # bundle type -> version, applied at boot
        self.pin_bank = {}
        self.attempts = 3
        self.sim_ready = False
        self.dout = [0, 0, 0, 0]
        self.aout = 0
        self.images = {}                                        # type -> [image bytes, header or None]
        for t, key in ((FW, 'fw_image_version'), (BL, 'bl_image_version')):
            image = bytes((i * 7 + t) & 0xFF for i in range(1000))
            self.images[t] = [bytearray(image), (int(self.v[key]), len(image), zlib.crc32(image))]
        self.master, slave = pty.openpty()
        tty.setraw(slave)
        self.slave = slave                                      # kept open, so the link outlives a client
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(slave), link)
        self.buf = bytearray()

    # ---- serial line ----
    def send(self, data):
        if isinstance(data, str):
            log('TX', repr(data))
            data = data.encode()
        os.write(self.master, data)

    def receive(self, timeout):
        """Waits up to timeout s for bytes; False on silence."""
        if select.select([self.master], [], [], timeout)[0]:
            self.buf += os.read(self.master, 4096)
            return True
        return False

    def line(self, timeout):
        """One text line without its ending, or None on silence."""
        end = None if timeout is None else time.time() + timeout
        while b'\n' not in self.buf:
            if not self.receive(None if end is None else max(0, end - time.time())):
                return None
        i = self.buf.index(b'\n')
        text, self.buf = bytes(self.buf[:i]), self.buf[i + 1:]
        return text.decode(errors='replace').strip()

    # ---- boot ----
    def boot(self):
        for t, version in self.pending.items():
            self.v[{1: 'mcu_fw', 2: 'mcu_bl', 3: 'modem_fw', 4: 'modem_bl'}[t]] = version
        self.pending = {}
        self.mode = None
        self.modem_restart()
        self.send('WELLANO LTE Bootloader %s\r\n' % version_string(self.header(BL)[0]))
        self.send('BL: Waiting for serial data...\r\n')
        self.buf.clear()
        if self.bootloader(1.0, 3.0):
            raise Reboot()
        if not self.intact(FW):
            self.send('Boot failed\r\n')
            self.bootloader(None, None)
            raise Reboot()
        self.buf.clear()
        self.send('Enter mode within 3 seconds:\r\n')
        mode, end = 'normal', time.time() + 3
        while self.receive(max(0, end - time.time())):
            chars = [c for c in self.buf.decode(errors='replace') if c in '04']
            self.buf.clear()
            if chars:
                mode = 'test' if chars[0] == '4' else 'normal'
                break
        if self.rescue:
            mode = 'rescue'
        self.send('Starting in %s-mode...\r\n' % mode)
        time.sleep(0.3)
        self.buf.clear()
        self.mode = mode
        self.send('uShell: Ready - %s-mode\r\n' % mode)

    # ---- bootloader ----
    def header(self, t):
        return self.images[t][1] or (0, 0, 0)

    def intact(self, t):
        image, header = self.images[t]
        return header is not None and len(image) >= header[1] and zlib.crc32(bytes(image[:header[1]])) == header[2]

    def bootloader(self, wait, silence):
        """Serves bootloader packets: True after a Reboot, False when no packet came within wait
        s, or silence s after the last. With wait None it serves for ever and answers each text
        line with the boot failure."""
        deadline = None if wait is None else time.time() + wait
        while True:
            while self.buf and self.buf[0] != 1:
                if self.buf.pop(0) == ord('\n') and wait is None:
                    self.send('Boot failed\r\n')
            if len(self.buf) >= 2 and self.buf[1] != 254:
                del self.buf[0]
                continue
            if len(self.buf) >= 3 and len(self.buf) >= self.buf[2] + 9:
                count = self.buf[2]
                frame = bytes(self.buf[:count + 9])
                if frame[-1] == 3 and struct.unpack('>I', frame[4 + count:8 + count])[0] == zlib.crc32(frame[:4 + count]):
                    del self.buf[:count + 9]
                    if self.bootloader_packet(frame[3], frame[4:4 + count]):
                        return True
                    deadline = None if silence is None else time.time() + silence
                else:
                    del self.buf[0]
                continue
            if not self.receive(None if deadline is None else max(0, deadline - time.time())):
                return False

    def bootloader_packet(self, ptype, payload):
        log('BL RX type', ptype, 'payload', payload[:16].hex())
        reply = b''
        if ptype == 1:                                          # Verify
            (blv, _, _), (fwv, _, _) = self.header(BL), self.header(FW)
            reply = struct.pack('>BIBI', self.intact(BL), blv, self.intact(FW), fwv)
        elif ptype == 2:                                        # Erase
            self.images[payload[0]] = [bytearray(), None]
            self.erased = payload[0]
            reply = payload[:1]
        elif ptype == 3:                                        # Write: 3-byte offset, data
            offset = int.from_bytes(payload[:3], 'big')
            image = self.images[self.erased][0]
            image[len(image):] = bytes(max(0, offset - len(image)))
            image[offset:offset + len(payload) - 3] = payload[3:]
            reply = payload[:3]
        elif ptype == 4:                                        # WriteHeader
            t, version, length, crc = struct.unpack('>BIII', payload[:13])
            self.images[t][1] = (version, length, crc)
            reply = payload[:1]
        self.send(bytes_frame(0x80 + ptype, reply))
        return ptype == 5                                       # Reboot

    # ---- shell ----
    def shell(self):
        while True:
            text = self.line(None)
            if text:
                log('RX', repr(text))
                self.command(text)

    def ok(self, result=None):
        self.send(('' if result is None else 'RESULT=%s\r\n' % result) + '~OK\r\n')

    def modem_restart(self):
        """The modem enters the SIM's PIN from the pin bank when the SIM is locked."""
        self.sim_ready = not int(self.v['sim_lock']) or self.pin_bank.get(self.v['iccid']) == int(self.v['pin'])

    def sim_status(self):
        if self.attempts == 0:
            return '3,SIM PUK'
        return '1,READY' if self.sim_ready else '2,SIM PIN'

    def check_pin(self, pin):
        if self.attempts > 0 and int(pin) == int(self.v['pin']):
            self.attempts = 3
            self.sim_ready = True
            return True
        self.attempts = max(0, self.attempts - 1)
        return False

    def command(self, text):
        v = self.v
        name, _, arg = text.partition(' ')
        args = arg.split(',')
        registered = self.mode == 'normal' and self.sim_ready
        queries = {
            ':MODE:CONFIGTOOL': lambda: MODES[self.mode],
            ':FB2:SIM:SELECT?': lambda: int(v['internal_sim']),
            ':FB2:SIM:PINBANK?': lambda: ','.join('%s:%s' % p for p in self.pin_bank.items()),
            ':SIM:LOCK?': lambda: int(v['sim_lock']),
            ':SIM:STATUS?': self.sim_status,
            ':SIM:ICCID?': lambda: v['iccid'],
            ':SIM:ATTEMPTSLEFT?': lambda: self.attempts,
            ':SIM:IMSI?': lambda: v['imsi'] if self.sim_ready else '',
            ':IO:AOUT1:VALUE?': lambda: self.aout,
            ':MODEM:CONNECTED?': lambda: int(registered),
            ':MODEM:CONNECTION:SIGNAL?': lambda: '%s,%s' % ((v['rsrp'], v['rsrq']) if registered else (255, 255)),
            ':HOMESERVER:CONNECTED?': lambda: int(registered and bool(v['hs_address'])),
            ':MODEM:IP?': lambda: v['ip'] if registered else '',
        }
        for query, key in VALUE_QUERIES.items():
            queries[query] = lambda key=key: v[key]
        for n in (1, 2):
            queries[':IO:AIN%d:VALUE?' % n] = lambda n=n: int(round(float(v['ain%d' % n]) * 1000000))
            queries[':FS:IO:AIN%d:SETTING?' % n] = lambda n=n: v['ain%d_setting' % n]
        for n in (1, 2, 3):
            queries[':IO:DIN%d:VALUE?' % n] = lambda n=n: int(v['din%d' % n])
            queries[':IO:DIN%d:PULSECTR?' % n] = lambda n=n: int(v['din%d_pulses' % n])
            queries[':IO:DIN%d:FREQ?' % n] = lambda n=n: int(round(float(v['din%d_freq' % n]) * 1000))
        for n in (1, 2, 3, 4):
            queries[':IO:DOUT%d:VALUE?' % n] = lambda n=n: self.dout[n - 1]
        if name in queries:
            return self.ok(queries[name]())
        if name.startswith(':IO:DOUT') and name.endswith(':VALUE'):
            self.dout[int(name[8]) - 1] = int(arg)
        elif name == ':IO:AOUT1:VALUE':
            self.aout = int(arg)
        elif name == ':FS:HOMESERVER:PORT':
            v['hs_port'] = int(arg)
        elif name == ':FS:HOMESERVER:ADDRESS':
            v['hs_address'] = arg
        elif name == ':HOMESERVER:DEFAULT' and arg == '1':
            for key in ('hs_address', 'hs_port', 'hs_iref'):
                v[key] = DEFAULTS[key]
        elif name == ':FB2:SIM:PIN':
            if int(args[1]) < 0:
                self.pin_bank.pop(args[0], None)
            else:
                self.pin_bank[args[0]] = int(args[1])
        elif name in (':SIM:LOCK', ':SIM:UNLOCK'):
            ok = self.check_pin(args[0])
            if ok:
                v['sim_lock'] = int(name == ':SIM:LOCK')
            return self.ok(int(ok))
        elif name == ':SIM:CHANGEPIN':
            ok = self.check_pin(args[0])
            if ok:
                v['pin'] = int(args[1])
            return self.ok(int(ok))
        elif name == ':SIM:PUK':
            ok = int(args[0]) == int(v['puk'])
            if ok:
                v['pin'], self.attempts, self.sim_ready = int(args[1]), 3, True
            return self.ok(int(ok))
        elif name == ':MODEM:RESTART':
            self.modem_restart()
        elif name == ':RESTART':
            self.ok()
            time.sleep(0.2)
            raise Reboot()
        elif name == ':FILE:UPLOAD':
            return self.upload()
        elif name not in (':RS485:TRANSMIT', ':FB2:SAVE'):
            log('unknown command', repr(text))
            return self.send('~ERROR\r\n')
        self.ok()

    # ---- file upload ----
    def upload_reply(self, rtype, counter):
        self.send(reply_frame(rtype, counter))

    def upload(self):
        """Takes an inf, then its data file, in frames; leaves at silence or at text."""
        self.send('Waiting for serial data...\r\n')
        parts, expected = {1: bytearray(), 2: bytearray()}, {1: 0, 2: 0}
        while True:
            while len(self.buf) < 5 or len(self.buf) < ((self.buf[3] << 8) | self.buf[4]) + 10:
                if self.buf and self.buf[0] != 1:
                    log('upload: left for text')
                    return
                if not self.receive(5.0):
                    log('upload: silence, left')
                    return
            length = ((self.buf[3] << 8) | self.buf[4]) - 2
            frame = bytes(self.buf[:length + 12])
            del self.buf[:length + 12]
            ftype, counter = frame[2], (frame[5] << 8) | frame[6]
            kind, last = ftype & 0x7F, bool(ftype & 0x80)
            if frame[1] != 254 or frame[-1] != 3 or kind not in parts or struct.unpack('>I', frame[-5:-1])[0] != zlib.crc32(frame[:-5]):
                log('upload: bad frame', frame[:8].hex())
                return self.upload_reply(ERROR, counter)
            if counter == expected[kind]:
                parts[kind] += frame[7:-5]
                expected[kind] += 1
            if kind == 1 and last:
                self.upload_reply(ACK_BUSY, counter)
                inf = dict(l.split('=', 1) for l in parts[1].decode().splitlines() if '=' in l)
                log('upload: inf', inf)
                time.sleep(0.2)
                self.upload_reply(READY, 0)
            else:
                self.upload_reply(ACK_READY, counter)
            if kind == 2 and last:
                t = int(inf['TYPE'])
                self.pending[t] = inf['VERSION'].strip()
                if t == 1:
                    self.rescue = False
                log('upload: %d data bytes of type %d, version %s after restart' % (len(parts[2]), t, self.pending[t]))
                return self.ok()


def bytes_frame(ptype, payload):
    head = bytes([1, 254, len(payload), ptype]) + payload
    return head + struct.pack('>I', zlib.crc32(head)) + b'\x03'


def reply_frame(rtype, counter):
    head = bytes([1, 254, rtype, 0, 2, counter >> 8, counter & 0xFF])
    return head + struct.pack('>I', zlib.crc32(head)) + b'\x03'


def version_string(v):
    return '.'.join(str((v >> s) & 0xFF) for s in (24, 16, 8, 0))


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('link', help='path to link the pseudo-terminal at')
    parser.add_argument('--rescue', action='store_true', help='start in rescue mode')
    parser.add_argument('--set', action='append', default=[], metavar='KEY=VALUE', help='a starting value: ' + ', '.join(DEFAULTS))
    args = parser.parse_args()
    values = dict(DEFAULTS)
    for item in args.set:
        key, _, value = item.partition('=')
        if key not in values:
            parser.error('unknown key ' + key)
        values[key] = type(DEFAULTS[key])(value)
    unit = Unit(args.link, values, args.rescue)

    def power_cycle(signum, frame):
        log('power cycle')
        raise Reboot()
    signal.signal(signal.SIGUSR1, power_cycle)
    signal.signal(signal.SIGTERM, lambda s, f: sys.exit(0))
    try:
        while True:
            try:
                unit.boot()
                unit.shell()
            except Reboot:
                pass
    finally:
        os.remove(args.link)


if __name__ == '__main__':
    main()
