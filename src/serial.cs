/*
 * Talks to the device over a serial link using a line-based command protocol. initPort opens the
 * auto-detected port. Send drains stale input and then writes a command, and the Send helpers read
 * replies through ReadLine, which is built on polling in ReadBytes. Typed replies come from
 * SendGetResultstr, which takes the text after RESULT= and waits for the ~OK line. The typed
 * helpers then range-check that text and throw NoResponseException or InvalidResponseException.
 * Any line carrying a boot or mode banner makes ReadLine throw DeviceStateException, so a device
 * restart can cut any line read short.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace velvitra
{
    // -------------------------------------------------------------------
    public class serial
    {
        private SerialPort _port;

        public serial() { }

        public bool isPortOpen()
        {
            return _port != null && _port.IsOpen;
        }

        public bool initPort()
        {
            // Closing first lets initPort be called again to reconnect. The port is dropped even
            // if no new name is found, so isPortOpen then reports false.
            closePort();
            _port = null;
            string portname = autodetectCom.GetPortName();
            if (portname != null)
            {
                // Fixed link settings: 460800 baud, 8 data bits, no parity, one stop bit.
                _port = new SerialPort(portname, 460800, Parity.None, 8, StopBits.One);
                _port.Open();
                return _port.IsOpen;
            }
            return false;
        }

        public void closePort()
        {
            try
            {
                // Exceptions from Close are swallowed, so closePort itself does not throw.
                if (_port != null && _port.IsOpen)
                    _port.Close();
            }
            catch (Exception) { }
        }

        public void DiscardInBuffer()
        {
            if (_port != null)
                _port.DiscardInBuffer();
        }

        public void Send(String cmd)
        {
            if (!isPortOpen())
                return;
            while (ReadLine(0) != null);
            // Lines already waiting were read off with zero timeout just above, so the reply read
            // next belongs to this command. A banner in that leftover input throws
            // DeviceStateException before the write.
            _port.Write(cmd);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (!isPortOpen())
                return;
            _port.Write(buffer, offset, count);
        }

        /// <summary>
        /// The timeout applies to each line, not to the whole wait, so steady unrelated output can
        /// extend it. Any gap between lines longer than timeout_ms returns false.
        /// </summary>
        public bool WaitForStr(String expectedStr, int timeout_ms)
        {
            String str;
            do
            {
                str = ReadLine(timeout_ms);
                if (str == null)
                {
                    return false;
                }
            }
            while (!str.Contains(expectedStr));

            return true;
        }

        public bool SendWaitForStr(String cmd, String expectedStr, int timeout_ms)
        {   
            Send(cmd);
            return WaitForStr(expectedStr, timeout_ms);
        }

        public String SendGetResultstr(String cmd, int timeout_ms)
        {
            // Expected reply: a line holding RESULT=value, any further lines, then a line
            // containing ~OK followed by CR LF.
            const String msg_START      = "RESULT=";
            const String msg_END        = "~OK\r\n";
            String str, result = null;
            bool start = false;
            Send(cmd);
            while (true)
            {
                str = ReadLine(timeout_ms);
                if (str == null)
                {
                    // A silent gap longer than timeout_ms aborts with NoResponseException, even
                    // after the result was already found.
                    throw new NoResponseException(String.Format("NoResponseException: TX: {0}", cmd));
                }
                else if (start)
                {
                    // Once RESULT= is seen, lines are only scanned for the terminator. This test
                    // runs on the untrimmed line, so its CR LF is still present, and a second
                    // RESULT= line is ignored.
                    if (str.Contains(msg_END))
                        return result;
                    continue;
                }
                // A line '  RESULT=42' plus CR LF trims to 'RESULT=42' and yields '42'. Text after
                // the equals sign is kept as is, so an empty value gives an empty string.
                str = str.Trim('\r', '\n', ' ');
                int index = str.IndexOf(msg_START);
                if (index < 0)
                    continue;
                if (str.Length < index + msg_START.Length)
                    continue;
                result = str.Substring(index + msg_START.Length, str.Length - index - msg_START.Length);
                start = true;
            }
        }

        public bool SendParseBool(String cmd, int timeout_ms)
        {
            UInt64 value = SendParseUint64(cmd, timeout_ms); 
            // Only 0 or 1 is accepted; 2 or more throws.
            if (value > 1) 
                throw new InvalidResponseException(String.Format("InvalidResponseException: TX: {0} RX: {1}", cmd, value.ToString()));
            return value == 1;
        }

        public UInt16 SendParseUint16(String cmd, int timeout_ms)
        { 
            UInt64 value = SendParseUint64(cmd, timeout_ms);
            if (value > UInt16.MaxValue)  
                throw new InvalidResponseException(String.Format("InvalidResponseException: TX: {0} RX: {1}", cmd, value.ToString()));
            return (UInt16)value;
        }

        public UInt32 SendParseUint32(String cmd, int timeout_ms)
        { 
            UInt64 value = SendParseUint64(cmd, timeout_ms);
            if (value > UInt32.MaxValue)  
                throw new InvalidResponseException(String.Format("InvalidResponseException: TX: {0} RX: {1}", cmd, value.ToString()));
            return (UInt32)value;
        }

        public Int32 SendParseInt32(String cmd, int timeout_ms)
        { 
            Int64 value = SendParseInt64(cmd, timeout_ms);
            // The 64-bit value is narrowed only after both bounds are checked, so 3000000000
            // throws instead of wrapping.
            if (value > Int32.MaxValue || value < Int32.MinValue)  
                throw new InvalidResponseException(String.Format("InvalidResponseException: TX: {0} RX: {1}", cmd, value.ToString()));
            return (Int32)value;
        }

        public UInt64 SendParseUint64(String cmd, int timeout_ms)
        {   
            String str = SendGetResultstr(cmd, timeout_ms);
            if (str == null)
                throw new NoResponseException(String.Format("NoResponseException: TX: {0}", cmd));
            // Text that is not an unsigned integer makes UInt64.Parse throw FormatException or
            // OverflowException.
            return UInt64.Parse(str);
        }

        public Int64 SendParseInt64(String cmd, int timeout_ms)
        {   
            String str = SendGetResultstr(cmd, timeout_ms);
            if (str == null)
                throw new NoResponseException(String.Format("NoResponseException: TX: {0}", cmd));
            return Int64.Parse(str);
        }

        public UInt64[] SendParseUint64Array(String cmd, int timeout_ms)
        {
            UInt64[] value = { };
            String str = SendGetResultstr(cmd, timeout_ms);
            if (str != null)
            {
                // A list needs at least one comma: '1,2,3' gives [1, 2, 3], while a single '5'
                // throws InvalidResponseException.
                if (str.Contains(','))
                {
                    string[] valuestr = str.Split(',');
                    if (valuestr.Length > 0)
                    {
                        value = new UInt64[valuestr.Length];
                        for (int i = 0; i < valuestr.Length; i++)
                        {
                            value[i] = UInt64.Parse(valuestr[i]);
                        }
                    }
                    else
                       throw new InvalidResponseException(String.Format("InvalidResponseException: TX: {0} RX: {1}", cmd, str));
                }
                else
                    throw new InvalidResponseException(String.Format("InvalidResponseException: TX: {0} RX: {1}", cmd, str));
            }
            return value;
        }

        public String[] SendParseStringArray(String cmd, int timeout_ms)
        { 
            String str = SendGetResultstr(cmd, timeout_ms);
            // Unlike the numeric array, a reply with no comma yields a one-element array.
            if (str != null)
                return str.Split(',');
            return null;
        }

        public void SendWaitOK(String cmd, int timeout_ms)
        {
            // Matched on the raw line, which still ends in CR LF because ReadLine stops after the
            // LF byte.
            const String msg_RESULT = "~OK\r\n";
            String str;
            Send(cmd);
            do
            {
                str = ReadLine(timeout_ms);
                if (str == null)
                {
                    throw new NoResponseException(String.Format("NoResponseException: TX: {0}", cmd));
                }
            }
            while (!str.Contains(msg_RESULT));
        }

        /// <summary>
        /// Polls one byte at a time and restarts the stopwatch on every byte. messageTimeout is
        /// therefore the longest silence allowed at any point, and characterTimeout the silence
        /// allowed once a byte has arrived. A breakOnByteCount of 0 never matches, because ind is
        /// at least 1 when it is compared.
        /// </summary>
        public byte[] ReadBytes(int messageTimeout, int characterTimeout, bool breakOnNewLine, int breakOnByteCount)
        {
            if (!isPortOpen())
                return null;
            Stopwatch watch = Stopwatch.StartNew();

            int bytelen = 4096;
            byte[] bytebuffer = new byte[bytelen];
            int ind = 0;

            while (true)
            {
                if (_port.BytesToRead > 0)
                {
                    watch.Restart();
                    if (ind < bytelen)
                    {
                        _port.Read(bytebuffer, ind++, 1);
                        if ((breakOnNewLine && bytebuffer[ind - 1] == 0x0A) || breakOnByteCount == ind)
                            break;
                    }
                    else
                    {
                        // Filling all 4096 bytes without a stop condition flushes the port input
                        // and returns null, dropping what was read.
                        _port.DiscardInBuffer();
                        return null;
                    }
                }
                else
                {
                    long elapsedMilliseconds = watch.ElapsedMilliseconds;
                    if ((ind > 0 && elapsedMilliseconds > characterTimeout) || elapsedMilliseconds > messageTimeout)
                        break;
                    // Sleeps 2 ms between empty polls; with timeouts of 0 this returns null after
                    // one short wait when nothing is pending.
                    Thread.Sleep(2);
                }
            }
            // Null means no byte arrived; otherwise only the filled part of the buffer is copied
            // out.
            if (ind == 0)
                return null;
            return bytebuffer.Take(ind).ToArray();
        }

        public String ReadLine(int timeout_ms)
        {
            byte[] bytebuffer = ReadBytes(timeout_ms, timeout_ms, true, 0);
            if (bytebuffer == null)
                return null;
            // The returned string keeps its CR LF. The banner checks below run in order, and the
            // first match decides the state thrown.
            String str = Encoding.UTF8.GetString(bytebuffer, 0, bytebuffer.Length);

            if (str.Contains("WELLANO LTE Bootloader"))
                throw new DeviceStateException(deviceState.StartingBootloader);
            if (str.Contains("Boot failed"))
                throw new DeviceStateException(deviceState.BootFailed);
            if (str.Contains("Enter mode within 3 seconds:"))
                throw new DeviceStateException(deviceState.TestModeSelection);
            // All three start-up messages map to StartingFirmware; the actual mode is only learned
            // from the later ready banner.
            if (str.Contains("Starting in test-mode..."))
                throw new DeviceStateException(deviceState.StartingFirmware);
            if (str.Contains("Starting in normal-mode..."))
                throw new DeviceStateException(deviceState.StartingFirmware);
            if (str.Contains("Starting in rescue-mode..."))
                throw new DeviceStateException(deviceState.StartingFirmware);
            if (str.Contains("uShell: Ready - test-mode"))
                throw new DeviceStateException(deviceState.TestMode);
            if (str.Contains("uShell: Ready - normal-mode"))
                throw new DeviceStateException(deviceState.NormalMode);
            if (str.Contains("uShell: Ready - rescue-mode"))
                throw new DeviceStateException(deviceState.RescueMode);
            return str;
        }
    }
}
