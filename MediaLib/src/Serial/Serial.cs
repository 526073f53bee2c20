/*
 * Carries packets over a serial port using one of three framings fixed at construction. Send picks
 * the encoder for the mode and writes a whole frame. Start subscribes the matching DataReceived
 * parser, which keeps its partial frame in the fields at the end of the class and hands each
 * complete payload to the receive callback. The port must be opened before Start, and Stop
 * unsubscribes the parser but leaves the port open. A write or read exception closes the port,
 * raises the disconnect callback and drops the SerialPort, after which Open and Start return
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace MediaLib.Serial
{
    /// <summary>
    /// RFC1662 sends byte-stuffed frames between flag bytes. BISYNC sends SYN SYN STX, a one-byte
    /// length, DLE-escaped data and ETX. RFC1662Long is RFC1662 framing whose payload starts with a
    /// two-byte little-endian length.
    /// </summary>
    public enum SerialMode
    {
        RFC1662,
        BISYNC,
        RFC1662Long
    }
    public class Serial : Media
    {
        /// <summary>
        /// Set to null after an I/O failure, so the null checks in Open, Close, Start and
        /// sendRFC1662 then treat the port as gone.
        /// </summary>
        public SerialPort serialPort { get; protected set; }

        /// <summary>
        /// Reads the port itself rather than the base property, so it turns false as soon as the
        /// port is closed or dropped.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return serialPort != null && serialPort.IsOpen;
            }
        }

        /// <summary>
        /// Raised on the receiving thread when an RFC1662 frame would need more than int.MaxValue
        /// bytes; that frame is discarded.
        /// </summary>
        public event EventHandler SerialBufferError;

        /// <summary>
        /// Held by the RFC1662 receive handler while it updates the shared frame-assembly fields.
        /// </summary>
        private object syncObj = new object();

        /// <summary>
        /// Configures 8 data bits, no parity and one stop bit at the given baud rate, but does not
        /// open the port. initBufSize is the starting RFC1662 receive buffer and is stored only
        /// when positive.
        /// </summary>
        public Serial(String portName, RxCallback rx, ConnectionCallback disconnect, SerialMode m = SerialMode.RFC1662, int rate = 115200, int initBufSize = 1024)
            : base(rx, disconnect)
        {
            mode = m;
            serialPort = new SerialPort();
            serialPort.PortName = portName;
            serialPort.BaudRate = rate;
            serialPort.Parity = Parity.None;
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.ErrorReceived += new SerialErrorReceivedEventHandler(SerialPortError);
            if (0 < initBufSize)
            {
                bufSize = initBufSize;
            }
            running = false;
        }

        /// <summary>
        /// An already open port counts as success; a dropped port or an exception from
        /// SerialPort.Open returns false.
        /// </summary>
        public override bool Open()
        {
            if (serialPort == null)
            {
                return false;
            }
            if (serialPort.IsOpen)
            {
                return true;
            }
            try
            {
                serialPort.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when nothing is open; an exception inside SerialPort.Close still counts as
        /// closed and returns true.
        /// </summary>
        public override bool Close()
        {
            if (serialPort == null || !serialPort.IsOpen)
            {
                return false;
            }
            // Stop clears running, so a later Open and Start subscribes the parser afresh.
            Stop();
            try
            {
                serialPort.Close();
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Needs an open port. A second call while running returns true without subscribing the
        /// same handler twice.
        /// </summary>
        public override bool Start()
        {
            if (serialPort == null || !serialPort.IsOpen)
            {
                return false;
            }
            if (running)
            {
                return true;
            }
            // Each branch resets the escape flag, index or state machine of its parser before
            // subscribing it. RFC1662 also allocates rxBuf at the current bufSize, which may have
            // grown during earlier runs.
            if (mode == SerialMode.RFC1662)
            {
                escRFC1662 = false;
                rxBuf = new byte[bufSize];
                rxIdx = 0;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serial_DataReceived);
            }
            else if (mode == SerialMode.BISYNC)
            {
                bisyncState = BisyncState.SYN1;
                rxIdx = 0;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serial_DataReceivedBISYNC);
            }
            else if (mode == SerialMode.RFC1662Long)
            {
                escRFC1662 = false;
                rxLength = 0;
                rfc1662State = RFC1662LongState.LEN1;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serial_DataReceivedRFC1662Long);
            }
            else
            {
                return false;
            }
            running = true;
            return true;
        }

        /// <summary>
        /// The port stays open; only the subscription and the running flag change.
        /// </summary>
        public override bool Stop()
        {
            if (!running)
            {
                return false;
            }
            if (mode == SerialMode.RFC1662)
            {
                // Removing a new delegate instance works because delegates with the same target
                // and method compare equal.
                serialPort.DataReceived -= new SerialDataReceivedEventHandler(serial_DataReceived);
            }
            else if (mode == SerialMode.BISYNC)
            {
                serialPort.DataReceived -= new SerialDataReceivedEventHandler(serial_DataReceivedBISYNC);
            }
            else if (mode == SerialMode.RFC1662Long)
            {
                serialPort.DataReceived -= new SerialDataReceivedEventHandler(serial_DataReceivedRFC1662Long);
            }
            running = false;
            return true;
        }


        /// <summary>
        /// Dispatches on the mode fixed at construction; each encoder returns false when its frame
        /// is not written.
        /// </summary>
        public override bool Send(byte[] data)
        {
            if (mode == SerialMode.RFC1662)
            {
                return sendRFC1662(data);
            }
            if (mode == SerialMode.BISYNC)
            {
                return sendBISYNC(data);
            }
            if (mode == SerialMode.RFC1662Long)
            {
                return sendRFC1662Long(data);
            }
            return false;
        }


		// send data with RFC1662 
        private bool sendRFC1662(byte[] data)
        {
            if (serialPort == null || !serialPort.IsOpen)
            {
                return false;
            }
            
            // In the worst case every byte is escaped into two, plus the two flags: 3 payload
            // bytes need at most 8. Only the first idx bytes are written.
            byte[] buf = new byte[(data.Length * 2) + 2];
            int idx = 0;
            
            // The opening flag sets the receiver's rxStart; the receiver ignores bytes that come
            // before it.
            buf[idx++] = (byte)RFC1662.Flag;
            for (int i = 0; i < data.Length; i++)
            {
                // Example: payload 41 7E goes out as 7E 41 7D 5E 7E, because 7E XOR 20 is 5E.
                if (data[i] == (byte)RFC1662.Esc || data[i] == (byte)RFC1662.Flag)
                {
                    buf[idx++] = (byte)RFC1662.Esc;
                    buf[idx++] = (byte)(data[i] ^ (byte)RFC1662.EscToken);
                }
                else
                {
                    buf[idx++] = data[i];
                }
            }
            buf[idx++] = (byte)RFC1662.Flag;

            try
            {
                serialPort.Write(buf, 0, idx);
                return true;
            }
            catch (Exception)
            {
                // Close runs before the port is nulled because it needs the SerialPort to
                // unsubscribe and close. Later sends then return false.
                Close();
                SendDisconnectEvent();
                serialPort = null;
                return false;
            }
        }
		// send data with BISYNC 
        private bool sendBISYNC(byte[] data)
        {
            try
            {
                // Five fixed bytes (two SYN, STX, length, ETX) plus the payload, plus one DLE for
                // each escaped byte. Example: payload 02 41 needs 9 bytes, 16 16 02 10 02 10 02 41
                // 03, because both the length 2 and the data byte 02 equal STX.
                int capa = 5 + data.Length;
                // The length travels in one byte, so payloads over 255 bytes are refused without
                // writing anything.
                if (data.Length > byte.MaxValue)
                {
                    return false;
                }
                // The length byte is escaped like data when it equals a control value, which
                // happens for payload lengths 2, 3, 16 and 22.
                if (data.Length == (byte)BisyncEsc.DLE || data.Length == (byte)BisyncEsc.ETX || data.Length == (byte)BisyncEsc.STX || data.Length == (byte)BisyncEsc.SYN)
                {
                    capa++;
                }
                capa += data.Count(b => b == (byte)BisyncEsc.DLE || b == (byte)BisyncEsc.ETX || b == (byte)BisyncEsc.STX || b == (byte)BisyncEsc.SYN);
                
                byte[] buf = new byte[capa];
                buf[0] = (byte)BisyncEsc.SYN;
                buf[1] = (byte)BisyncEsc.SYN;
                buf[2] = (byte)BisyncEsc.STX;
                int idx = 3; 
                
                if (data.Length == (byte)BisyncEsc.DLE || data.Length == (byte)BisyncEsc.ETX || data.Length == (byte)BisyncEsc.STX || data.Length == (byte)BisyncEsc.SYN)
                {
                    buf[3] = (byte)BisyncEsc.DLE;
                    idx++;
                }
                buf[idx++] = (byte)data.Length;
                for (int i = 0; i < data.Length; i++)
                {
                    byte d = data[i];
                    // A control byte in the payload is preceded by DLE and sent unchanged, unlike
                    // RFC1662, which also XORs the byte.
                    if (d == (byte)BisyncEsc.DLE || d == (byte)BisyncEsc.ETX || d == (byte)BisyncEsc.STX || d == (byte)BisyncEsc.SYN)
                    {
                        buf[idx++] = (byte)BisyncEsc.DLE;
                    }
                    buf[idx++] = d;
                }
                buf[idx++] = (byte)BisyncEsc.ETX;

                // capa equals the final idx here, so the whole array is exactly one frame.
                serialPort.Write(buf, 0, buf.Length);
            }
            catch (Exception)
            {
                Close();
                SendDisconnectEvent();
                serialPort = null;
                return false;
            }
            return true;
        }
		// send data with RFC1662Long
        private bool sendRFC1662Long(byte[] data)
        {
            // The length field has two bytes, so payloads above 65535 bytes are refused.
            if (data == null || data.Length > ushort.MaxValue)
            {
                return false;
            }

            byte[] sendData = new byte[data.Length + 2];
            // BitConverter gives four bytes. The reversal on big-endian machines puts the low byte
            // first, so the two bytes copied are the length in little-endian order. Example: a
            // 300-byte payload gets the prefix 2C 01.
            byte[] convertedDataLength = BitConverter.GetBytes(data.Length); 
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(convertedDataLength);
            }
            Array.Copy(convertedDataLength, sendData, 2);
            Array.Copy(data, 0, sendData, 2, data.Length);

            // Use RFC1662 framing to send sendData.
            return sendRFC1662(sendData);
        }

        // receive data with RFC1662
        private void serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Parses RFC1662 frames. Bytes before an opening flag are skipped, Esc marks the next
            // byte for XOR with EscToken, and a closing flag delivers the collected bytes. All
            // bytes available at this event are read at once, and a frame may span several events,
            // so the parse state lives in fields.
            int rdSize = serialPort.BytesToRead;
            byte[] buf = new byte[rdSize];
            try
            {
                serialPort.Read(buf, 0, rdSize);
            }
            catch (Exception)
            {
                Close();
                SendDisconnectEvent();
                serialPort = null;
                return;
            }
            // Held for the whole batch, so rxBuf, rxIdx and the flags are updated as one unit.
            lock(syncObj)
            {
                for (int idx = 0; idx < rdSize; idx++)
                {
                    if (escRFC1662) // The last byte is the escape symbol, and this byte is XOR at the right place.
                    {
                        // The buffer is full before the unescaped byte can be stored. bufSize is
                        // doubled, clamped near the int limit, or at int.MaxValue the frame is
                        // dropped.
                        if (rxIdx == bufSize)
                        {
                            // At the size limit the partial frame is thrown away and rxStart is
                            // cleared, so bytes are skipped until the next flag opens a new frame.
                            if (bufSize == int.MaxValue)
                            {
                                escRFC1662 = false;
                                rxStart = false;
                                rxIdx = 0;
                                OnSerialBufferError(new EventArgs());
                                continue;
                            }
                            else if (bufSize > int.MaxValue / 2)
                            {
                                bufSize = int.MaxValue;
                            }
                            else
                            {
                                bufSize *= 2;
                            }
                            Console.WriteLine("serial buffer stretch {0:d}->{1:d}", rxBuf.Length, bufSize);
                            byte[] replace = new byte[bufSize];
                            // The filled part is copied over, and the larger rxBuf stays the
                            // assembly buffer for later frames.
                            rxBuf.CopyTo(replace, 0);
                            rxBuf = replace;
                        }
                        rxBuf[rxIdx++] = (byte)(buf[idx] ^ (byte)RFC1662.EscToken);
                        escRFC1662 = false;
                    }
                    else if (buf[idx] == (byte)RFC1662.Flag)
                    {
                        // A flag with bytes collected ends the frame, and a flag with none opens
                        // one. Back-to-back flags between frames are therefore harmless, and empty
                        // frames are never delivered.
                        if (rxIdx != 0) // at the end of a packet
                        {
                            // A trimmed copy is delivered so rxBuf can be reused for the next
                            // frame.
                            byte[] data = new byte[rxIdx];
                            Array.Copy(rxBuf, data, data.Length);
                            SendReceiveEvent(data);
                            rxIdx = 0;
                            rxStart = false;
                        }
                        else // at the start of a packet
                        {
                            rxStart = true;
                        }
                    }
                    else if (rxStart)
                    {
                        if (buf[idx] == (byte)RFC1662.Esc) // The next byte is the escape symbol.
                        {
                            escRFC1662 = true;
                        }
                        else
                        {
                            // If the current buffer is full, add buffer space.
                            if (rxIdx == bufSize)
                            {
                                // Same growth and limit handling as for an escaped byte above.
                                if (bufSize == int.MaxValue)
                                {
                                    escRFC1662 = false;
                                    rxStart = false;
                                    rxIdx = 0;
                                    OnSerialBufferError(new EventArgs());
                                    continue;
                                }
                                else if (bufSize > int.MaxValue / 2)
                                {
                                    bufSize = int.MaxValue;
                                }
                                else
                                {
                                    bufSize *= 2;
                                }
                                byte[] replace = new byte[bufSize];
                                rxBuf.CopyTo(replace, 0);
                                rxBuf = replace;
                            }
                            rxBuf[rxIdx++] = buf[idx];
                        }
                    }
                }
            }
        }
		// receive data with BISYNC 
        private void serial_DataReceivedBISYNC(object sender, SerialDataReceivedEventArgs e)
        {
            // Parses BISYNC frames with a state machine kept across events: SYN SYN STX, a length
            // byte, then data until ETX. A SYN seen where a length or data byte is expected
            // restarts synchronisation as if it were the first SYN of a new frame.
            int rdLen = serialPort.BytesToRead;
            byte[] buf = new byte[rdLen];
            try
            {
                serialPort.Read(buf, 0, rdLen);
            }
            catch(Exception)
            {
                Close();
                SendDisconnectEvent();
                serialPort = null;
                return;
            }
            for (int idx = 0; idx < rdLen; idx++)
            {
				switch(bisyncState)
				{
					case BisyncState.SYN1:
						if(buf[idx] == (byte)BisyncEsc.SYN)
						{
							bisyncState = BisyncState.SYN2;
						}
						break;
					case BisyncState.SYN2:
						if(buf[idx] == (byte)BisyncEsc.SYN)
						{
							bisyncState = BisyncState.STX;
						}
						else
						{
							bisyncState = BisyncState.SYN1;
						}
						break;
					case BisyncState.STX:
						// Extra SYN bytes before STX are tolerated; any other byte restarts the
						// search for SYN SYN.
						if(buf[idx] == (byte)BisyncEsc.STX)
						{
							bisyncState = BisyncState.LEN;
						}
						else if(buf[idx] != (byte)BisyncEsc.SYN)
						{
							bisyncState = BisyncState.SYN1;
						}
						break;
					case BisyncState.LEN:
						if(buf[idx] == (byte)BisyncEsc.DLE)
						{
							bisyncState = BisyncState.LEN_DLE;
						}
						else if(buf[idx] == (byte)BisyncEsc.SYN)
						{
							bisyncState = BisyncState.SYN2;
						}
						else
						{
							// The unescaped length byte sizes a fresh rxBuf. A length of 0 gives
							// an empty array, which the following ETX delivers.
							rxIdx = 0;
							rxBuf = new byte[buf[idx]];
							bisyncState = BisyncState.DATA;
						}
						break;
					case BisyncState.LEN_DLE:
						// After DLE, the length byte is taken as is, even when it is a control
						// value.
						rxIdx = 0;
						rxBuf = new byte[buf[idx]];
						bisyncState = BisyncState.DATA;
						break;
					case BisyncState.DATA:
						if(buf[idx] == (byte)BisyncEsc.DLE)
						{
							bisyncState = BisyncState.DATA_DLE;
						}
						else if(buf[idx] == (byte)BisyncEsc.SYN)
						{
							bisyncState = BisyncState.SYN2;
						}
						else if(buf[idx] == (byte)BisyncEsc.ETX)
						{
							// Only a frame that filled exactly its declared length is delivered; a
							// shorter one is dropped. The array itself is handed over and rxBuf is
							// set to null, so the callback owns it.
							if(rxIdx == rxBuf.Length)
							{
								SendReceiveEvent(rxBuf);
							}
							rxBuf = null;
							bisyncState = BisyncState.SYN1;
						}
						else
						{
							if(rxIdx < rxBuf.Length)
							{
								rxBuf[rxIdx++] = buf[idx];
							}
							else
							{
								// More data bytes than declared means sync is lost, so the frame
								// is abandoned and the next SYN pair is awaited.
								bisyncState = BisyncState.SYN1;
							}
						}
						break;
					case BisyncState.DATA_DLE:
						// An escaped byte is stored only if room remains. Otherwise the byte
						// decides whether resynchronisation starts mid-pair or from scratch.
						if(rxIdx < rxBuf.Length)
						{
							rxBuf[rxIdx++] = buf[idx];
							bisyncState = BisyncState.DATA;
						}
						else
						{
							if(buf[idx] == (byte)BisyncEsc.SYN)
							{
								bisyncState = BisyncState.SYN2;
							}
							else
							{
								bisyncState = BisyncState.SYN1;
							}
						}
						break;
				}
			}
        }
		
        /// <summary>
        /// Unstuffs RFC1662 bytes and feeds each payload byte into a state machine that reads a
        /// two-byte little-endian length and then that many data bytes. A frame is delivered at its
        /// closing flag only if exactly the declared number of bytes arrived.
        /// </summary>
        private void serial_DataReceivedRFC1662Long(object sender, SerialDataReceivedEventArgs e)
        {
            int rdLen = serialPort.BytesToRead;
            byte[] buf = new byte[rdLen];
            try
            {
                serialPort.Read(buf, 0, rdLen);
            }
            catch (Exception)
            {
                Close();
                SendDisconnectEvent();
                serialPort = null;
                return;
            }

            for (int idx = 0; idx < buf.Length; idx++)
            {
                byte c = buf[idx];

                if (escRFC1662) // The last byte is the escape symbol, and c is XOR at the right place.
                {
                    c ^= (byte)RFC1662.EscToken;
                    escRFC1662 = false;
                }
                else if (buf[idx] == (byte)RFC1662.Flag)
                {
                    // Once rxStart is set, every later flag both closes the current frame and
                    // opens the next, so consecutive frames may share one flag.
                    if (rxStart) // at the end of a packet
                    {
                        if (rxBuf != null && rxIdx == rxBuf.Length)
                        {
                            SendReceiveEvent(rxBuf);
                        }
                    }
                    else // at the start of a packet
                    {
                        rxStart = true;
                    }
                    // The state is reset on each flag, so a short or overlong frame is discarded
                    // rather than continued.
                    rfc1662State = RFC1662LongState.LEN1;
                    rxBuf = null;
                    rxLength = 0;
                    rxIdx = 0;
                    continue;
                }
                else if (rxStart)
                {
                    if (c == (byte)RFC1662.Esc) // The next byte is the escape symbol.
                    {
                        escRFC1662 = true;
                        continue;
                    }
                }
                else
                {
                    // Bytes before the first flag are ignored.
                    continue;
                }

                switch (rfc1662State)
                {
                    case RFC1662LongState.LEN1:
                        // The low byte comes first, matching sendRFC1662Long. Example: 2C then 01
                        // gives 0x012C, that is 300 bytes.
                        rxLength = c;
                        rfc1662State = RFC1662LongState.LEN2;
                        break;
                    case RFC1662LongState.LEN2:
                        rxLength += c << 8;
                        // A declared length of 0 gives an empty array, which the next flag
                        // delivers because rxIdx already equals its length.
                        rxBuf = new byte[rxLength];
                        rfc1662State = RFC1662LongState.DATA;
                        break;
                    case RFC1662LongState.DATA:
                        // A byte beyond the declared length discards the buffer, so the frame
                        // fails the check at the closing flag. Later bytes are skipped because
                        // rxBuf stays null.
                        if (rxIdx == rxLength)
                        {
                            rxBuf = null;
                            rxIdx = 0;
                            rxLength = 0;
                        }
                        else if (rxBuf != null)
                        {
                            rxBuf[rxIdx++] = c;
                        }
                        break;
                }
            }
        }

        // Process for serial reception errors
        private void SerialPortError(object sender, SerialErrorReceivedEventArgs e)
        {
            // Line errors are reported on the console only; the port stays open and reception
            // continues.
            Console.WriteLine("serial error");
            Console.WriteLine(e.EventType);
        }
        
        
        /// <summary>
        /// Raises SerialBufferError synchronously on the thread that hit the size limit.
        /// </summary>
        protected void OnSerialBufferError(EventArgs e)
        {
            if (SerialBufferError != null)
            {
                SerialBufferError(this, e);
            }
        }
        


        /// <summary>
        /// A Flag or Esc byte in the payload is sent as Esc followed by the byte XOR EscToken, so
        /// neither value appears unescaped inside a frame.
        /// </summary>
        enum RFC1662 : byte
        {
            Flag = 0x7e,
            Esc = 0x7d,
            EscToken = 0x20
        }

        /// <summary>
        /// Any payload or length byte equal to one of these is preceded by DLE and sent unchanged.
        /// </summary>
        enum BisyncEsc : byte
        {
            STX = 0x02,
            ETX = 0x03,
            SYN = 0x16,
            DLE = 0x10
        }

        /// <summary>
        /// The fields of an RFC1662Long payload in arrival order: two length bytes, low byte first,
        /// then the data.
        /// </summary>
        enum RFC1662LongState
        {
            LEN1,
            LEN2,
            DATA,
        };
        /// <summary>
        /// SYN1 and SYN2 wait for the two SYN bytes and STX for the start byte. LEN and LEN_DLE
        /// take a plain or escaped length byte, and DATA and DATA_DLE take plain or escaped payload
        /// bytes.
        /// </summary>
        private enum BisyncState
        {
            SYN1,
            SYN2,
            STX,
            LEN,
            LEN_DLE,
            DATA,
            DATA_DLE
        };

        bool escRFC1662;/// The last byte is the escape symbol.
        /// <summary>
        /// In RFC1662 mode this is a growable buffer of bufSize reused across frames. BISYNC and
        /// RFC1662Long allocate a fresh array per frame, sized from the length field, and hand it
        /// to the callback as is.
        /// </summary>
        byte[] rxBuf;
        /// <summary>
        /// Count of payload bytes stored in rxBuf, which is also the next write position.
        /// </summary>
        int rxIdx;
        bool rxStart;// RFC1662-Received packet start flag.
        /// <summary>
        /// Current RFC1662 buffer capacity; it only grows, up to int.MaxValue, and is kept across
        /// Stop and Start.
        /// </summary>
        int bufSize;
        RFC1662LongState rfc1662State;//Received packet reception status. RFC1662Long

        int rxLength;// RFC1662Long-Number of bytes of data to receive
        BisyncState bisyncState; // BISYNC-Received packet reception status.
        SerialMode mode; 
        /// <summary>
        /// Guards Start and Stop so the handler is subscribed at most once.
        /// </summary>
        private bool running;
    }

}
