/*
 * Upgrades the device's bootloader or firmware over a serial port from a background thread.
 * StartWorker stores the port and the two image files, then starts workerEntry, which opens the
 * port and steps a state machine until StopWorker sets the stop event. The machine waits for the
 * bootloader's banner line, asks for versions, erases, writes the image block by block, writes the
 * header, asks for a reboot and then starts over. Requests go out through sendPacket as
 * CRC-checked frames, and replies come back through portReadPacket, which feeds each byte to
 * decodePacket. All progress is posted to the form with BeginInvoke.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;

namespace velvitra
{
    public class wellanoUpgrade
    {
        /// <summary>
        /// Limits both the length byte the decoder accepts and the payload index, so a received
        /// payload never exceeds 255 bytes.
        /// </summary>
        private const byte MAXPAYLOADCOUNT = 255;

        private Thread workerThread = null;
        /// <summary>
        /// Set by StopWorker to ask the worker to end, and checked between state steps.
        /// </summary>
        private ManualResetEvent m_EventStopWorkerThread;
        /// <summary>
        /// Set by workerEntry as its last action after closing the port. StopWorker waits on it.
        /// </summary>
        private ManualResetEvent m_EventWorkerThreadStopped;
        private MainForm m_Form1;

        /// <summary>
        /// These three fields are set by StartWorker before the thread starts and are then only
        /// read by the worker.
        /// </summary>
        private SerialPort _port = null;
	    private FirmwareFile _fwfile = null;
	    private FirmwareFile _blfile = null;

        /// <summary>
        /// One value per step of workerEntry. Every abort path returns to initStartup, which waits
        /// for the device banner again.
        /// </summary>
        private enum UpdateState
        {
            initStartup = 0,
            waitingForStartup = 1,
            checkVersions = 2,
            eraseFlash = 3,
            eraseFlashWaitDone = 4,
            writeFlash = 5,
            writeHeader = 6,
            requestReboot = 7,
        }

        /// <summary>
        /// Request codes sent in the frame's type byte. A valid reply carries 0x80 plus the
        /// request's code, for example 0x81 for Verify.
        /// </summary>
        private enum pType
        {
            Verify = 1,
            Erase = 2,
            Write = 3,
            WriteHeader = 4,
            Reboot = 5,
        }

        public wellanoUpgrade(MainForm form)
            {
                m_Form1 = form;
                m_EventStopWorkerThread = new ManualResetEvent(false);
                m_EventWorkerThreadStopped = new ManualResetEvent(false);
            }

        /// <summary>
        /// Frame layout: 1, 254, the payload length, the type, the payload, a big-endian CRC-32 and
        /// a final 3. Since count is a byte, a payload is at most 255 bytes. Example: Verify with
        /// no payload is a 9-byte frame, and a full 131-byte write block is a 140-byte frame.
        /// </summary>
        private void sendPacket(byte type, byte[] payload, byte count)
        {
            byte[] bfr = new byte[count + 9];
            bfr[0] = 1;
            bfr[1] = 254;
            bfr[2] = count;
            bfr[3] = type;
            if (payload != null)
            {
                for (int i = 0; i < count; i++)
                {
                    bfr[4 + i] = payload[i];
                }
            }
            // The CRC covers the two start bytes, the length, the type and the payload, but not
            // the CRC bytes or the end byte.
            UInt32 crc = crc32.Crc32_CalcBuf(bfr, 0, 4u + count);
            bfr[4 + count] = (byte)(crc >> 24);
            bfr[5 + count] = (byte)(crc >> 16);
            bfr[6 + count] = (byte)(crc >> 8);
            bfr[7 + count] = (byte)(crc);
            bfr[8 + count] = 3;
            // Stale input is dropped before sending, so the next read sees only bytes that arrive
            // after this request.
            _port.DiscardInBuffer();
            _port.Write(bfr, 0, bfr.Length);
        }

        /// <summary>
        /// The timeout is an idle limit and not a total limit. The timer is stopped while a byte is
        /// decoded and restarted after it, so a steady stream of bytes that never completes a frame
        /// keeps the read going. Returns null if no valid frame is finished within the idle time.
        /// </summary>
        private decodedPacket portReadPacket(int timeout)
        {
            decodedPacket packet = new decodedPacket();
            packet.state = dState.SOH;

            Stopwatch timer = Stopwatch.StartNew();
            byte[] reads = new byte[1];

            do
            {
                if (_port.BytesToRead > 0)
                {
                    timer.Stop();
                    _port.Read(reads, 0, 1);
                    if (decodePacket(reads[0], packet))
                    {
                        return packet;
                    }
                    timer.Restart();
                }
                else
                {
                    Thread.Sleep(5);
                }
            } while (timer.ElapsedMilliseconds < timeout);
            return null;
        }

        /// <summary>
        /// Reads one byte at a time until '\n', which is kept in the result. The timeout is reset
        /// by every byte received. Returns null if nothing arrived or if 4096 bytes came without a
        /// newline. A partial line without '\n' is returned if the idle timeout expires first.
        /// </summary>
        private byte[] portReadLine(int timeout)
        {
            Stopwatch timer = Stopwatch.StartNew();
            byte[] bfr = new byte[4096];
            int c = 0;
            do
            {
                if (_port.BytesToRead > 0)
                {
                    timer.Restart();
                    if (c < bfr.Length)
                    {
                        _port.Read(bfr, c, 1);
                        if (bfr[c++] == '\n')
                        {
                            break;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    Thread.Sleep(5);
                }
            } while (timer.ElapsedMilliseconds < timeout);
            if (c == 0)
            {
                return null;
            }

            // Trims the buffer to the bytes actually read, so callers can decode exactly c bytes.
            Array.Resize(ref bfr, c);
            return bfr;

        }

        /// <summary>
        /// Feeds one byte into the frame decoder. Any byte that does not fit the expected field
        /// leaves nextState at SOH, which drops the frame. It returns true only on a valid ETX
        /// with a matching CRC.
        /// </summary>
        private Boolean decodePacket(byte value, decodedPacket _packet)
        {
            Boolean pReady = false;
            // Starting from SOH means any case that does not assign nextState drops the frame. The
            // SOH state itself falls to default, so only a byte 1 can leave it, through the
            // restart check below.
            dState nextState = dState.SOH;

            switch (_packet.state)
            {
                case dState.SOHINV:
                    if (value == 254)
                    { nextState = dState.PL; }

                    break;
                case dState.PL:
                    if ((value <= MAXPAYLOADCOUNT) && (value >= 0))
                    {
                        _packet.payLoadLength = value;
                        _packet.payload = new byte[value];
                        nextState = dState.TYPE;
                    }
                    break;
                case dState.TYPE:
                    _packet.type = value;
                    _packet.pIndex = 0;
                    // A zero-length payload skips the PAYLOAD state and goes straight to the first
                    // CRC byte.
                    if (_packet.payLoadLength > 0)
                    {
                        nextState = dState.PAYLOAD;
                    }
                    else
                    {
                        nextState = dState.CRC3;
                    }
                    break;
                case dState.PAYLOAD:
                    nextState = dState.PAYLOAD;
                    // The state stays PAYLOAD until pIndex reaches the announced length. The
                    // length byte was checked against MAXPAYLOADCOUNT, so the index stays inside
                    // the array.
                    if (_packet.pIndex < MAXPAYLOADCOUNT)
                    {
                        _packet.payload[_packet.pIndex++] = value;
                        if (_packet.pIndex == _packet.payLoadLength)
                        {
                            nextState = dState.CRC3;
                        }
                    }
                    break;
                case dState.CRC3:
                    // The received CRC is assembled most significant byte first, matching the
                    // order sendPacket writes.
                    _packet.pcrc = (UInt32)value << 24;
                    nextState = dState.CRC2;
                    break;
                case dState.CRC2:
                    _packet.pcrc += (UInt32)value << 16;
                    nextState = dState.CRC1;
                    break;
                case dState.CRC1:
                    _packet.pcrc += (UInt32)value << 8;
                    nextState = dState.CRC0;
                    break;
                case dState.CRC0:
                    _packet.pcrc += value;
                    nextState = dState.ETX;
                    break;
                case dState.ETX:
                    // ccrc is the running CRC seeded with 0xFFFFFFFF. It is inverted here before
                    // it is compared with the received value. The frame is accepted only if the
                    // end byte is 3 and the CRCs match.
                    if ((value == 3) && (_packet.pcrc == (_packet.ccrc ^ 0xFFFFFFFF)))
                    {
                        pReady = true;
                    }
                    break;
                default:
                    break;

            }
            /* If we detect a faulty packet frame, reset statemachine */
            if ((_packet.state != dState.ETX) && (_packet.state != dState.SOH) && (nextState == dState.SOH))
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Packet frame error\r\n",false);
            }

            _packet.state = nextState;

            // A byte 1 that ends up in the SOH state, including one that just broke a frame,
            // starts a new frame at once. The running CRC is seeded with that byte.
            if ((nextState == dState.SOH) && (value == 1))
            {
                _packet.ccrc = crc32.Crc32_CalcChar(value, 0xFFFFFFFF);
                _packet.state = dState.SOHINV;
            }
            else if (nextState <= dState.CRC3)
                _packet.ccrc = crc32.Crc32_CalcChar(value, _packet.ccrc);
            return pReady;
        }

        /// <summary>
        /// One case of the switch runs per loop pass. States that wait for a reply block inside
        /// portReadPacket, so a stop request is seen only after the current step returns. Any
        /// exception ends the loop. The port is then closed and the stopped event is set either
        /// way.
        /// </summary>
        private void workerEntry()
        {
            ByteData block;
            FirmwareFile currentFile = null;
            UInt16 blockNo = 0;
            int attempts = 0;
            decodedPacket response;
            eraseResponsePacket erp;
            UpdateState state = UpdateState.initStartup;
            Boolean doStop = false;
            try
            {
                _port.Open();
                // WaitOne also paces the loop, waiting 10 ms per step unless a stop is requested.
                while ((!doStop) && (!m_EventStopWorkerThread.WaitOne(10, true)))
                {
                    switch (state)
                    {
                        case UpdateState.initStartup:
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Waiting for device to startup (restart if device is already powered on)...\r\n", false);
                            state = UpdateState.waitingForStartup;
                            break;

                        case UpdateState.waitingForStartup:
                            // Reads lines with a 100 ms idle limit until one contains the
                            // bootloader's waiting message. Other output is ignored.
                            byte[] line = portReadLine(100);
                            if ((line != null) && Encoding.UTF8.GetString(line, 0, line.Length).Contains("BL: Waiting for serial data...\r\n"))
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "WELLANO LTE detected:\r\n", false);
                                state = UpdateState.checkVersions;
                            }
                            break;

                        case UpdateState.checkVersions:
                            sendPacket((byte)pType.Verify, null, 0);
                            response = portReadPacket(1000);
                            if (response == null)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "No response from verify-request\r\n", false);
                                state = UpdateState.initStartup;
                            }
                            else
                            {
                                // A reply of the wrong type leaves the state at checkVersions, so
                                // the next pass sends Verify again.
                                if (response.type != (0x80 + (byte)pType.Verify))
                                {
                                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Invalid packet type from verify-request\r\n", false);
                                    break;
                                }
                                verifyResponsePacket vr = new verifyResponsePacket();
                                if (!vr.decode(response.payload))
                                {
                                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Invalid packet content from verify-request.\r\n", false);
                                    state = UpdateState.initStartup;
                                    break;
                                }
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, String.Format("Bootloader: Integrity={0}, version={1}\r\n", vr.blOK ? "OK" : "ERROR", common.getVersionAsString(vr.blVersion)), false);
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, String.Format("Firmware: Integrity={0}, version={1}\r\n", vr.fwOK ? "OK" : "ERROR", common.getVersionAsString(vr.fwVersion)), false);

                                if (!vr.blOK)
                                {
                                    m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "WELLANO bootloader integrity failed, aborting...\r\n", false);
                                    state = UpdateState.initStartup;
                                }
                                else
                                {
                                    // The bootloader file wins when both files are newer. After
                                    // its update and reboot the machine returns to initStartup, so
                                    // a later pass can choose the firmware. A file is used only if
                                    // its header type matches its role and its version is greater
                                    // than the device's.
                                    if ((_blfile != null) && (_blfile.fileType == COM_FTYPE.FILETYPE_BOOTLOADER) && (vr.blVersion < _blfile.version))
                                    {
                                        m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Bootloader Update started...\r\n", false);
                                        currentFile = _blfile;
                                        state = UpdateState.eraseFlash;
                                    }
                                    else if ((_fwfile != null) && (_fwfile.fileType == COM_FTYPE.FILETYPE_FIRMWARE) && (vr.fwVersion < _fwfile.version))
                                    {
                                        m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Firmware Update started...\r\n", false);
                                        currentFile = _fwfile;
                                        state = UpdateState.eraseFlash;
                                    }
                                    else
                                    {
                                        m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "No Update needed.\r\n", false);
                                        state = UpdateState.initStartup;
                                    }
                                }
                            }
                            break;

                        case UpdateState.eraseFlash:
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "Erase flash", false);
                            // The one-byte payload tells the device which image area to erase. The
                            // reply must echo the same type.
                            sendPacket((byte)pType.Erase, new byte[] { (byte)currentFile.fileType }, 1);
                            state = UpdateState.eraseFlashWaitDone;
                            // Allows 20 reads of up to one idle second each, printing a dot per
                            // timeout.
                            attempts = 20;
                            break;

                        case UpdateState.eraseFlashWaitDone:
                            // With the post-decrement, a counter set to N allows N tries before
                            // the abort branch runs.
                            if (attempts-- <= 0)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nNo response from erase flash-request.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }
                            /*Check for response to Erase flash*/
                            response = portReadPacket(1000);
                            if (response == null)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, ".", false);
                                break;
                            }
                            if (response.type != (0x80 + (byte)pType.Erase))
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nInvalid packet type from erase flash-request.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }
                            erp = new eraseResponsePacket();
                            if (!erp.decode(response.payload))
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nInvalid packet content from flash-request.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }
                            if (erp.filetype != currentFile.fileType)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nInvalid packet content from flash-request.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "OK.\r\nWriting flash\r\n", false);
                            // The write always starts from block 0, and each block gets 3 tries.
                            blockNo = 0;
                            attempts = 3;
                            state = UpdateState.writeFlash;
                            break;

                        case UpdateState.writeFlash:
                            if (attempts-- <= 0)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nAbort, to many attempts.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }

                            //Get next block and send
                            block = currentFile.getBlock(currentFile.fileType, blockNo);
                            if (block == null)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "OK.\r\nWriting header...", false);
                                attempts = 3;
                                state = UpdateState.writeHeader;
                                break;
                            }
                            // On a timeout or a bad reply the state stays writeFlash and blockNo
                            // is unchanged, so the same block is resent.
                            sendPacket((byte)pType.Write, block.data, (byte)block.data.Length);
                            response = portReadPacket(3000);
                            if (response == null)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nNo response from write flash-request at blockNo: " + blockNo.ToString() + "\r\n", false);
                                break;
                            }
                            // The reply must echo the block's 3-byte offset. This ties each
                            // acknowledgement to the block just sent.
                            if ((response.type != (0x80 + (byte)pType.Write)) || (response.payload.Length != 3) || (response.payload[0] != block.data[0]) || (response.payload[1] != block.data[1]) || (response.payload[2] != block.data[2]))
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nInvalid response from write flash-request.\r\n", false);
                                break;
                            }
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, ".", false);
                            blockNo++;
                            // The retry counter is per block, so a long image is not aborted by
                            // scattered single failures.
                            attempts = 3;
                            break;

                        case UpdateState.writeHeader:
                            if (attempts-- <= 0)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nAbort, to many attempts.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }

                            // The header is written only after every image block has been
                            // acknowledged.
                            byte[] headerBytes = currentFile.header.toByteArray();
                            sendPacket((byte)pType.WriteHeader, headerBytes, (byte)headerBytes.Length);
                            response = portReadPacket(1000);
                            if (response == null)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nNo response from write flash-request.\r\n", false);
                                break;
                            }
                            if (response.type != (0x80 + (byte)pType.WriteHeader))
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nInvalid packet type from erase flash-request.\r\n", false);
                                break;
                            }
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "OK.\r\nRequesting reboot...", false);
                            attempts = 3;
                            state = UpdateState.requestReboot;
                            break;

                        case UpdateState.requestReboot:
                            if (attempts-- <= 0)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nAbort, to many attempts.\r\n", false);
                                state = UpdateState.initStartup;
                                break;
                            }
                            sendPacket((byte)pType.Reboot, null, 0);
                            response = portReadPacket(1000);
                            if (response == null)
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nNo response from reboot-request.\r\n", false);
                                break;
                            }
                            if (response.type != (0x80 + (byte)pType.Reboot))
                            {
                                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nInvalid packet type from reboot-request.\r\n", false);
                                break;
                            }
                            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "OK.\r\n", false);
                            // After a reboot the cycle starts again and waits for the banner.
                            state = UpdateState.initStartup;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\n" + e.Message + "\r\n", false);
            }
            try
            {
                _port.Close();
            }
            catch (Exception) 
            {
                //Must not throw if the port is already closed 
            }
            // This is set before the final printout so StopWorker can return without waiting for
            // the form.
            m_EventWorkerThreadStopped.Set();
            m_Form1.BeginInvoke(m_Form1.m_DelegateDebugPrintout, "\r\nUpgrade Stopped\r\n", true);
        }

        /// <summary>
        /// Must be called before StopWorker, which otherwise finds no thread. Both events are reset
        /// first, so a signal from an earlier run cannot stop or release this one.
        /// </summary>
        public void StartWorker(SerialPort port, FirmwareFile fwfile, FirmwareFile blfile)
        {
            _port = port;
            _fwfile = fwfile;
            _blfile = blfile;
            m_EventStopWorkerThread.Reset();
            m_EventWorkerThreadStopped.Reset();
            workerThread = new Thread(workerEntry);
            workerThread.Name = "Worker thread";
            // As a background thread it does not keep the process alive if the application exits.
            workerThread.IsBackground = true;
            workerThread.Start();
        }
        /// <summary>
        /// Blocks the caller until the worker has exited, polling every 20 ms.
        /// </summary>
        public void StopWorker()
        {
            // Signal the thread to stop.
            m_EventStopWorkerThread.Set();

            while ((workerThread != null) && (workerThread.IsAlive))
            {
                // Wait for the thread to finish.
                WaitHandle[] waitHandles = { m_EventWorkerThreadStopped };
                WaitHandle.WaitAll(waitHandles, 20, true);
                // Keeps the form's message loop running during the wait, which also processes the
                // printouts the worker posts with BeginInvoke.
                Application.DoEvents();
            }
        }
    }
}
