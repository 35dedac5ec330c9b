/*
 * Splits raw receive buffers into single frames and decodes each frame into updates on a
 * MasterRadio object graph: its radio list, event log, diagnostics, firmware-update pairing, and
 * the alarm-panel state kept on each radio. A caller first passes a received buffer to
 * messageBreaker, then passes each returned frame to handleMessage. handleMessage returns a radio
 * ID or a negative status code and reports side results through its ref parameters. Decoding runs
 * under the shared Utils._locker lock, so it is serialized with any other code that takes that
 * lock. The class also builds outbound panel commands: each gets a two-byte header and a CRC-16
 * from CalculaLorrevioCRC, then is copied into a clone of the LorrevioProtocol.Lorrevio template
 * packet.
 */
using Common.CommunicationEng;
using Common.CommunicationEngServer;
using Common.Logs;
using Common.MeshDB;
using Common.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;

namespace Common.Communication
{
    /// <summary>
    /// Keeps no per-frame state. Besides the two logging fields set up by the constructor and the
    /// static PGM counts, all decoding writes go into the MasterRadio passed to handleMessage and
    /// into the objects reachable from it.
    /// </summary>
    public class CodecSrv
    {
        /// <summary>
        /// Reflected CRC-16 polynomial, XORed in by CalculaLorrevioCRC whenever a 1 bit shifts out.
        /// It works together with the initial value 0xC181 set there. Changing either one changes
        /// every CRC built for outbound commands and every inner panel CRC checked in
        /// handleMessage.
        /// </summary>
        private const int CRC_POLY = 0xA001;
        
        /// <summary>
        /// Number of PGM inputs read from ReadAllInput/WriteAllInput and InputStatus frames. With
        /// four inputs, the all-inputs frame is read up to byte 18 (3 + 4*3 + 3). radio.PGM.Inputs
        /// must hold at least this many entries. The field is static and writable, so the value is
        /// shared by every instance.
        /// </summary>
        private static int NumOfInputs  = 4;
        /// <summary>
        /// Number of PGM relays read from ReadAllRelay/WriteAllRelay and RelayStatus frames. With
        /// three relays, the all-relays frame is read up to byte 14. radio.PGM.Relays must hold at
        /// least this many entries.
        /// </summary>
        private static int NumOfRelays  = 3;

        /// <summary>
        /// Turns on raw-buffer dumps from messageBreaker only when the caller asks for them and the
        /// dump folder already exists; the folder is never created here. Field initializers run
        /// before this body, so logErrorPath already holds its value when it is checked. Any
        /// exception from the directory check leaves logging off.
        /// </summary>
        public CodecSrv(bool logErr = false)
        {
            try
            {
                if (logErr && System.IO.Directory.Exists(logErrorPath))
                {
                    logErrors = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Delegates entirely to LorrevioMessage.createMessage and adds no framing of its own.
        /// </summary>
        public byte[] createMessage(uint dest, PacketType command)
        {
            return LorrevioMessage.createMessage(dest, command);
        }

        /// <summary>
        /// Registers a radio that sent traffic but is missing from master.Radios, using the
        /// automatic-name label and the default coordinates from Utils. Only IDs 1 to 999 are
        /// accepted. For 0 or 1000 and above, or when AddRadio or the lookup throws, the out
        /// parameter is null and the reason goes to the event log, so callers must expect a null
        /// radio. msg is used here only for logging.
        /// </summary>
        private void addUnknownRadio(MasterRadio master, out BaseRadio radio, uint radioID, ref byte[] msg)
        {
            try
            {
                {
                    if (radioID > 0 && radioID < 1000)
                    {
                        master.AddRadio(radioID, Resources.LabelRadioNameAddedAutomatically, Utils.GetLatNewRadio(), Utils.GetLonNewRadio(), null);
                        // Fetches the instance AddRadio just created. First throws if no radio
                        // with this ID was added, and the catch below turns that into a null out
                        // value.
                        radio = master.Radios.First(x => x.RadioID == radioID);
                        // The whole frame is logged as contiguous hex because the dashes from
                        // BitConverter are stripped; bytes 0x2A 0x00 become "2A00".
                        AppEventSource.Log.UnknowRadio(BitConverter.ToString(msg, 0, msg.Length).Replace("-", ""));
                    }
                    else
                    {
                        AppEventSource.Log.CannotAddRadio("radioID = " + radioID);
                        radio = null;
                    }
                }
            }
            catch (Exception e)
            {
                AppEventSource.Log.CannotAddRadio("addUnknownRadio " + e.Message);
                radio = null;
            }
        }

        /// <summary>
        /// Bitwise CRC-16 over the first tam bytes of inbuf, least significant bit first. Each byte
        /// is XORed into the low end of the register. Then, eight times, the register shifts right
        /// and is XORed with CRC_POLY if the bit shifted out was 1. The register starts at 0xC181
        /// and is returned without inversion; callers append its low byte, then its high byte.
        /// Example: the first shift for input byte 0x00 turns 0xC181 into 0x60C0, and since bit 0
        /// was 1 the result is 0x60C0 ^ 0xA001 = 0xC0C1.
        /// </summary>
        private static int CalculaLorrevioCRC(byte[] inbuf, int tam)
        {
            int tmp, index, crc, bit;
            crc = 0xC181;
            for (index = 0; index < tam; index++)
            {
                // The & 0xFF keeps the XOR to one byte. Only the low eight bits of the register
                // change here; the upper bits are left as they were.
                crc = crc ^ (inbuf[index] & 0xFF);
                for (bit = 0; bit < 8; bit++)
                {
                    // The pre-shift copy is needed because whether the polynomial is applied
                    // depends on the bit that the shift discards.
                    tmp = crc;
                    crc = crc >> 1;
                    if ((tmp & 0x01) == 0x01)
                        crc = crc ^ CRC_POLY;
                }
            }
            return crc;
        }

        /// <summary>
        /// Checks a frame whose panel data starts at index 4. The 36 bytes at indexes 4 to 39 are
        /// summed, and the sum modulo 256 must equal the byte at index 40. A frame shorter than 41
        /// bytes throws while being read and is reported as a failed checksum, not as an exception.
        /// Example: bytes summing to 0x1F3 give 0xF3, which must match packet[40].
        /// </summary>
        private bool VerifyChecksumParadox(byte[] packet)
        {
            try
            {
                int checksum = 0;
                for (int i = 0; i < 36; i++)
                {
                    checksum += packet[i + 4];
                }

                // Only the low byte of the sum is compared. The int accumulator cannot overflow,
                // since 36 bytes sum to at most 9180.
                byte calculatedChecksum = (byte)(checksum % 256);

                byte paradoxPacketChecksum = packet[40];

                return calculatedChecksum == paradoxPacketChecksum;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the length from data[4] and XORs that many bytes starting at data[4] itself, so
        /// the length byte is part of the checksum. The expected value is 0xFF minus the XOR and
        /// must sit at data[4 + length]. Example: data[4..7] = 03 C0 BE 82 gives 0x03 ^ 0xC0 ^ 0xBE
        /// = 0x7D, and 0xFF - 0x7D = 0x82, which matches. Any index past the end is caught and
        /// counted as a mismatch.
        /// </summary>
        private bool VerifyCheckSumJFL(byte[] data)
        {
            try
            {
                int checksum;
                int tam;
                byte calculatedChecksum;
                byte receivedChecksum;

                checksum = 0;
                tam = data[4];

                for(int i = 0; i < tam; i++)
                    checksum ^= data[i + 4];

                // checksum only ever holds XORs of bytes, so it stays within 0 to 255 and 0xFF -
                // checksum never goes negative before the byte cast.
                calculatedChecksum = (byte)(0xFF - checksum);

                receivedChecksum = data[4 + tam];

                if (receivedChecksum == calculatedChecksum)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Allocates the outbound command buffer: a fixed two-byte header 228, 4 followed by
        /// tampayload bytes, still zero, which the caller fills from index 2. A 12-byte payload
        /// gives a 14-byte array.
        /// </summary>
        public static byte[] CmdCabecalhoLorrevio(int tampayload)
        {
            byte[] radio_cmd = new byte[(tampayload)+2];
            radio_cmd[0] = (byte)228;
            radio_cmd[1] = (byte)4;
            return radio_cmd;
        }

        /// <summary>
        /// Builds and sends a panel command to one radio. Byte order: command, subcommand, a size
        /// byte, the password bytes, an 0xFF pad when the password has four characters, the
        /// optional parameters, then the CRC-16 low and high bytes. CmdCabecalhoLorrevio then puts
        /// the two-byte header in front. Nothing is sent to radio ID 0 or when no password is
        /// found. handleMessage calls this to request the second block of zone status after the
        /// first block arrives.
        /// </summary>
        private void sendLorrevioCommand(Radio radio, byte command, byte subcommand, byte? param0 = null, byte? param1 = null)
        {
            if (radio.RadioID != 0)
            {
                byte[] radio_cmd;
                // The list is built before its size and CRC are known, which is why index 2 gets a
                // placeholder that is patched later.
                List<byte> cmdlist = new List<byte>();

                cmdlist.Add(command);
                cmdlist.Add(subcommand);
                cmdlist.Add(0); // size

                string str = "";

                UtilsServer.RadioPasswd currRd = UtilsServer.RadiosPasswd.Find(x => x.radioID == radio.RadioID);

                // Password precedence: the password on radio.LorrevioCentral wins; otherwise the
                // entry for this radio ID in UtilsServer.RadiosPasswd is used. This dereferences
                // LorrevioCentral, so the radio needs one before a command can be built.
                if (radio.LorrevioCentral.Password != null)
                    str = radio.LorrevioCentral.Password;
                else
                    if (currRd.Password != null)
                    str = currRd.Password;

                // An empty result means no password is configured, and the command is dropped
                // without sending anything.
                if (str == "")
                    return;

                // addPasswordLorrevio appends the password bytes to cmdlist in place. The 0xFF pad
                // is added only for a four-character password; passwords of other lengths are sent
                // unpadded.
                UtilsServer.addPasswordLorrevio(cmdlist, str);
                if (str.Length == 4)
                {
                    cmdlist.Add(0xFF);
                }
                
                // param0 and param1 are added independently. Passing only param1 therefore puts it
                // directly after the password, in the slot param0 would otherwise take.
                if (param0.HasValue)
                    cmdlist.Add(param0 ?? 0);

                if (param1.HasValue)
                    cmdlist.Add(param1 ?? 0);

                

                // The size byte counts everything after command, subcommand and size. Example: if
                // the password step leaves five bytes and two parameters follow, the list holds 3
                // + 5 + 2 = 10 bytes and size is 7. handleMessage uses the same rule when it
                // checks a reply's CRC over 3 + msg[7] bytes.
                cmdlist[2] = (byte) (cmdlist.Count - 3);

                int crcret;
                // The CRC covers command through the last parameter, size byte included, and is
                // appended low byte first. It does not cover the 228, 4 header that is added
                // afterwards.
                crcret = CalculaLorrevioCRC(cmdlist.ToArray(), cmdlist.Count);
                cmdlist.Add((byte)(crcret & 0xFF));
                cmdlist.Add((byte)((crcret >> 8) & 0xFF));

                radio_cmd = CmdCabecalhoLorrevio(cmdlist.Count);

                // Copies the finished list behind the two header bytes, so radio_cmd is always two
                // bytes longer than cmdlist.
                Array.Copy(cmdlist.ToArray(), 0, radio_cmd, 2, cmdlist.Count);

                // Console trace of the framed command as space-separated hex; it does not change
                // what is sent.
                Console.WriteLine("Enviado Get: =================> " + BitConverter.ToString(radio_cmd).Replace("-", " "));

                // The command bytes overwrite the start of the clone's body. That body must be at
                // least radio_cmd.Length bytes long or the loop throws; any bytes past that point
                // keep whatever the clone holds.
                var packet = LorrevioProtocol.Lorrevio.Clone();

                for (int i = 0; i < radio_cmd.Length; i++)
                {
                    packet.body[i] = radio_cmd[i];
                }

                // Sends through the shared connection in UtilsServer, addressed by radio ID.
                var com = UtilsServer.com;

                com.sendMessage(radio.RadioID, packet);
            }        
        }

        /// <summary>
        /// Builds, but does not send, the clock-set command. Layout: command 134, subcommand 1,
        /// size, three fixed bytes 0, 0, 255, the timestamp as four little-endian bytes, then the
        /// CRC, all preceded by the 228, 4 header. Unlike sendLorrevioCommand it needs no radio and
        /// reads no stored password. If anything throws, an unmodified clone of the template packet
        /// is returned, so callers always get a packet.
        /// </summary>
        public PacketType packetLorrevioCommandSetHora(int timeStamp)
        {
            try
            {
                byte[] radio_cmd;
                List<byte> cmdlist = new List<byte>();

                cmdlist.Add(134);
                cmdlist.Add(1);
                cmdlist.Add(0); // size
                
                // These three bytes sit right after the size byte, in the positions where
                // sendLorrevioCommand writes the password.
                cmdlist.Add(0);
                cmdlist.Add(0);
                cmdlist.Add(255);

                int tmp = timeStamp;

                // Writes the timestamp low byte first: 0x01020304 becomes 04 03 02 01. The
                // arithmetic right shift on int does not matter, because only four bytes are
                // taken.
                for (int i = 0; i < 4; i++)
                {
                    cmdlist.Add((byte)(tmp & 0xFF));
                    tmp = tmp >> 8;
                }

                // With this fixed layout the size is always 7 (3 fixed bytes plus 4 timestamp
                // bytes). The list is then 10 bytes, 12 with the CRC, and radio_cmd is 14 bytes.
                cmdlist[2] = (byte)(cmdlist.Count - 3);

                int crcret;
                crcret = CalculaLorrevioCRC(cmdlist.ToArray(), cmdlist.Count);
                cmdlist.Add((byte)(crcret & 0xFF));
                cmdlist.Add((byte)((crcret >> 8) & 0xFF));

                radio_cmd = CmdCabecalhoLorrevio(cmdlist.Count);

                Array.Copy(cmdlist.ToArray(), 0, radio_cmd, 2, cmdlist.Count);

                Console.WriteLine("Packet SET: =================> " + BitConverter.ToString(radio_cmd).Replace("-", " "));

                var packet = LorrevioProtocol.Lorrevio.Clone();

                for (int i = 0; i < radio_cmd.Length; i++)
                {
                    packet.body[i] = radio_cmd[i];
                }

                return packet;
            }
            catch
            {
                var packet = LorrevioProtocol.Lorrevio.Clone();
                return packet;
            }
        }

        /// <summary>
        /// Cuts a receive buffer into frames by choosing a framing rule for the bytes at the
        /// current start offset. Contact ID text ends at a byte of value 20. 0xFA 0xFF event frames
        /// are 8 or 24 bytes long, depending on their fourth byte. Any other tail of five or more
        /// bytes is accepted only if a CRC over all but its last two bytes matches those two bytes.
        /// Frames are returned in order. The first unrecognized tail stops the loop and, when
        /// logging is on, the whole buffer is dumped to a randomly named file. An empty buffer
        /// gives an empty list.
        /// </summary>
        public List<byte[]> messageBreaker(byte[] fullBuffer)
        {
            List<byte[]> ret = new List<byte[]>();

            int start = 0;

            int end = 0;

            bool messageFound= false;

            while (start < fullBuffer.Length)
            {
                messageFound = false;

                // Each pass copies the unread tail so the checks below can index from 0, which
                // costs one copy of the remaining buffer per frame.
                byte[] subarray = new byte[fullBuffer.Length - start];

                Buffer.BlockCopy(fullBuffer, start, subarray, 0, fullBuffer.Length - start);
                
                // Interpreta mensagens contact id
                if ((subarray.Length >= 21) && (subarray[0] == '5' || subarray[0] == '6') && subarray[1] == '0' && subarray[2] == '0' && subarray[3] == '0')
                {
                    // Encontra o fim da mensagem
                    for (int t = 0; t < subarray.Length; t++)
                    {
                        // A byte of value 20 (0x14) ends a Contact ID frame and is kept in it,
                        // because end is that byte's index and end + 1 bytes are copied. If no
                        // such byte is found, messageFound stays false and splitting stops with
                        // the frames gathered so far.
                        if (subarray[t]  == 20)
                        {
                            // start moves past the terminator, so the next pass begins at the
                            // following frame.
                            start += t + 1;
                            
                            end = t;

                            messageFound = true;

                            break;
                        }                        
                    }
                }

                // Interpreta mensagens de eventos do painel lorrevio

                else if ((subarray.Length >= 6) && (subarray[0] == 0xFA) && (subarray[1] == 0xFF))
                {
                    // Find event size
                    if ((subarray[3] == 0x01) && (subarray.Length >= 8))
                    {
                        // Event type 0x01 frames are 8 bytes: start moves by 8 and end is index 7.
                        // Any other type byte, or too few bytes for the type's length, leaves
                        // messageFound false and ends the split.
                        start += 8;

                        end = 7;

                        messageFound = true;
                    }
                    else if ((subarray[3] == 0x02) && (subarray.Length >= 24))
                    {
                        // Type 0x02 frames are 24 bytes. They come from ID 0xFFFA, and
                        // handleMessage reads their fourth byte as a controller status marker.
                        start += 24;

                        end = 23;

                        messageFound = true;
                    }
                }
                // Interpreta mensagens de comando lorrevio
                else if ((subarray.Length >= 5) && ((subarray[2] == LorrevioProtocol.HavePGM.body[0]) || (subarray[2] == LorrevioProtocol.ResetPGM.body[0]) || (subarray[2] == LorrevioProtocol.ReadAllInput.body[0])
                          || (subarray[2] == LorrevioProtocol.ReadAllRelay.body[0]) || (subarray[2] == LorrevioProtocol.InputStatus.body[0]) || (subarray[2] == LorrevioProtocol.RelayStatus.body[0]) || (subarray[2] == LorrevioProtocol.WriteAllInput.body[0]) || (subarray[2] == LorrevioProtocol.WriteAllRelay.body[0])))
                {
                    // PGM opcodes at byte 2 are checked with LorrevioMessage.PGMSeed against the
                    // last two bytes, read low byte first (0x34 0x12 is 0x1234). The CRC runs over
                    // the whole remaining tail, so this rule succeeds only when the frame reaches
                    // the end of the buffer. It then consumes everything left, which ends the
                    // loop.
                    if (LorrevioMessage.CRC(ref subarray, (uint)(subarray.Length - 2), LorrevioMessage.PGMSeed) == subarray[subarray.Length - 2] + (subarray[subarray.Length - 1] << 8))
                    {
                        start += subarray.Length;

                        end = subarray.Length - 1;

                        messageFound = true;
                    }
                }
                else if (subarray.Length >= 5)
                {
                    // Same whole-tail CRC test with LorrevioMessage.DefaultSeed, for every other
                    // tail of five or more bytes that no earlier rule claimed.
                    if (LorrevioMessage.CRC(ref subarray, (uint)(subarray.Length - 2), LorrevioMessage.DefaultSeed) == subarray[subarray.Length - 2] + (subarray[subarray.Length - 1] << 8))
                    {
                        start += subarray.Length;

                        end = subarray.Length - 1;

                        messageFound = true;
                    }
                }
                else
                {
                    // Reached only when fewer than five bytes remain, since each longer tail falls
                    // into one of the branches above. Those leftover bytes are not returned.
                    try
                    {
                        // The dump holds the complete buffer, not just the unread tail. Any I/O
                        // error is ignored, so the frames already found are still returned.
                        if (logErrors)
                            System.IO.File.WriteAllBytes(logErrorPath + System.IO.Path.GetRandomFileName(), fullBuffer);
                    }
                    catch (Exception) { }
                    return ret;
                }
               

                // end is an index, so the copied frame length is end + 1.
                if (messageFound)
                {
                    try
                    {
                        byte[] msg = new byte[end + 1];
                        Buffer.BlockCopy(subarray, 0, msg, 0, end + 1);
                        ret.Add(msg);
                    }
                    catch (Exception)
                    {
                        // Rethrows the original exception; nothing in this method catches it.
                        throw;
                    }
                }
                else
                {
                    // A tail that started like a known frame but failed its length, terminator or
                    // CRC test ends the split. It is dropped together with every byte after it.
                    try
                    {
                        if (logErrors)
                            System.IO.File.WriteAllBytes(logErrorPath + System.IO.Path.GetRandomFileName(), fullBuffer);
                    }
                    catch (Exception) { }
                    return ret;
                }
            }
            return ret;
        }


        /// <summary>
        /// Set only by the constructor; while false, messageBreaker writes no dump files.
        /// </summary>
        private bool logErrors = false;
        /// <summary>
        /// Dump folder. The random file name is appended directly, so the trailing backslash must
        /// stay.
        /// </summary>
        private string logErrorPath = @"c:\Lorrevio\MessageLog\";

        /// <summary>
        /// Decodes one frame from messageBreaker into master. Most successful paths return the
        /// sending radio's ID. Other results: -1 when a Contact ID event caused a new radio to be
        /// added; -2 for other Contact ID events and for non-status frames from 0xFFFA; -10 for a
        /// CRC failure or any exception; -11 for an unknown data type; -20 or -21 for controller
        /// status replies. decodedMessage gets event or error text, packageIn the protocol entry
        /// name, remoteRead a radio ID to read again, and newRadio the ID of an auto-added radio.
        /// </summary>
        public int handleMessage(byte[] msg, Common.MeshDB.MasterRadio master, ref string decodedMessage, ref string packageIn, ref uint remoteRead, ref uint newRadio, ref byte[] response)
        {
            try
            {
                // Everything below runs under Utils._locker, so no other thread holding the same
                // lock changes radio lists or panel state in the middle of a decode.
                lock (Utils._locker)
                {
                    BaseRadio baseRadio = null;
                    Radio radio = null;


                    #region Handle Contact ID
                    // A Contact ID frame starts with ASCII "5000" or "6000". It is decoded by
                    // Event and always returns from this region, so the binary handling below
                    // never sees it.
                    if (((msg[0] == '5') || (msg[0] == '6')) && (msg[1] == '0' && msg[2] == '0' && msg [3] == '0') )
                    {
                        // -2 is the default result; it becomes -1 only when the event caused a new
                        // radio to be registered.
                        int result = -2;
                        Event newEvent = new Event(msg, master);
                        decodedMessage = newEvent.ToString();

                        // Auto-registration applies only to events that Event marks
                        // IsLorrevioEvent, whose Zone (used here as a radio ID) is not yet in
                        // master.Radios and lies in 1 to 999. It also requires
                        // Event.checkEventContactId to accept the frame.
                        if (newEvent.IsLorrevioEvent && master.Radios.Count(x => x.RadioID == newEvent.Zone) == 0)
                        {
                            if ( newEvent.Zone != 0 && newEvent.Zone < 1000)
                            {
                                try
                                {
                                    if (Event.checkEventContactId(newEvent, msg))
                                    {
                                        // If addUnknownRadio cannot add the radio, baseRadio is
                                        // null and the next line throws. The catch then logs the
                                        // default coordinates and returns -10 without adding the
                                        // event to master.Events.
                                        addUnknownRadio(master, out baseRadio, (uint)newEvent.Zone, ref msg);
                                        newRadio = baseRadio.RadioID;
                                        baseRadio.Account = newEvent.Account;
                                        (baseRadio as Radio).LastEventReceivedTime = System.DateTime.Now;
                                        (baseRadio as Radio).LastEventReceived = newEvent.EventCode;
                                        baseRadio.LastRadioEventReceived = newEvent.EventCode;
                                        result = -1;
                                    }
                                }
                                catch (Exception ex)
                                {

                                    AppEventSource.Log.CannotAddRadio(newEvent.ToString() + " - Default Location: " + Utils.systemSettings.NewRadioSettings.NewRadioLat + ";" + Utils.systemSettings.NewRadioSettings.NewRadioLon + " " + ex.Message);
                                    return -10;
                                }                                
                            }
                        }
                        // Runs after the possible registration above, so a radio added just now
                        // also receives the event's account.
                        if (newEvent.IsLorrevioEvent && master.Radios.Count(x => x.RadioID == newEvent.Zone) > 0)
                        {
                            master.Radios.Where(x => x.RadioID == newEvent.Zone).First().Account = newEvent.Account;
                        }

                        // Records the event on one radio. For IsLorrevioEvent the radio is found
                        // by Zone; otherwise it is found by account, taking the lowest RadioID
                        // when several radios share that account. Codes containing "E89" update
                        // the last event but not LastRadioEventReceived.
                        if (newEvent.IsLorrevioEvent)
                        {
                            Radio foundRadio = master.Radios.FirstOrDefault(x => x.RadioID == newEvent.Zone);
                            if (foundRadio != null)
                            {
                                foundRadio.LastEventReceivedTime = System.DateTime.Now;
                                foundRadio.LastEventReceived = newEvent.EventCode;
                                if (!newEvent.EventCode.Contains("E89"))
                                foundRadio.LastRadioEventReceived = newEvent.EventCode;
                            }
                        }
                        else if (master.Radios.Count(x => x.Account == newEvent.Account) > 0) 
                        {
                            Radio foundRadio = master.Radios.OrderBy(x => x.RadioID).FirstOrDefault(x => x.Account == newEvent.Account);
                            if (foundRadio != null)
                            {
                                foundRadio.LastEventReceivedTime = System.DateTime.Now;
                                foundRadio.LastEventReceived = newEvent.EventCode;
                                if (!newEvent.EventCode.Contains("E89"))
                                foundRadio.LastRadioEventReceived = newEvent.EventCode;
                            }
                        }
                        // E880 clears the firmware-update pairing on the radio and its partner and
                        // marks both OK. It always sets remoteRead to the event's Zone, even when
                        // no matching radio or partner is found.
                        if (newEvent.EventCode == "E880")
                        {
                            Radio foundRadio = master.Radios.FirstOrDefault(x => (int)x.RadioID == newEvent.Zone);
                            if (foundRadio !=null)
                            {
                                Radio secondRadio = foundRadio.firmwareToFromID;
                                if (secondRadio != null)
                                {
                                    secondRadio.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                    secondRadio.firmwareToFromID = null;
                                    foundRadio.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                    foundRadio.firmwareToFromID = null;
                                }
                            }                   
                            remoteRead = (uint) newEvent.Zone;
                        }
                        // E886 and E882 only timestamp the radio whose ID equals Zone; zones with
                        // no matching radio are ignored.
                        if (newEvent.EventCode == "E886")
                        {
                            Radio foundRadio = master.Radios.FirstOrDefault(x => (int)x.RadioID == newEvent.Zone);
                            if (foundRadio != null)
                                foundRadio.lastE886 = DateTime.Now;
                        }
                        if (newEvent.EventCode == "E882")
                        {
                            Radio foundRadio = master.Radios.FirstOrDefault(x => (int)x.RadioID == newEvent.Zone);
                            if (foundRadio != null)
                                foundRadio.lastE882 = DateTime.Now;
                        }
                        // Every Contact ID event that reaches this point is kept in master.Events,
                        // including events from unmatched accounts.
                        master.Events.Add(newEvent);
                        return result;
                    }
                    #endregion
                    #region Handle lorrevioProtocol
                    
                    // The first two bytes are the sender ID, low byte first. 0x2A 0x00 gives 42;
                    // 0xFA 0xFF gives 0xFFFA, the sender of the fixed-length event frames that
                    // messageBreaker cuts.
                    uint radioID = (uint)(msg[0] | msg[1] << 8);
                    // Byte 2 is the data type. It picks the CRC seed here and the handler further
                    // down.
                    byte info = msg[2];

                    // PGM data types are checked with PGMSeed. Every other type is checked with
                    // seed 0, except frames from 0xFFFA, which get no CRC check. A failure logs
                    // the frame as ASCII and returns -10 before any state is touched.
                    if ((info == LorrevioProtocol.HavePGM.body[0]) || (info == LorrevioProtocol.ResetPGM.body[0]) || (info == LorrevioProtocol.ReadAllInput.body[0])
                          || (info == LorrevioProtocol.ReadAllRelay.body[0]) || (info == LorrevioProtocol.InputStatus.body[0]) || (info == LorrevioProtocol.RelayStatus.body[0]) 
                          || (info == LorrevioProtocol.WriteAllInput.body[0]) || (info == LorrevioProtocol.WriteAllRelay.body[0]))
                    {
                        if (!LorrevioMessage.checkCRC(ref msg, LorrevioMessage.PGMSeed))
                        {                            
                            AppEventSource.Log.CommunicationError(Resources.ErrorMessageWithCRCError + " (PGM) " + System.Text.Encoding.ASCII.GetString(msg, 0, msg.Count()));
                            return -10;
                        }
                    }
                    else
                    {
                        if (radioID != 0xFFFA)
                        {
                            if (!LorrevioMessage.checkCRC(ref msg, 0))
                            {
                                AppEventSource.Log.CommunicationError(Resources.ErrorMessageWithCRCError + " " + System.Text.Encoding.ASCII.GetString(msg, 0, msg.Count()));
                                return -10;
                            }
                        }
                    }

                    // Frames from 0xFFFA describe the controller, not a radio, and always return
                    // here. With byte 3 = 0x02, byte 4 is a status letter. 'o' returns -21 with
                    // empty text. Any other letter returns -20; 'b', 'c', 'n' and 'e' also set a
                    // matching error text, while other letters leave decodedMessage unchanged. All
                    // other frames return -2.
                    if (radioID == 0xFFFA)
                    {
                        if ((msg[3] == 0x02) && (msg[4] != 'o'))
                        {
                            if (msg[4] == 'b')
                                decodedMessage = Resources.ControllerErrorB;
                            else if (msg[4] == 'c')
                                decodedMessage = Resources.ControllerErrorC;
                            else if (msg[4] == 'n')
                                decodedMessage = Resources.ControllerErrorN;
                            else if (msg[4] == 'e')
                                decodedMessage = Resources.ControllerErrorE;

                            return -20;
                        }
                        
                        if ((msg[3] == 0x02) && (msg[4] == 'o'))
                        {
                            decodedMessage = "";
                            return -21;
                        }
                        return -2;
                    }
                    // ID 0 is the master itself, and radio stays null. The handlers below that use
                    // radio (PGM, firmware update and panel replies) therefore need a non-zero
                    // sender; from ID 0 they end in the catch with -10.
                    if (radioID == 0)
                    {
                        baseRadio = master;
                    }
                    else
                    {
                        // An unknown sender is registered here only when its frame is a RemoteRead
                        // reply at least RemoteRead.expectedSize bytes long. Any other frame from
                        // an unregistered ID makes the First call below throw, so it ends with
                        // -10.
                        if (master.Radios.Count(x => x.RadioID == radioID) == 0)
                        {

                            // Se a mensagem foi um evento de um dispositivo lorrevio e o mesmo nao esta na lista
                            if ((msg[0] == '5' || msg[0] == '6') && (msg[1] == '0' && msg[2] == '0' && msg[3] == '0') && radioID < 1000)
                            {
                                Event newEvent = new Event(msg, master);
                                if (Event.checkEventContactId(newEvent, msg))
                                {
                                    addUnknownRadio(master, out baseRadio, radioID, ref msg);
                                    newRadio = baseRadio.RadioID;
                                }
                            }
                            else if (msg[2] == LorrevioProtocol.RemoteRead.body[0] && msg.Length >= LorrevioProtocol.RemoteRead.expectedSize)
                            {   // a radio answering Discovery's probe
                                addUnknownRadio(master, out baseRadio, radioID, ref msg);
                                newRadio = radioID;
                            }
                        }

                        // The radio is re-read from the list rather than taken from the out value.
                        // An ID that addUnknownRadio refused, such as 1000 or above, therefore
                        // also ends in the catch.
                        baseRadio = master.Radios.First(x => x.RadioID == radioID);

                        radio = baseRadio as Radio;
                    }

                    #region trataInfo
                    // Same byte as info. The chain below compares it with the first body byte of
                    // each LorrevioProtocol entry, and the first match wins.
                    byte dataType = msg[2];

                    if (dataType == LorrevioProtocol.BypassRelay.body[0])         // Bypass Relay
                    {
                        // For BypassRelay, byte 3 = 0x80 marks a pulse reply, which is reported
                        // under the PGMPulseRelay name instead.
                        if (msg[3] == 0x80)
                            packageIn = LorrevioProtocol.PGMPulseRelay.name;
                        else
                            packageIn = LorrevioProtocol.BypassRelay.name;
                    }
                    else if (dataType == LorrevioProtocol.PeriodicTest.body[0])    // Periodic Test
                    {
                        packageIn = LorrevioProtocol.PeriodicTest.name;
                    }
                    else if (dataType == LorrevioProtocol.RFChannel.body[0])       // RFChannel
                    {
                        packageIn = LorrevioProtocol.RFChannel.name;
                    }
                    else if (dataType == LorrevioProtocol.Programming.body[0])         // Programming
                    {
                        packageIn = LorrevioProtocol.Programming.name;
                    }
                    else if (dataType == LorrevioProtocol.RSSI.body[0] || dataType == LorrevioProtocol.RSSI_2.body[0])            // RSSI
                    {
                        // Both RSSI opcodes are reported under the RSSI name. The gateway ID is at
                        // bytes 3-4, low byte first; the outbound and return signal values are at
                        // 5 and 6. Frames longer than 15 bytes add a response time in milliseconds
                        // with the high byte at 13, so 0x01 0x2C gives 300 ms.
                        packageIn = LorrevioProtocol.RSSI.name;
                        var rssi = new RSSIInfo(radio);
                        rssi.GatewayID = (uint)getIntFromBytes(ref msg, 3);
                        rssi.RSSIGo = msg[5];
                        rssi.RSSIBack = msg[6];
                        if (msg.Length > 15) // new mesh
                            rssi.ResponseTime = new TimeSpan(0, 0, 0, 0, msg[14] | msg[13] << 8);
                        rssi.Received = DateTime.Now;
                        baseRadio.RSSI.Add(rssi);
                    }
                    else if (dataType == LorrevioProtocol.Noise.body[0])// Noise
                    {
                        packageIn = LorrevioProtocol.Noise.name;
                        // Noise readings are attached to the master for ID 0 and to the radio
                        // otherwise. Minimum, average and maximum are stored unconverted from
                        // bytes 3 to 5.
                        var noise = radioID == 0 ? new NoiseInfo(master) : new NoiseInfo(radio);
                        noise.NoiseMin = msg[3];
                        noise.NoiseAvg = msg[4];
                        noise.NoiseMax = msg[5];
                        noise.Received = DateTime.Now;
                        baseRadio.Noise.Add(noise);
                    }
                    else if (dataType == LorrevioProtocol.TraceRoute.body[0])
                    {
                        // The route is rebuilt on each reply. Hop IDs are 16-bit little-endian
                        // pairs starting at byte 3 and stopping before the last two bytes; a
                        // 9-byte frame yields hops from bytes 3-4 and 5-6. An unregistered hop
                        // with an ID above 1023 discards the whole route and clears RouteNew. Hop
                        // 0 and unregistered IDs up to 1023 are kept.
                        packageIn = LorrevioProtocol.TraceRoute.name;
                        baseRadio.RouteNew = true;
                        baseRadio.RouteReceived = DateTime.Now;
                        baseRadio.Route.Clear();
                        for (int k = 3; k < msg.Length - 2; k += 2)
                        {
                            var foundRadio = getIntFromBytes(ref msg, k);
                            baseRadio.Route.Add(foundRadio);
                            if (master.Radios.Count(x => x.RadioID == foundRadio) == 0 && foundRadio != 0)
                            {
                                // Trata roteadores não cadastrados
                                if (foundRadio > 1023)
                                {                                    
                                    baseRadio.RouteNew = false;
                                    baseRadio.Route.Clear();
                                    break;
                                }
                            }
                        }
                    }
                    else if (dataType == LorrevioProtocol.Diagnostic.body[0])  // Tipo de dado = Diagnostico
                    {
                        // Fixed layout: temperatures at 3-5; 3.3 V rail readings in tenths at 6-8
                        // (33 means 3.3); reset count big-endian at 9-10; power-on and watchdog
                        // counts little-endian at 11-12 and 13-14; flags at 15. Then come 32-bit
                        // big-endian uptime and reset time, battery at 24-25, master status at 26,
                        // line voltage at 27, two 32-bit counters at 28 and 32, and four
                        // big-endian levels up to byte 43.
                        packageIn = LorrevioProtocol.Diagnostic.name;
                        baseRadio.DiagnosticReceived = DateTime.Now;
                        baseRadio.TemperatureMin = msg[3];
                        baseRadio.Temperature = msg[4];
                        baseRadio.TemperatureMax = msg[5];
                        baseRadio.V3v3Min = (float)msg[6] / 10;
                        baseRadio.V3v3Avg = (float)msg[7] / 10;
                        baseRadio.V3v3Max = (float)msg[8] / 10;
                        // getIntFromBytesRev reads high byte first and getIntFromBytes low byte
                        // first. This frame mixes both orders, so each field must keep the reader
                        // it uses.
                        baseRadio.ResetCount = getIntFromBytesRev(ref msg, 9);
                        baseRadio.PorCount = getIntFromBytes(ref msg, 11);
                        baseRadio.WDCount = getIntFromBytes(ref msg, 13);
                        baseRadio.StatusFlags = msg[15];
                        int total;
                        total = 0;
                        // Four bytes are folded high byte first into a count of seconds, which is
                        // then split into days, hours, minutes and seconds. Example: 90061 gives 1
                        // day, 1 h, 1 min, 1 s.
                        for (int i = 0; i < 4; i++)
                            total = total * 256 + msg[16 + i];
                        baseRadio.Uptime = new TimeSpan(total / 86400, (total / 3600) % 24, (total / 60) % 60, total % 60);
                        total = 0;
                        for (int i = 0; i < 4; i++)
                            total = total * 256 + msg[20 + i];
                        baseRadio.ResetTime = new TimeSpan(total / 86400, (total / 3600) % 24, (total / 60) % 60, total % 60);
                        baseRadio.Battery = getIntFromBytes(ref msg, 24);
                        baseRadio.MasterStatus = msg[26];
                        baseRadio.VoltageLine = msg[27];
                        total = 0;
                        for (int i = 0; i < 4; i++)
                            total = total * 256 + msg[28 + i];
                        baseRadio.OKEvents = total;
                        total = 0;
                        for (int i = 0; i < 4; i++)
                            total = total * 256 + msg[32 + i];
                        baseRadio.CIDLQ = total;
                        baseRadio.L1Level = getIntFromBytesRev(ref msg, 36);
                        baseRadio.L2Level = getIntFromBytesRev(ref msg, 38);
                        baseRadio.L1Max = getIntFromBytesRev(ref msg, 40);
                        baseRadio.L2Max = getIntFromBytesRev(ref msg, 42);
                        // StatusRadio1 and StatusRadio2 take the same bytes 15 and 26 already
                        // stored as StatusFlags and MasterStatus.
                        baseRadio.StatusRadio1 = msg[15];
                        baseRadio.StatusRadio2 = msg[26];
                        
                        // Battery voltages in tenths are present only in frames longer than 47
                        // bytes whose byte 44 is 0x55. Otherwise they are zeroed, so a frame
                        // without them does not leave earlier readings in place.
                        if (msg.Length > 47 && msg[44] == 0x55)
                        {
                            baseRadio.VoltageBatMin = msg[45] / 10.0f;
                            baseRadio.VoltageBat = msg[46] / 10.0f;
                            baseRadio.VoltageBatMax = msg[47] / 10.0f;
                        }
                        else
                        {
                            baseRadio.VoltageBatMin = 0;
                            baseRadio.VoltageBat = 0;
                            baseRadio.VoltageBatMax = 0;
                        }
                        

                        // For the master only, every decoded field is written to the event log as
                        // one semicolon-separated line in this order.
                        if (radioID == 0)
                            Common.Logs.AppEventSource.Log.MasterInfo(packageIn + ";" + baseRadio.TemperatureMin + ";" + baseRadio.Temperature + ";" + baseRadio.TemperatureMax + ";" + baseRadio.V3v3Min + ";" + baseRadio.V3v3Avg + ";" + baseRadio.V3v3Max + ";" + baseRadio.ResetCount + ";" + baseRadio.PorCount + ";" + baseRadio.WDCount + ";" + baseRadio.StatusFlags + ";" + baseRadio.Uptime + ";" + baseRadio.ResetTime + ";" + baseRadio.Battery + ";" + baseRadio.MasterStatus + ";" + baseRadio.VoltageLine + ";" + baseRadio.OKEvents + ";" + baseRadio.CIDLQ + ";" + baseRadio.L1Level + ";" + baseRadio.L2Level + ";" + baseRadio.L1Max + ";" + baseRadio.L2Max + ";" + baseRadio.StatusRadio1 + ";" + baseRadio.StatusRadio2 + ";" + baseRadio.VoltageBatMin + ";" + baseRadio.VoltageBat + ";" + baseRadio.VoltageBatMax);
                    
                    }
                    else if (dataType == LorrevioProtocol.PartitionClientCode.body[0])     // Client Code / Particao
                    {
                        // Keypad characters in partition codes are normalized: '*' becomes 'B' and
                        // '#' becomes 'C'. Master bytes "12*#" at 4-7 are stored as "12BC".
                        packageIn = LorrevioProtocol.PartitionClientCode.name;
                        if (radioID == 0)   // Master
                        {
                            byte[] partit = new byte[4];
                            partit[0] = msg[4];
                            partit[1] = msg[5];
                            partit[2] = msg[6];
                            partit[3] = msg[7];
                            for(int i = 0; i < 4; i++)
                            {
                                if (partit[i] == '*')
                                    partit[i] = (byte)'B';
                                if (partit[i] == '#')
                                    partit[i] = (byte)'C';
                            }
                            master.MasterPartition = Encoding.UTF8.GetString(partit, 0, partit.Length);

                        }
                        else
                        {
                            // Message Type
                            // Code 1
                            // Code 2
                            // Partition
                            radio.LastPartitionUpdateReceived = DateTime.Now;
                            // Nine partition codes are read at a five-byte stride starting at byte
                            // 4 (4-7, 9-12, up to 44-47). A code whose first byte is 0 is stored
                            // as null. The list is replaced on every reply. The buffer part is
                            // reused, so each code is turned into a string before the next
                            // iteration overwrites it.
                            byte[] part = new byte[4];
                            radio.ClientCodePartitions = new List<ClientCodePartition>();
                            for (int i = 0; i < 9; i++)
                            {
                                
                                if ((baseRadio.RadioID == 0) && (i > 0))
                                {
                                    break;
                                }
                                part[0] = msg[4 + (i * 5)];
                                part[1] = msg[5 + (i * 5)];
                                part[2] = msg[6 + (i * 5)];
                                part[3] = msg[7 + (i * 5)];
                                // * -> B
                                // # -> C
                                for (int j = 0; j < 4; j++)
                                {
                                    if (part[j] == '*')
                                        part[j] = (byte)'B';
                                    if (part[j] == '#')
                                        part[j] = (byte)'C';
                                }
                                if (part[0] == 0)
                                {
                                    radio.ClientCodePartitions.Add(new ClientCodePartition(i, null, false, radio));
                                }
                                else
                                {
                                    radio.ClientCodePartitions.Add(new ClientCodePartition(i, Encoding.UTF8.GetString(part, 0, part.Length), false, radio));
                                }
                            }
                            // Byte 49 selects how the rest is read. 0x55 carries communication
                            // mode and partition, with fixed event codes 130 and 401. 0x56 and
                            // above also carry both event codes. Smaller values fall back to mode
                            // 1 and partition 0.
                            radio.ClientCodeLastMessageType = msg[49];
                            if (msg[49] == 0x55)        // Default Message
                            {
                                // A communication byte of 0 is treated as mode 1.
                                radio.Communication = (msg[54] == 0 ? 1 : msg[54]);
                                radio.ClientEventCodes.Clear();
                                if (radio.ClientEventCodes.Count() == 0)
                                {
                                    radio.ClientEventCodes.Add(new ClientEventCode(1, 130, false, radio));
                                    radio.ClientEventCodes.Add(new ClientEventCode(2, 401, true, radio));
                                }
                                // Partition numbers above 8 fall back to 0. This keeps the value
                                // within 0 to 8, the range of i used to build
                                // ClientCodePartitions, which the First lookup below relies on to
                                // find an entry.
                                if (msg[55] > 8)
                                    radio.RadioPartition = 0;
                                else
                                    radio.RadioPartition = msg[55];
                                // Flags the partition that carries the radio's own events.
                                radio.ClientCodePartitions.Where(x => x.PartitionID == radio.RadioPartition).First().EventsRadio = true;
                                radio.ClientCodePartEvent1 = 130;
                                radio.ClientCodePartEvent2 = 401;
                                radio.ClientCodePartEvent1Inverted = true;
                                radio.ClientCodePartEvent2Inverted = false;
 
                            }
                            else if (msg[49] >= 0x56)  // Mensagem DE 86 - 91
                            {
                                radio.Communication = (msg[54] == 0 ? 1 : msg[54]);
                                radio.ClientEventCodes.Clear();
                                if (radio.ClientEventCodes.Count() == 0)
                                {
                                    // Each event code is 15 bits, low byte first, and the top bit
                                    // of the high byte is the inverted flag; 0x82 0x80 gives code
                                    // 130 with inverted true. Event 1 comes from bytes 52-53 and
                                    // event 2 from bytes 50-51.
                                    radio.ClientEventCodes.Add(new ClientEventCode(1, msg[52] + ((msg[53] & 0x7F) * 256), ((msg[53] & 0x80) > 0), radio));
                                    radio.ClientEventCodes.Add(new ClientEventCode(2, msg[50] + ((msg[51] & 0x7F) * 256), ((msg[51] & 0x80) > 0), radio));
                                }
                                if (msg[55] > 8)
                                    radio.RadioPartition = 0;
                                else
                                    radio.RadioPartition = msg[55];
                                radio.ClientCodePartitions.Where(x => x.PartitionID == radio.RadioPartition).First().EventsRadio = true;
                            }
                            else    // Mesh version or not update, default seeting
                            {
                                radio.Communication = 1;
                                radio.RadioPartition = 0;
                                radio.ClientCodePartitions.Where(x => x.PartitionID == radio.RadioPartition).First().EventsRadio = true;
                            }
                        }
                    }
                    else if (((dataType == LorrevioProtocol.LocalRead.body[0]) || (dataType == LorrevioProtocol.RemoteRead.body[0])) && !(msg.Length < Math.Min(LorrevioProtocol.LocalRead.expectedSize, LorrevioProtocol.RemoteRead.expectedSize)))    // Local / Remote Read
                    {
                        // LocalRead and RemoteRead share one layout, and the length guard above
                        // accepts frames at least as long as the smaller of their expected sizes.
                        // Hardware version is byte 9, refined to the v141 or v211 variant when
                        // byte 30 is 1. Firmware version is byte 17 and revision is byte 11.
                        packageIn = ((dataType == LorrevioProtocol.LocalRead.body[0]) ? LorrevioProtocol.LocalRead.name : LorrevioProtocol.RemoteRead.name);
                        baseRadio.VersionHW = msg[9];
                        if (baseRadio.VersionHW == HWVersions.v14)
                        {
                            if (msg[30] == 1)
                            {
                                baseRadio.VersionHW = HWVersions.v141;
                            }
                        }
                        if (baseRadio.VersionHW == HWVersions.v21)
                        {
                            if (msg[30] == 1)
                            {
                                baseRadio.VersionHW = HWVersions.v211;
                            }
                        }
                        baseRadio.VersionFW = msg[17];
                        baseRadio.RevisionFW = msg[11];
                        
                        // When a radio reports firmware newer than the master's recorded
                        // lastVersion, or the same version with a different revision, both
                        // recorded values on the master are reset to -1.
                        if (baseRadio is Radio)
                        {
                            if ((baseRadio.VersionFW > (baseRadio as Radio).MasterRd.lastVersion) ||
                                ((baseRadio.VersionFW == (baseRadio as Radio).MasterRd.lastVersion) && (baseRadio.RevisionFW != (baseRadio as Radio).MasterRd.lastRevision)))
                            {
                                (baseRadio as Radio).MasterRd.lastRevision = -1;
                                (baseRadio as Radio).MasterRd.lastVersion = -1;
                            }
                        }

                        
                        // Bit 0 of byte 21 is the low-voltage suspend flag; byte 12 is the RF
                        // channel.
                        baseRadio.SuspendWithLowVoltage = (msg[21] & 1) > 0;        // Log
                        baseRadio.Channel = msg[12];
                        // Master-only fields: speed is 3 minus the low seven bits of byte 15 (0x81
                        // gives 2), the baud code is byte 16, and the protocol is byte 10.
                        if (radioID == 0)
                        {
                            (baseRadio as MasterRadio).Speed = 3 - (msg[15] & 0x7F);
                            (baseRadio as MasterRadio).SerialBaud = msg[16];
                            (baseRadio as MasterRadio).Protocol = msg[10];
                            (baseRadio as MasterRadio).PeriodicTest = (uint)getIntFromBytesRev(ref msg, 20);
                            // The periodic test value is big-endian at bytes 20-21 and capped at
                            // 999. The command event setting at byte 13 is capped at 2.
                            if ((baseRadio as MasterRadio).PeriodicTest > 999) (baseRadio as MasterRadio).PeriodicTest = 999;
                            (baseRadio as MasterRadio).CommandEvent = msg[13];
                            if ((baseRadio as MasterRadio).CommandEvent > 2) (baseRadio as MasterRadio).CommandEvent = 2;
                            // The keep-alive version's position depends on firmware byte 17. At
                            // 107 it is byte 40 for hardware below 18 with revision 0, and byte 28
                            // otherwise. From 108 up it is byte 28; below 107 it is 0. The E810
                            // and E812 flags (bits 0 and 2 of byte 3) are decoded only for
                            // firmware 109 to 199, or 108 with revision 3 or more; otherwise they
                            // are null.
                            if (msg[17] == 107)
                            {
                                // Versões 3.67 e inferiores o byte está em outra posição
                                if (baseRadio.VersionHW < 18 && baseRadio.RevisionFW == 0)
                                    (baseRadio as MasterRadio).KeepAliveVersion = msg[40];
                                else
                                    (baseRadio as MasterRadio).KeepAliveVersion = msg[28];
                            }
                            else if (msg[17] >= 108)
                            {
                                (baseRadio as MasterRadio).KeepAliveVersion = msg[28];
                                if ((msg[17] < 200) && ((msg[17] >= 109) || ((msg[17] == 108) && (msg[11] >= 3))))
                                {
                                    (baseRadio as MasterRadio).E810Enabled = Convert.ToBoolean(msg[3] & 0x01);
                                    (baseRadio as MasterRadio).E812Enabled = Convert.ToBoolean(msg[3] & 0x04);
                                }
                                else
                                {
                                    (baseRadio as MasterRadio).E810Enabled = null;
                                    (baseRadio as MasterRadio).E812Enabled = null;
                                }
                            }
                            else
                                (baseRadio as MasterRadio).KeepAliveVersion = 0;
                        }
                        else
                        {
                            // Radios with firmware 3 or later carry the communication mode at byte
                            // 26 (0 read as 1) and the partition at byte 27. Older radios get mode
                            // 1 and partition 0.
                            if (baseRadio.VersionFW >= 3)
                            {
                                radio.Communication = (msg[26] == 0 ? 1 : msg[26]);
                                radio.RadioPartition = msg[27];
                            }
                            else
                            {
                                radio.Communication = 1;
                                radio.RadioPartition = 0;
                            }
                        }
                        // The four serial number bytes 5 to 8 are stored separately, byte 18 is
                        // the memory bank, and LastRead marks when this reply arrived.
                        baseRadio.byteSerialNumber0 = msg[5];
                        baseRadio.byteSerialNumber1 = msg[6];
                        baseRadio.byteSerialNumber2 = msg[7];
                        baseRadio.byteSerialNumber3 = msg[8];
                        baseRadio.MemoryBank = msg[18];
                        baseRadio.LastRead = DateTime.Now;

                        // For the master only, the read-back settings are logged as one
                        // semicolon-separated line.
                        if (radioID == 0)
                            Common.Logs.AppEventSource.Log.MasterInfo(packageIn + ";" + baseRadio.VersionFW + ";" + baseRadio.VersionHW + ";" + baseRadio.RevisionFW + ";" + baseRadio.SuspendWithLowVoltage + ";" + baseRadio.Channel + ";" + (baseRadio as MasterRadio).Speed + ";" + (baseRadio as MasterRadio).SerialBaud + ";" + (baseRadio as MasterRadio).Protocol + ";" + (baseRadio as MasterRadio).PeriodicTest + ";" + (baseRadio as MasterRadio).CommandEvent + ";" + (baseRadio as MasterRadio).KeepAliveVersion + ";" + (baseRadio as MasterRadio).E810Enabled + ";" + (baseRadio as MasterRadio).E812Enabled + ";" + (baseRadio as MasterRadio).VersionFW + ";" + (baseRadio as MasterRadio).VersionFW + ";" + (baseRadio as MasterRadio).VersionFW + ";" + baseRadio.MemoryBank + ";" + baseRadio.LastRead + ";" + baseRadio.SerialNumber);
                    }
                    else if (dataType == LorrevioProtocol.HavePGM.body[0])     // Have PGM
                    {
                        // PGM state is created on first use. The same byte 3 is stored as both the
                        // PGM hardware and firmware version.
                        if (radio.PGM == null) radio.PGM = new RadioPGM();
                        packageIn = LorrevioProtocol.HavePGM.name;
                        radio.PGM.PGMVersionHW = msg[3];
                        radio.PGM.PGMVersionFW = msg[3];
                        radio.LastPGMEventReceived = System.DateTime.Now;
                    }
                    else if (dataType == LorrevioProtocol.ReadAllInput.body[0] || dataType == LorrevioProtocol.WriteAllInput.body[0])   // Read / Write All Inputs
                    {
                        // Each input takes four bytes starting at byte 3: the event, then the
                        // zone, both low byte first. Input 1 therefore uses bytes 7-8 and 9-10.
                        if (radio.PGM == null) radio.PGM = new RadioPGM();
                        packageIn = (dataType == LorrevioProtocol.ReadAllInput.body[0] ? LorrevioProtocol.ReadAllInput.name : LorrevioProtocol.WriteAllInput.name);
                        for (int i = 0; i < NumOfInputs; i++)
                        {
                            radio.PGM.Inputs[i].Event = (uint)getIntFromBytes(ref msg, 3 + (4 * i));
                            radio.PGM.Inputs[i].Zone = (uint)getIntFromBytes(ref msg, 5 + (4 * i));
                        }
                        radio.LastPGMEventReceived = System.DateTime.Now;
                    }
                    else if (dataType == LorrevioProtocol.ReadAllRelay.body[0] || dataType == LorrevioProtocol.WriteAllRelay.body[0])  // Read / Write All Relay
                    {
                        // Relays use the same four-byte stride from byte 3 as the inputs, for
                        // NumOfRelays entries.
                        if (radio.PGM == null) radio.PGM = new RadioPGM();
                        packageIn = (dataType == LorrevioProtocol.ReadAllRelay.body[0] ? LorrevioProtocol.ReadAllRelay.name : LorrevioProtocol.WriteAllRelay.name);
                        for (int i = 0; i < NumOfRelays; i++)
                        {
                            radio.PGM.Relays[i].Event = (uint)getIntFromBytes(ref msg, 3 + (4 * i));
                            radio.PGM.Relays[i].Zone = (uint)getIntFromBytes(ref msg, 5 + (4 * i));
                        }
                        radio.LastPGMEventReceived = System.DateTime.Now;
                    }
                    else if (dataType == LorrevioProtocol.InputStatus.body[0])     // Input Status
                    {
                        if (radio.PGM == null) radio.PGM = new RadioPGM();
                        packageIn = LorrevioProtocol.InputStatus.name;
                        for (int i = 0; i < NumOfInputs; i++)
                        {
                            // An input counts as triggered only when its low nibble is exactly 1.
                            // Nibble 1 gives ToBoolean(0) = false, negated to true; nibble 0 gives
                            // ToBoolean(-1) = true, negated to false.
                            radio.PGM.Inputs[i].isTriggered = !Convert.ToBoolean((msg[3 + i] & 0x0F) - 1);
                        }
                        radio.LastPGMEventReceived = System.DateTime.Now;
                    }
                    else if (dataType == LorrevioProtocol.RelayStatus.body[0])     // Relay Status
                    {
                        if (radio.PGM == null) radio.PGM = new RadioPGM();
                        packageIn = LorrevioProtocol.RelayStatus.name;
                        for (int i = 0; i < NumOfRelays; i++)
                        {
                            // A relay's isNA is true for any nonzero low nibble in its status
                            // byte.
                            radio.PGM.Relays[i].isNA = Convert.ToBoolean(msg[3 + i] & 0x0F);
                        }
                        radio.LastPGMEventReceived = System.DateTime.Now;
                    }
                    else if (dataType == LorrevioProtocol.UpdateFirmware.body[0])    // Update Firmware
                    {
                        packageIn = LorrevioProtocol.UpdateFirmware.name;
                        // Byte 3 = 1 starts a transfer. This radio becomes the sender, and the
                        // radio whose ID is little-endian at bytes 4-5 becomes the receiver; the
                        // two then point at each other through firmwareToFromID. An unregistered
                        // receiver ID leaves the link null, and later progress frames then change
                        // nothing.
                        if (msg[3] == 1)    // Começa a enviar nova Mesh
                        {
                            radio.firmwareUpdateStatus = FirmwareUpdateStatus.Sending;
                            radio.firmwareToFromID = master.Radios.FirstOrDefault(x => (int) x.RadioID == getIntFromBytes(ref msg, 4));
                            if (radio.firmwareToFromID != null)
                            {
                                radio.firmwareToFromID.firmwareToFromID = radio;
                                radio.firmwareToFromID.firmwareUpdateStatus = FirmwareUpdateStatus.Receiving;
                                radio.firmwareToFromID.firmwareUpdatePercentage = 0;
                            }
                        }
                        else    // Status message
                        {
                            // A status frame with byte 7 = 0 means the receiver has finished. Its
                            // ID goes to remoteRead so it can be read again, and both sides are
                            // marked OK and unlinked.
                            if (msg.Length > 7 && msg[7] == 0)    // Finished rebooting
                            {
                                if (radio.firmwareToFromID != null)
                                {
                                    remoteRead = radio.firmwareToFromID.RadioID; // faz a leitura do rádio para ter as informações atualizadas
                                    Radio secondRadio = master.Radios.FirstOrDefault(x => x.RadioID == radio.firmwareToFromID.RadioID);
                                    if (secondRadio != null)
                                    {
                                        secondRadio.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                        secondRadio.firmwareToFromID = null;
                                    }
                                    radio.firmwareToFromID = null;
                                }
                                radio.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                            }
                            else                // Updating ...
                            {
                                // Progress frames name the receiver at bytes 4-5. A mismatch with
                                // the stored link is logged and the link is repointed. The
                                // percentage is the little-endian value at bytes 9-10 times 100,
                                // divided by 796 and capped at 99: 398 gives 50, and 796 or more
                                // gives 99.
                                var rdID = (uint) getIntFromBytes(ref msg, 4);
                                if (radio.firmwareToFromID != null)
                                {
                                    if (radio.firmwareToFromID.RadioID != rdID)
                                    {
                                        AppEventSource.Log.FirmwareUpdateError("radio updating is not the same as the one form status message (fixed)");
                                        radio.firmwareToFromID = master.Radios.FirstOrDefault(x => x.RadioID == rdID);
                                    }
                                    Radio secondRadio = master.Radios.FirstOrDefault(x => x.RadioID == rdID);
                                    if (secondRadio != null)
                                    {
                                        int aux = getIntFromBytes(ref msg, 9) * 100 / 796;
                                        secondRadio.firmwareUpdatePercentage = aux > 99 ? 99 : aux;
                                    }
                                }
                            }
                        }
                    } 
                    else if (dataType == LorrevioProtocol.UpdateFirmwareIgnore1.body[0] || dataType == LorrevioProtocol.UpdateFirmwareIgnore2.body[0] || dataType == LorrevioProtocol.UpdateFirmwareIgnore3.body[0])    // Update Firmware
                    {
                        // ignore
                    }
                    else if (dataType == LorrevioProtocol.Lorrevio.body[0] && msg[3] == 0x04)     // Lorrevio
                    {
                        // Panel replies with byte 3 = 0x04. Byte 5 is read as the command, byte 6
                        // as the subcommand, byte 7 as the count of bytes that follow, byte 8 as a
                        // result code, and data starts at byte 9. Error, automatic arm, bypass and
                        // PGM switch replies are handled first and return before the inner CRC
                        // check below. Every other reply must pass that check.
                        packageIn = LorrevioProtocol.Lorrevio.name;
                        {
                            if (radio.LorrevioCentral == null) radio.LorrevioCentral = new AlarmCentral();
                            radio.LorrevioCentral.LastMessageReceived = DateTime.Now;
                            // Erro de comando
                            if (msg[8] != 0 && msg[5] == 2 && msg[6] == 0)
                            {
                                // A nonzero result to command 2, subcommand 0 is a partition
                                // refusal. Each single-bit code has its own text; any other value,
                                // including combined bits, gets the generic failure text.
                                if (msg[8] == 0x01)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoInvalida;
                                }
                                else if (msg[8] == 0x02)
                                {
                                    // Particao já desarmada
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoJaDesarmada;
                                }
                                else if (msg[8] == 0x04)
                                {
                                    // Particao já armada
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoJaArmada;
                                }
                                else if (msg[8] == 0x08)
                                {
                                    // Zona Aberta
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoZonaAberta;
                                }
                                else if (msg[8] == 0x10)
                                {
                                    // Senha Invalida
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoSenhaInvalida;
                                }
                                else if (msg[8] == 0x20)
                                {
                                    // Sem premissao de arme / desarme
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoSemPermissao;
                                }
                                else
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoFalhaIndefinida;
                                }
                                return (int)radioID;
                            }
                            else if (msg[5] == 2 && msg[6] == 7) // Arme / Desarme de partições automático
                            {
                                // Automatic arm/disarm replies carry msg[7] - 1 result bytes
                                // starting at byte 9, scanned in order. 0x00, 0x10 and 0x08 stop
                                // the scan with their text. 0x01, 0x02 and 0x04 set a text but
                                // continue, so a later code can replace it. Example: 01 04 gives
                                // the already-armed text, and 01 00 gives ACK. If nothing is
                                // recognized, the no-permission text is used. Byte 8 is passed on
                                // to the cloud reply.
                                int quant = msg[7] - 1;
                                string msgRed = "";
                                for (int i = 0; i < quant; i++)
                                {
                                    if (msg[9 + i] == 0x00) // OK
                                    {
                                        msgRed = Resources.LorrevioReturnMessageACK;
                                        break;
                                    }
                                    if (msg[9 + i] == 0x10)
                                    {
                                        msgRed = Resources.LorrevioReturnParticaoSenhaInvalida;
                                        break;
                                    }
                                    if ((msg[9 + i] == 0x01))
                                    {
                                        msgRed = Resources.LorrevioReturnParticaoInvalida;
                                    }
                                    else if (msg[9 + i] == 0x02)
                                    {
                                        // Particao já desarmada
                                        msgRed = Resources.LorrevioReturnParticaoJaDesarmada;
                                    }
                                    else if (msg[9 + i] == 0x04)
                                    {
                                        // Particao já armada
                                        msgRed = Resources.LorrevioReturnParticaoJaArmada;
                                    }
                                    else if (msg[9 + i] == 0x08)
                                    {
                                        msgRed = Resources.LorrevioReturnParticaoZonaAberta;
                                        break;
                                    }

                                }
                                if (msgRed == "") msgRed = Resources.LorrevioReturnParticaoSemPermissao;

                                UtilsServer.enviaRespPartSetCloud(radio, msg[8], msgRed);
                                radio.LorrevioCentral.LastMessage = msgRed;
                                return (int)radioID;
                            }
                            else if ((msg[8] != 0x00 && msg[5] == 0x01 && (msg[6] == 0x02 || msg[6] == 0x03 || msg[6] == 0x00)) || (msg[5] == 0x01 && msg[6] == 0x04))    // Réplica Desbit
                            {
                                // Handles command 1 replies with subcommand 4, plus error replies
                                // to subcommands 0, 2 and 3. Successful replies to those three
                                // fall through to the zone status parsing below. On success, zone
                                // msg[9] moves into the bypassed variant of its state when msg[10]
                                // is 1, and out of it otherwise. A zone in a state with no such
                                // variant stays as it is.
                                if (msg[8] == 0x00)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnMessageACK;
                                    int id = msg[9];
                                    if (msg[10] == 0x01)
                                    {
                                        if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.Opened)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.OpenedBypassed;
                                        else if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.OpenedTriggered)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.OpenedTriggByp;
                                        else if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.Closed)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.ClosedBypassed;
                                        else if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.ClosedTriggered)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.ClosedTriggByp;                                        
                                    }
                                    else
                                    {
                                        if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.OpenedBypassed)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.Opened;
                                        else if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.ClosedBypassed)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.Closed;
                                        else if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.OpenedTriggByp)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.OpenedTriggered;
                                        else if (radio.LorrevioCentral.Zones[id].Status == ZoneStatus.ClosedTriggByp)
                                            radio.LorrevioCentral.Zones[id].Status = ZoneStatus.ClosedTriggered;
                                    }
                                }
                                else if (msg[8] == 0x01)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnZonaInvalida;
                                }
                                else if (msg[8] == 0x02)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnZonaSenhaInvalida;
                                }
                                else if (msg[8] == 0x04)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnZonaSemPermissao;
                                }
                                else
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnZonaFalhaIndefinida;
                                }
                                UtilsServer.enviaRespBypassSetCloud(radio, msg, radio.LorrevioCentral.LastMessage);
                                return (int)radioID;
                            }
                            else if ((msg[8] != 0x00 && msg[5] == 0x0A) || (msg[8] == 0x00 && msg[5] == 0x0A && msg[6] == 0x01))    // PGM On / Off
                            {
                                // For command 0x0A, errors for any subcommand and successes for
                                // subcommand 1 are handled here; a successful subcommand 2 falls
                                // through to the PGM status parsing. On success, PGM msg[9] is
                                // turned on when msg[10] is 1 and off otherwise.
                                if (msg[8] == 0x00)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnMessageACK;
                                    int id = msg[9];
                                    if (msg[10] == 0x1)
                                        radio.LorrevioCentral.PGMs[id].Status = PGMStatus.On;
                                    else
                                        radio.LorrevioCentral.PGMs[id].Status = PGMStatus.Off;
                                }
                                else if (msg[8] == 0x01)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnPgmInvalida;
                                }
                                else if (msg[8] == 0x02)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnPgmSenhaInvalida;
                                }
                                else if (msg[8] == 0x04)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnPgmSemPermissao;
                                }
                                else
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnPgmFalhaIndefinida;
                                }
                                UtilsServer.enviaRespPGMsSetCloud(radio, msg, radio.LorrevioCentral.LastMessage);
                                return (int)radioID;
                            }
                            // The inner CRC runs over 3 + msg[7] bytes from byte 5: command,
                            // subcommand, size and data, the same span sendLorrevioCommand covers
                            // when it builds a command. It is compared low byte first with the
                            // fourth- and third-last bytes, leaving the last two bytes outside
                            // this check. Example: msg[7] = 17 covers bytes 5 to 24.
                            int size = 3 + msg[7];
                            byte[] checkbyte = new byte[size];
                            for (int i = 0; i < size; i++)
                            {
                                checkbyte[i] = msg[i + 5];
                            }
                            int crc = CalculaLorrevioCRC(checkbyte, checkbyte.Length);

                            byte crcCalcLow = (byte)(crc & 0xFF);
                            byte crcCalcHigh = (byte)((crc >> 8) & 0xFF);

                            if (crcCalcLow != msg[msg.Length - 4] || crcCalcHigh != msg[msg.Length - 3])
                            {
                                // A mismatch sets the CRC error text and still returns the radio
                                // ID, not a negative code.
                                radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnMessageCrcError;
                                return (int)radioID;
                            }

                            if (msg[5] == 0x02 && msg[6] == 0x00)       // Get All Partitions
                            {
                                radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoGetAll;
                                // More than five following bytes means an eight-partition panel,
                                // otherwise two; partitions beyond that count become NotReaded.
                                // Each partition has two bytes from byte 9: val0 holds the flags,
                                // and val1 is nonzero when the partition is triggered.
                                int numPart = msg[7]; // Número de bytes seguintes
                                int numPartitions = 2; // 2 ou 8, dependendo da central

                                if (numPart > 5)
                                    numPartitions = 8;
                                for (int i = 0; i < 8; i++)
                                {
                                    if (i >= numPartitions)
                                    {
                                        radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.NotReaded;
                                    }
                                    else
                                    {
                                        byte val0 = msg[9 + i * 2];
                                        byte val1 = msg[9 + i * 2 + 1];
                                        // Without bit 0x40 the partition is NotReaded. Bits 0x01,
                                        // 0x02 and 0x04 select the mode: 0x01 alone is stay, 0x01
                                        // + 0x02 is sleep, and all three is full arm, where 0x80
                                        // means exit time is still running. Any other mix counts
                                        // as disarmed. Example: 0x47 with val1 0 is On, 0xC7 is
                                        // OnWaitExit, and 0x41 with val1 5 is OnStayTriggered.
                                        if ((val0 & 0x40) > 0) // bit 0x40 indica válido
                                        {
                                            if ((val0 & 0x01) > 0 && (val0 & 0x02) == 0 && (val0 & 0x04) == 0)      // Stay
                                            {
                                                if (val1 == 0)
                                                    radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnStay;
                                                else
                                                    radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnStayTriggered;
                                            }
                                            else if ((val0 & 0x01) > 0 && (val0 & 0x02) > 0 && (val0 & 0x04) == 0) // Sleep
                                            {
                                                if (val1 == 0)
                                                    radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnSleep;
                                                else
                                                    radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnSleepTriggered;
                                            }
                                            else if ((val0 & 0x01) > 0 && (val0 & 0x02) > 0 && (val0 & 0x04) > 0)
                                            {
                                                // Waiting Exit Time
                                                if ((val0 & 0x80) > 0)
                                                {
                                                    if (val1 == 0)
                                                        radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnWaitExit;
                                                    else
                                                        radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnWaitExitTriggered;
                                                }
                                                else
                                                {
                                                    if (val1 == 0)
                                                        radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.On;
                                                    else
                                                        radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OnTriggered;
                                                }
                                            }
                                            else
                                            {
                                                if (val1 == 0)
                                                    radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.Off;
                                                else
                                                    radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.OffTriggered;
                                            }
                                        }
                                        else
                                        {
                                            radio.LorrevioCentral.Partitions[i].Status = PartitionStatus.NotReaded;
                                        }
                                    }
                                }
                                UtilsServer.enviaRespPartitionsCloud(radio, numPartitions);

                            }
                            else if (msg[5] == 0x01 && (msg[6] == 0x02 || msg[6] == 0x03 || msg[6] == 0x00))    // Get All Zones Status
                            {
                                // Four flag arrays cover up to 128 zones. Only the slice from
                                // start to end is filled and applied, so zones outside it keep
                                // their earlier state, apart from the 32-zone clear below.
                                bool[] zonesBypassed = new bool[128];
                                bool[] zonesOpen = new bool[128];
                                bool[] zonesTriggered = new bool[128];
                                bool[] zonesActivated = new bool[128];

                                string backModel = "";
                                // A size byte below 30 marks the 32-zone model, whose zones 32 to
                                // 127 are set NotReaded on every reply. Otherwise 128 zones are
                                // assumed.
                                if (msg[7] < 30)
                                {
                                    // Modelo CWR 32
                                    backModel = "CWR-32";
                                    // Os bytes zerados devem zerar seus status
                                    for (int i = 32; i < 128; i++)
                                    {
                                        radio.LorrevioCentral.Zones[i].Status = ZoneStatus.NotReaded;
                                    }
                                }
                                else
                                {
                                    // Modelo CWR 128
                                    backModel = "CWR-128";
                                }

                                int start = 0;
                                int end = 0;
                                int quant = 0;
                                // Subcommand 0 always covers zones 0 to 31 from 16 bytes.
                                // Subcommands 2 and 3 are the first and second halves: 16 zones
                                // from 8 bytes each on the small model, 64 zones from 32 bytes
                                // each on the large one.
                                if (msg[6] == 0x00) // Pega dados de todas as zonas
                                {
                                    System.Console.WriteLine("Code.cs Recebido ======> LORREVIO_ZONA_GET");
                                    start = 0;
                                    end = 32;
                                    quant = 16; // Respostas com 8 bytes para cwr 32 e 64 bytes de dados geral            
                                }


                                if (msg[6] == 0x02)     // ... 64        32
                                {
                                    start = 0;
                                    if (backModel == "CWR-32")
                                    {
                                        end = 16;
                                        quant = 8;
                                    }
                                    else
                                    {
                                        end = 64;
                                        quant = 32;
                                    }
                                }
                                if (msg[6] == 0x03)     // 64 ... end    32 ... end
                                {
                                    if (backModel == "CWR-32")
                                    {
                                        start = 16;
                                        end = 32;
                                        quant = 8;
                                    }
                                    else
                                    {
                                        start = 64;
                                        end = 128;
                                        quant = 32;
                                    }
                                }
                                // Each data byte from byte 9 packs two zones: bits 0-3 for zone
                                // start + 2i and bits 4-7 for the next one. From low to high bit,
                                // each nibble means triggered, bypassed, open, activated. Example:
                                // 0x4C at i = 0 with start 0 marks zone 0 open and activated, and
                                // zone 1 open only.
                                for (int i = 0; i < quant; i++)
                                {
                                    int id = 9 + i;
                                    byte val = msg[id];
                                    for (int j = 0; j < 4; j++)
                                    {
                                        if ((i * 2 + start) >= end)
                                            break;
                                        if ((val & (1 << j)) > 0)
                                        {
                                            if (j == 0)
                                                zonesTriggered[(i * 2 + start)] = true;
                                            if (j == 1)
                                                zonesBypassed[(i * 2 + start)] = true;
                                            if (j == 2)
                                                zonesOpen[(i * 2 + start)] = true;
                                            if (j == 3)
                                                zonesActivated[(i * 2 + start)] = true;
                                        }
                                    }
                                    for (int j = 4; j < 8; j++)
                                    {
                                        if ((i * 2 + start + 1) >= end)
                                            break;
                                        if ((val & (1 << j)) > 0)
                                        {
                                            if (j == 4)
                                                zonesTriggered[(i * 2 + start + 1)] = true;
                                            if (j == 5)
                                                zonesBypassed[(i * 2 + start + 1)] = true;
                                            if (j == 6)
                                                zonesOpen[(i * 2 + start + 1)] = true;
                                            if (j == 7)
                                                zonesActivated[(i * 2 + start + 1)] = true;
                                        }
                                    }

                                }
                                // A zone without the activated bit becomes NotReaded whatever its
                                // other bits say. Otherwise, open picks the Opened or Closed
                                // family, and triggered and bypassed pick the variant. In the
                                // example above, zone 0 ends as Opened and zone 1 as NotReaded.
                                for (int i = start; i < end; i++)
                                {
                                    if (zonesActivated[i])
                                    {
                                        if (zonesOpen[i])
                                        {
                                            if (zonesTriggered[i] && !zonesBypassed[i])
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                            }
                                            else if (zonesBypassed[i] && !zonesTriggered[i])
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.OpenedBypassed;
                                            }
                                            else if (zonesBypassed[i] && zonesTriggered[i])
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.OpenedTriggByp;
                                            }
                                            else
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.Opened;
                                            }
                                        }
                                        else
                                        {
                                            if (zonesTriggered[i] && !zonesBypassed[i])
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                            }
                                            else if (zonesBypassed[i] && !zonesTriggered[i])
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.ClosedBypassed;
                                            }
                                            else if (zonesBypassed[i] && zonesTriggered[i])
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.ClosedTriggByp;
                                            }
                                            else
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.Closed;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        radio.LorrevioCentral.Zones[i].Status = ZoneStatus.NotReaded;
                                    }
                                }

                                // After the first half arrives, the second half is requested at
                                // once with subcommand 3. The cloud update goes out only after the
                                // last block, or a full subcommand 0 read, has been applied.
                                if (msg[6] == 0x02) // Pede segundo bloco de zonas
                                {
                                    sendLorrevioCommand(radio, 0x01, 0x03);
                                }
                                if (msg[6] == 0x03 || msg[6] == 0x00)
                                    UtilsServer.enviaRespZonasCloud(radio, end);
                            }
                            else if (msg[5] == 0x0A && msg[6] == 0x02)   // Get PGM Status
                            {
                                radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnPGMStatus;

                                // Five or more following bytes means four PGMs, otherwise one.
                                // Each status byte from byte 9 is 0x01 for on, 0xFF for unknown,
                                // and anything else for off.
                                int quant = msg[7]; // Número de bytes seguintes
                                int numPGMs = 1; // 1 ou 4, dependendo da central
                                if (quant >= 5)
                                    numPGMs = 4;
                                for (int i = 0; i < numPGMs; i++)
                                {
                                    if (msg[9 + i] != 0xFF)
                                    {
                                        if (msg[9 + i] == 0x01)
                                            radio.LorrevioCentral.PGMs[i].Status = PGMStatus.On;
                                        else
                                            radio.LorrevioCentral.PGMs[i].Status = PGMStatus.Off;
                                    }
                                    else
                                    {
                                        radio.LorrevioCentral.PGMs[i].Status = PGMStatus.NotReaded;
                                    }
                                }
                                UtilsServer.enviaRespPGMsCloud(radio, numPGMs);
                            }
                            else if ((msg[5] == 0x02 && msg[6] == 0x01)) // Arme Stay
                            {
                                // This information is at 9
                                UtilsServer.enviaRespPartitionGetCloud(radio, msg);
                            }
                            else if ((msg[5] == 0x01 && msg[6] == 0x01)) // Arme Stay zona
                            {
                                // This information is at 9
                                UtilsServer.enviaRespZonaGetCloud(radio, msg);
                            }
                            else if ((msg[5] == 0x0C && msg[6] == 0x00) ||
                                (msg[5] == 0x00 && msg[6] == 0x01) ||
                                (msg[5] == 0x0D && (msg[6] == 0x00 || msg[6] == 0x01 || msg[6] == 0x02 || msg[6] == 0x03)))    // Reset Master
                            {
                                // This information is at 9
                                if (msg[5] == 0x0C)
                                    UtilsServer.enviaRespTroubleCloud(radio, msg);
                                else if (msg[5] == 0x00)
                                    UtilsServer.enviaRespCentralInfoCloud(radio, msg);
                                else
                                    UtilsServer.enviaRespEmergenciasCloud(radio, msg);
                            }
                            else if (msg[5] == 0x0E && (msg[6] == 0x00 || msg[6] == 0x01))    // Read Controller Version
                            {
                                // This information is at 9
                                UtilsServer.enviaRespSireneCloud(radio, msg);
                            }
                        }
                    }
                    else if (dataType == LorrevioProtocol.Paradox.body[0] && msg[3] == 0x03)     // Tipo de dado Paradox
                    {
                        // Handles replies with byte 3 = 0x03, whose state goes into
                        // radio.ParadoxCentral, created on first use. The console line is only a
                        // trace.
                        Console.WriteLine("Recebido Paradox: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));
                        packageIn = LorrevioProtocol.Paradox.name;

                        if (radio.ParadoxCentral == null) radio.ParadoxCentral = new AlarmCentral();
                        radio.ParadoxCentral.LastMessageReceived = DateTime.Now;

                        // SERIAL_LOGIN_OK
                        if (msg[4] == 0x10)
                        {
                            // A login reply (byte 4 = 0x10) stamps ParadoxUltimoLogin in UTC. The
                            // fallback at the end of this branch compares against this time before
                            // reporting a login failure.
                            radio.ParadoxUltimoLogin = DateTime.UtcNow;
                            radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnLoginOK;
                        }
                        else if ((msg[4] & 0xF0) == 0x50 && msg[7] == 0x01)
                        {
                            // Zonas ou partições
                            if (!VerifyChecksumParadox(msg))
                            {
                                // Data frames whose byte 4 has high nibble 0x50 must pass
                                // VerifyChecksumParadox; on failure only the failure text is set
                                // and the radio ID returned, with no state changed. Byte 7 selects
                                // the block: 1 for partitions, 0 for open zones, 2 for the zone
                                // status table.
                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                return (int)radioID;
                            }
                            radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnPartitionGet;
                            // Two partitions are decoded, from byte pairs 21-22 and 25-26. In the
                            // first byte of each pair, bit 0 means armed, bit 1 sleep, bit 2 stay
                            // and 0x10 triggered. Bit 0 of the second byte means exit time is
                            // running and takes precedence over the mode bits. Example: 0x13 with
                            // second byte 0 gives OnSleepTriggered.
                            byte val0p = msg[21];
                            byte val1p = msg[22];
                            byte val2p = msg[25];
                            byte val3p = msg[26];
                            byte selectedVal0, selectedVal1;
                            for (int i = 0; i < 2; i++)
                            {
                                if (i == 0)
                                {
                                    selectedVal0 = val0p;
                                    selectedVal1 = val1p;
                                }
                                else
                                {
                                    selectedVal0 = val2p;
                                    selectedVal1 = val3p;
                                }
                                if ((selectedVal0 & 1) > 0)
                                {
                                    // Partição armada
                                    if ((selectedVal1 & 1) == 1)      // Partição em exit time
                                    {
                                        if ((selectedVal0 & 0x10) == 0)
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnWaitExit;
                                        else
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnWaitExitTriggered;
                                    }
                                    else if ((selectedVal0 & 2) > 0)
                                    {
                                        if ((selectedVal0 & 0x10) == 0)
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnSleep;
                                        else
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnSleepTriggered;
                                    }
                                    else if ((selectedVal0 & 4) > 0)
                                    {
                                        if ((selectedVal0 & 0x10) == 0)
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnStay;
                                        else
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnStayTriggered;
                                    }
                                    else
                                    {
                                        if ((selectedVal0 & 0x10) == 0)
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.On;
                                        else
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnTriggered;
                                    }

                                }
                                else
                                {
                                    if ((selectedVal0 & 0x10) == 0)
                                        radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.Off;
                                    else
                                        radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OffTriggered;
                                }
                            }
                        }
                        else if ((msg[4] & 0xF0) == 0x50 && msg[7] == 0x00)
                        {
                            // OPEN ZONES
                            if (!VerifyChecksumParadox(msg))
                            {
                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                return (int)radioID;
                            }
                            // Each open-zones reply replaces the array. Bit j of byte 23 + i marks
                            // zone 8i + j open, so msg[24] = 0x05 opens zones 8 and 10. The zone
                            // table branch below reads this array, so its result reflects the most
                            // recent open-zones reply.
                            radio.ParadoxCentral.ParadoxZonesOpen = new bool[32];
                            for (int i = 0; i < 4; i++)
                            {
                                for (int j = 0; j < 8; j++)
                                {
                                    if ((msg[23 + i] & (1 << j)) > 0)
                                        radio.ParadoxCentral.ParadoxZonesOpen[(i * 8) + j] = true;
                                    else
                                        radio.ParadoxCentral.ParadoxZonesOpen[(i * 8) + j] = false;
                                }
                            }
                        }
                        else if ((msg[4] & 0xF0) == 0x50 && msg[7] == 0x02)
                        {
                            // RAM TABLE
                            if (!VerifyChecksumParadox(msg))
                            {
                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                return (int)radioID;
                            }
                            radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnZonasGet;
                            // One status byte per zone at bytes 8 to 39. Bit 0x40 or 0x80 makes
                            // the zone triggered, and bit 0x08 or 0x01 makes it bypassed. Combined
                            // with ParadoxZonesOpen, these flags pick one of eight zone states.
                            bool[] zonesBypassed = new bool[32];
                            bool[] zonesTriggered = new bool[32];
                            for (int i = 0; i < 32; i++)
                            {
                                if ((msg[8 + i] & 0x40) > 0 || (msg[8 + i] & 0x80) > 0) // 0x40 zone status, 0x80 zone memory
                                    zonesTriggered[i] = true;
                                else
                                    zonesTriggered[i] = false;

                                if ((msg[8 + i] & 0x08) > 0 || (msg[8 + i] & 0x01) > 0)  // bypassed
                                    zonesBypassed[i] = true;
                                else
                                    zonesBypassed[i] = false;
                            }
                            for (int i = 0; i < 32; i++)
                            {
                                if (radio.ParadoxCentral.ParadoxZonesOpen[i])
                                {
                                    if (zonesTriggered[i])
                                    {
                                        if (zonesBypassed[i])
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.OpenedTriggByp;
                                        }
                                        else
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                        }
                                    }
                                    else
                                    {
                                        if (zonesBypassed[i])
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.OpenedBypassed;
                                        }
                                        else
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.Opened;
                                        }
                                    }
                                }
                                else
                                {
                                    if (zonesTriggered[i])
                                    {
                                        if (zonesBypassed[i])
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.ClosedTriggByp;
                                        }
                                        else
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                        }
                                    }
                                    else
                                    {
                                        if (zonesBypassed[i])
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.ClosedBypassed;
                                        }
                                        else
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.Closed;
                                        }
                                    }
                                }
                            }
                        }
                        else if ((msg[4] & 0xF0) == 0x40)
                        {
                            // Frames with high nibble 0x40 acknowledge a command: byte 6 is the
                            // command and byte 7 the target. For arm, stay, sleep and disarm,
                            // target 0 or 1 updates that partition and target 2 updates both; any
                            // other target changes nothing.
                            if (!VerifyChecksumParadox(msg))
                            {
                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                return (int)radioID;
                            }
                            radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnMessageACK;
                            if (msg[6] == 0x04)  // Arm
                            {
                                if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.On;
                                else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.On;
                                else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.On; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.On; }
                            }
                            else if (msg[6] == 0x02)    // Stay
                            {
                                if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnStay;
                                else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnStay;
                                else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnStay; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnStay; }
                            }
                            else if (msg[6] == 0x03)    // Sleep
                            {
                                if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnSleep;
                                else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnSleep;
                                else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnSleep; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnSleep; }
                            }
                            else if (msg[6] == 0x05)    // Disarm
                            {
                                if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.Off;
                                else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.Off;
                                else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.Off; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.Off; }
                            }
                            else if (msg[6] == 0x10)    // Bypass
                            {
                                // Bypass toggles zone msg[7] between a state and its bypassed
                                // variant. The opened chain and the closed chain cover disjoint
                                // states, so at most one of them changes the zone.
                                int id = msg[7];
                                if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.Opened) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.OpenedBypassed;
                                else if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.OpenedTriggered) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.OpenedTriggByp;
                                else if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.OpenedBypassed) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.Opened;
                                else if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.OpenedTriggByp) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.OpenedTriggered;

                                if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.Closed) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.ClosedBypassed;
                                else if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.ClosedTriggered) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.ClosedTriggByp;
                                else if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.ClosedBypassed) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.Closed;
                                else if (radio.ParadoxCentral.Zones[id].Status == ZoneStatus.ClosedTriggByp) radio.ParadoxCentral.Zones[id].Status = ZoneStatus.ClosedTriggered;
                            }
                            else if (msg[6] == 0x32)    // Liga PGM
                            {
                                int id = msg[7];
                                // PGM numbers are shown 1-based, so id 0 appears as PGM 1.
                                radio.ParadoxCentral.LastMessage = "PGM: " + (id + 1) + " Ligada!";
                                radio.ParadoxCentral.PGMs[id].Status = PGMStatus.On;
                            }
                            else if (msg[6] == 0x33)    // Desliga PGM
                            {
                                int id = msg[7];
                                radio.ParadoxCentral.LastMessage = "PGM: " + (id + 1) + " Desligada!";
                                radio.ParadoxCentral.PGMs[id].Status = PGMStatus.Off;
                            }
                        }
                        else
                        {
                            // Any other reply is reported as a login failure only when more than
                            // 55 seconds have passed since ParadoxUltimoLogin was last stamped.
                            if ((DateTime.UtcNow - radio.ParadoxUltimoLogin).TotalSeconds > 55) 
                            {
                              radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaLogin;
                            }
                        }
                    }
                    else if (dataType == LorrevioProtocol.JFL.body[0] && (((msg[5] == 0xC0) || (msg[5] == 0xCA) || (msg[5] == 0xC1) || (msg[5] == 0xC2) || (msg[5] == 0xC3) || (msg[5] == 0xC4) || (msg[5] == 0xC5) || ((msg[5] == 0xC6)) || (msg[5] == 0xC7))))     // Tipo de dado JFL
                    {
                        // Handles replies whose byte 5 is one of the listed types; their state
                        // goes into radio.JFLCentral, created on first use. The console line is
                        // only a trace.
                        Console.WriteLine("Recebido JFL: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));
                        packageIn = LorrevioProtocol.JFL.name;

                        if (radio.JFLCentral == null) radio.JFLCentral = new AlarmCentral();
                        radio.JFLCentral.LastMessageReceived = DateTime.Now;

                        
                        // The checksum is verified before the reply type is examined. Types 0xC1,
                        // 0xC3 and 0xC7 pass the filter above but have no handler, so they only
                        // update the timestamp and return the radio ID.
                        if (!VerifyCheckSumJFL(msg))
                        {
                            radio.JFLCentral.LastMessage = Resources.JFLReturnFalhaCheckSum;
                            return (int)radioID;
                        }

                        // 0xBE means success. 0xA0, 0xA1, 0xA8, 0xA9, 0xAA and 0xAB map to
                        // specific failures, and any other byte maps to the invalid-command text.
                        if (msg[5] == 0xC0)     // Ack ou erro
                        {
                            if (msg[6] == 0xBE) radio.JFLCentral.LastMessage = Resources.JFLReturnMessageACK;
                            else if (msg[6] == 0xA0) radio.JFLCentral.LastMessage = Resources.JFLReturnPacoteInvalido;
                            else if (msg[6] == 0xA1) radio.JFLCentral.LastMessage = Resources.JFLReturnSenhaInvalida;
                            else if (msg[6] == 0xA8) radio.JFLCentral.LastMessage = Resources.JFLReturnSemPermissao;
                            else if (msg[6] == 0xA9) radio.JFLCentral.LastMessage = Resources.JFLReturnNaoProgramada;
                            else if (msg[6] == 0xAA) radio.JFLCentral.LastMessage = Resources.JFLReturnSenha5x;
                            else if (msg[6] == 0xAB) radio.JFLCentral.LastMessage = Resources.JFLReturnFuncInexiste;
                            else radio.JFLCentral.LastMessage = Resources.JFLReturnComandoInvalido;

                            return (int)radioID;
                        }
                        else if (msg[5] == 0xCA)    // Get Serial e Modelo
                        {
                            radio.JFLCentral.LastMessage = Resources.JFLReturnLeituraModeloOK;
                            radio.JFLCentral.JFLModelo = new byte[6];// "JFL-44/22-BIO" - 0xC2 0x1C 0x10 0x2D 0x08 0x05
                            radio.JFLCentral.JFLModelo[0] = msg[6];
                            radio.JFLCentral.JFLModelo[1] = msg[7];
                            radio.JFLCentral.JFLModelo[2] = msg[8];
                            radio.JFLCentral.JFLModelo[3] = msg[9];
                            radio.JFLCentral.JFLModelo[4] = msg[10];
                            radio.JFLCentral.JFLModelo[5] = msg[11];
                            // The model name is looked up by the first model byte, with key 0 as
                            // the fallback. The other model bytes are counts used by later
                            // replies: byte 2 partitions, byte 3 PGMs, byte 4 zones, byte 5 LCD
                            // keypad partitions. This model reply therefore has to be processed
                            // before partition, zone or PGM replies.
                            if (Definitions.JFLModelos.ContainsKey(radio.JFLCentral.JFLModelo[0]))
                                radio.JFLCentral.JFLModeloStr = Definitions.JFLModelos[radio.JFLCentral.JFLModelo[0]];
                            else
                                radio.JFLCentral.JFLModeloStr = Definitions.JFLModelos[0];
                            return (int)radioID;
                        }
                        else if (msg[5] == 0xC2)    // Get Particoes
                        {
                            radio.JFLCentral.LastMessage = Resources.JFLReturnPartitionGet;        
                            int part = radio.JFLCentral.JFLModelo[2];
                            int numparticoestecladorlcd = radio.JFLCentral.JFLModelo[5];

                            // Bits of bytes 6 and 7 set partitions 0-7 and 8-15 on or off.
                            // Partitions from the model's count up to 15 are then overwritten with
                            // NotReaded; a count of 4 leaves only 0-3 as read. Slot 16 comes from
                            // bit 0 of byte 8 when the model reports LCD keypad partitions.
                            for (int i = 0; i < 8; i++)
                            {
                                if ((msg[6] & (1 << i)) > 0)
                                    radio.JFLCentral.Partitions[i].Status = PartitionStatus.On;
                                else
                                    radio.JFLCentral.Partitions[i].Status = PartitionStatus.Off;

                                if ((msg[7] & (1 << i)) > 0)
                                    radio.JFLCentral.Partitions[8 + i].Status = PartitionStatus.On;
                                else
                                    radio.JFLCentral.Partitions[8 + i].Status = PartitionStatus.Off;
                            }
                            for (int i = part; i < 16; i++)
                            {
                                radio.JFLCentral.Partitions[i].Status = PartitionStatus.NotReaded;
                            }
                            if (numparticoestecladorlcd > 0)
                            {
                                if ((msg[8] & 1) > 0)
                                    radio.JFLCentral.Partitions[16].Status = PartitionStatus.On;
                                else
                                    radio.JFLCentral.Partitions[16].Status = PartitionStatus.Off;
                            }
                            else
                            {
                                radio.JFLCentral.Partitions[16].Status = PartitionStatus.NotReaded;
                            }

                            return (int)radioID;
                        }
                        else if (msg[5] == 0xC4)    // Get Zonas Abertas
                        {
                            radio.JFLCentral.LastMessage = Resources.JFLReturnZonasAbertasGet;
                            int quant = radio.JFLCentral.JFLModelo[4];

                            radio.JFLCentral.JFLZonesOpen = new bool[99];

                            // Reads msg[4] bytes starting at byte 6. Bit k of byte i marks zone 8i
                            // + k open, stopping at zone 98 because the array holds 99 entries.
                            // The array is replaced on each reply and is used by the zone reply
                            // below.
                            for (int j = msg[4], i = 0; i < j; i++)
                            {
                                for (int k = 0; k < 8; k++)
                                {
                                    int zoneInt = ((i * 8) + k);

                                    if (zoneInt > 98)
                                        break;

                                    if ((msg[6 + i] & (1 << k)) > 0)
                                        radio.JFLCentral.JFLZonesOpen[(i * 8) + k] = true;
                                    else
                                        radio.JFLCentral.JFLZonesOpen[(i * 8) + k] = false;
                                }
                            }

                            return (int)radioID;
                        }
                        else if (msg[5] == 0xC5)    // Get Zonas
                        {
                            radio.JFLCentral.LastMessage = Resources.JFLReturnZonasGet;
                            int quant = radio.JFLCentral.JFLModelo[4];
                            bool[] zonesTriggered = new bool[99];

                            // Reads msg[4] - 3 bytes of triggered bits in the same 8i + k order
                            // and combines them with the open flags from the last 0xC4 reply.
                            // Zones from the model's zone count upward become NotReaded.
                            for (int j = msg[4], i = 0; i < (j - 3); i++)
                            {
                                for (int k = 0; k < 8; k++)
                                {
                                    if ((i * 8) + k > 98)
                                        break;

                                    if ((msg[6 + i] & (1 << k)) > 0)
                                        zonesTriggered[(i * 8) + k] = true;
                                    else
                                        zonesTriggered[(i * 8) + k] = false;
                                }
                            }
                            for (int i = 0; i < 99; i++)
                            {
                                if (i >= quant)
                                {
                                    radio.JFLCentral.Zones[i].Status = ZoneStatus.NotReaded;
                                }
                                else
                                {
                                    if (radio.JFLCentral.JFLZonesOpen[i])
                                    {
                                        if (zonesTriggered[i])
                                        {
                                            radio.JFLCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                        }
                                        else
                                        {
                                            radio.JFLCentral.Zones[i].Status = ZoneStatus.Opened;
                                        }
                                    }
                                    else
                                    {
                                        if (zonesTriggered[i])
                                        {
                                            radio.JFLCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                        }
                                        else
                                        {
                                            radio.JFLCentral.Zones[i].Status = ZoneStatus.Closed;
                                        }
                                    }
                                }
                            }
                            return (int)radioID;
                        }
                        else if (msg[5] == 0xC6)    // Get PGM Status
                        {
                            int quant = radio.JFLCentral.JFLModelo[3];

                            radio.JFLCentral.LastMessage = Resources.JFLReturnPgmGet;
                            
                            // Bit i of bytes 6 and 7 sets PGM i and PGM 8 + i. PGMs from the
                            // model's PGM count up to 15 are then set NotReaded.
                            for (int i = 0; i < 8; i++)
                            {
                                // Primeiros 8 bytes
                                if ((msg[6] & (1 << i)) > 0)
                                    radio.JFLCentral.PGMs[i].Status = PGMStatus.On;
                                else
                                    radio.JFLCentral.PGMs[i].Status = PGMStatus.Off;

                                // Próximos 8 bytes
                                if ((msg[7] & (1 << i)) > 0)
                                    radio.JFLCentral.PGMs[8 + i].Status = PGMStatus.On;
                                else
                                    radio.JFLCentral.PGMs[8 + i].Status = PGMStatus.Off;
                            }

                            for (int i = quant; i < 16; i++)
                            {
                                radio.JFLCentral.PGMs[i].Status = PGMStatus.NotReaded;                            
                            }

                            return (int)radioID;
                        }
                    }
                    else if (dataType == LorrevioProtocol.Compatec.body[0] && (((msg[5] == 0x41) || (msg[5] == 0x42) || (msg[5] == 0x47) || (msg[5] == 0x48) || (msg[5] == 0x50))))     // Tipo de dado Compatec
                    {
                        Console.WriteLine("Recebido COMPATEC: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));
                        // Handles replies with types 0x41, 0x42, 0x47, 0x48 and 0x50, whose state
                        // goes into radio.CompatecCentral. 0x50 replies, and 0x47 replies whose
                        // byte 4 is not 1, pass the filter but only update the timestamp.
                        packageIn = LorrevioProtocol.Compatec.name;

                        if (radio.CompatecCentral == null) radio.CompatecCentral = new AlarmCentral();
                        radio.CompatecCentral.LastMessageReceived = DateTime.Now;

                        // A 0x42 reply with byte 4 = 1 is a bare acknowledgement. Longer ones
                        // carry six sectors as big-endian 16-bit words at bytes 6-7, 8-9, and so
                        // on up to 16-17.
                        if (msg[5] == 0x42)     // Get Zonas
                        {
                            if (msg[4] != 0x01)
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnSetorGet;
                                for (int i = 0; i < 6; i++)
                                {
                                    // Zones is used as groups of six slots, one group per flag:
                                    // sectors 0-5; LEDs at +6 (0x0002), +12 (0x0004), +18
                                    // (0x0010), +24 (0x0020) and +30 (0x0040); partitioned-sector
                                    // state at +36 (0x0080); and an LED at +42 (0x0100). Bit
                                    // 0x0001 picks the Closed family over Opened, 0x0008 means
                                    // bypassed and 0x0200 triggered. Example: 0x0209 gives
                                    // ClosedTriggByp and SetorPartOffTriggered, with every LED
                                    // off.
                                    int val = (msg[6 + (i * 2)] << 8) | (msg[7 + (i * 2)]);
                                    if ((val & 0x0001) > 0)
                                    {
                                        // Setor Ativado
                                        if ((val & 0x0008) > 0)    // Bypassed
                                        {
                                            if ((val & 0x0200) > 0)    // Triggered
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.ClosedTriggByp;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.ClosedBypassed;
                                        }
                                        else
                                        {
                                            if ((val & 0x0200) > 0)    // Triggered
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.Closed;
                                        }                                       
                                    }
                                    else
                                    {
                                        if ((val & 0x0008) > 0)    // Bypassed
                                        {
                                            if ((val & 0x0200) > 0)    // Triggered
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.OpenedTriggByp;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.OpenedBypassed;
                                        }
                                        else
                                        {
                                            if ((val & 0x0200) > 0)    // Triggered
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.Opened;

                                        }                                        
                                    }
                                    if ((val & 0x0080) > 0) // Setor particionado/ponto inteligente ativo
                                    {
                                        if ((val & 0x0200) > 0) // Triggered
                                            radio.CompatecCentral.Zones[i + 36].Status = ZoneStatus.SetorPartOnTriggered;
                                        else
                                            radio.CompatecCentral.Zones[i + 36].Status = ZoneStatus.SetorPartOn;
                                    }
                                    else   // Setor particionado/ponto inteligente não ativo
                                    {
                                        if ((val & 0x0200) > 0) // Triggered
                                            radio.CompatecCentral.Zones[i + 36].Status = ZoneStatus.SetorPartOffTriggered;
                                        else
                                            radio.CompatecCentral.Zones[i + 36].Status = ZoneStatus.SetorPartOff;
                                    }
                                    if ((val & 0x0002) > 0)  // Led vermelho
                                        radio.CompatecCentral.Zones[i + 6].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i + 6].Status = ZoneStatus.LedOff;

                                    if ((val & 0x0004) > 0)  // Led amarelo
                                        radio.CompatecCentral.Zones[i + 12].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i + 12].Status = ZoneStatus.LedOff;

                                    if ((val & 0x0010) > 0)  // Led verde
                                        radio.CompatecCentral.Zones[i + 18].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i + 18].Status = ZoneStatus.LedOff;

                                    if ((val & 0x0020) > 0)  // Led azul
                                        radio.CompatecCentral.Zones[i + 24].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i + 24].Status = ZoneStatus.LedOff;

                                    if ((val & 0x0040) > 0)  // Led control remoto
                                        radio.CompatecCentral.Zones[i + 30].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i + 30].Status = ZoneStatus.LedOff;

                                    if ((val & 0x0100) > 0)  // Led incêndio
                                        radio.CompatecCentral.Zones[i + 42].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i + 42].Status = ZoneStatus.LedOff;
                                }
                                return (int)radioID;
                            }
                            else
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnMessageACK;
                                return (int)radioID;
                            }
                        }
                        else if (msg[5] == 0x47 && msg[4] == 0x01)  // Arme / Desarme
                        {
                            radio.CompatecCentral.LastMessage = Resources.CompatecReturnMessageACK;
                            return (int)radioID;
                        }
                        else if (msg[5] == 0x48)  // Get Info
                        {
                            radio.CompatecCentral.LastMessage = Resources.CompatecReturnInfoGet;
                            // Firmware and hardware bytes 6 and 7 are shown as two-digit numbers;
                            // 5 and 12 give FW-05 and HW-12.
                            radio.CompatecCentral.CompatecHwFwInfo = " Versão:  FW-" + String.Format("{0:00}", msg[6]) + "  -  HW-" + String.Format("{0:00}", msg[7]);
                            
                            return (int)radioID;
                        }
                        else if (msg[5] == 0x41)  // Get Partições
                        {
                            radio.CompatecCentral.LastMessage = Resources.CompatecReturnMessageACK;
                            // Bits 0-6 of the big-endian word at bytes 6-7 set seven partition
                            // slots. Bit 0 is the arm state. Bits 1, 5 and 6 are inverted (a set
                            // bit means LedOff); bits 2 to 4 are direct (a set bit means LedOn).
                            // Example: word 0x0005 gives On, then LedOn, LedOn, LedOff, LedOff,
                            // LedOn, LedOn for slots 1 to 6.
                            int val = ((msg[6] << 8) | (msg[7]));
                            for (int i = 0; i < 7; i++)
                            {
                                if ((val & (1 << i)) > 0)
                                {
                                    if (i == 0)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.On;
                                    else if (i == 1)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOff;
                                    else if (i == 5)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOff;
                                    else if (i == 6)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOff;
                                    else
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOn;
                                }
                                else
                                {
                                    if (i == 0)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.Off;
                                    else if (i == 1)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOn;
                                    else if (i == 5)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOn;
                                    else if (i == 6)
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Partitions[i].Status = PartitionStatus.LedOff;
                                }
                            }
                            return (int)radioID;
                        }
                    }
                    else if (dataType == LorrevioProtocol.Intelbras.body[0] && (msg[3] == 0x01))     // Tipo de dado Intelbras
                    {
                        // Handles replies with byte 3 = 0x01; their state goes into
                        // radio.IntelbrasCentral. Byte 4 is either a status code (0xFE
                        // acknowledgement, 0xE0 to 0xE6 errors) or, for data replies, the length.
                        // Only data replies are checksummed and decoded.
                        packageIn = LorrevioProtocol.Intelbras.name;

                        if (radio.IntelbrasCentral == null) radio.IntelbrasCentral = new AlarmCentral();
                        radio.IntelbrasCentral.LastMessageReceived = DateTime.Now;

                        // Verifica se a mensagem é valida.
                        if (msg[4] == 0xFE)
                        {
                            // Mensagem válida
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageACK;

                        }
                        // Mensagem inválida

                        else if (msg[4] == 0xE0)
                        {
                            // Pacote inválido
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageWrongPackage;

                        }
                        else if (msg[4] == 0xE1)
                        {
                            // Senha inválida
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageWrongPassword;
                        }
                        else if (msg[4] == 0xE2)
                        {
                            // Comando inválido
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageInvalidCommand;
                        }
                        else if (msg[4] == 0xE3)
                        {
                            // A central não possui partições
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageNoPartitions;
                        }
                        else if (msg[4] == 0xE4)
                        {
                            // Existem zonas abertas
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageOpenZones;
                        }
                        else if (msg[4] == 0xE5)
                        {
                            // Falha de bypass
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageBypassFailure;
                        }
                        else if (msg[4] == 0xE6)
                        {
                            // Partição não está ativa
                            radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessagePartitionNotActive;
                        }
                            
                        // Verifica se existe um erro de checksum
                        else
                        {
                            // Calcula o checksum
                            byte checksum = 0x00;
                            // XORs bytes 4 through 4 + len inclusive, which is len + 1 bytes
                            // counting the length byte, then compares 0xFF minus that with the
                            // byte at 5 + len. Example: len 2 with bytes 02 05 0F XORs to 0x08, so
                            // 0xF7 is expected at byte 7.
                            byte lenbytes = msg[4];
                            for (int i = 0; i <= lenbytes; i++)
                            {
                                checksum ^= msg[i + 4];
                            }
                            checksum = (byte)(0xFF - checksum);

                            if (checksum != msg[5 + msg[4]])
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageChecksumError;
                            }
                            else
                            {
                                // Ativação de partições
                                if (msg[6] == 5)
                                {
                                    // Byte 6 is the reply type. Type 5 sets partitions 0-3 from
                                    // bits 0-3 of byte 7.
                                    radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnActivePartitions;
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (((msg[7] >> i) & 0x01) > 0)
                                        {
                                            radio.IntelbrasCentral.Partitions[i].Status = PartitionStatus.On;
                                        }
                                        else
                                        {
                                            radio.IntelbrasCentral.Partitions[i].Status = PartitionStatus.Off;
                                        }
                                    }
                                }

                                // Disparo de zonas
                                else if (msg[6] == 7)
                                {
                                    radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnZonesTriggered;
                                    // Zone bitmaps are the eight bytes 7 to 14, covering 64 zones.
                                    // Bit i of byte j is zone i + 8(j - 7), so bit 0 of byte 8 is
                                    // zone 8. Set bits mean Triggered and clear bits Closed.
                                    for (int i = 0; i < 8; i++)
                                    {
                                        for (int j = 7; j < 15; j++)
                                        {
                                            if (((msg[j] >> i) & 0x01) > 0)
                                            {
                                                radio.IntelbrasCentral.Zones[i + ((j - 7) * 8)].Status = ZoneStatus.Triggered;
                                            }
                                            else
                                            {
                                                radio.IntelbrasCentral.Zones[i + ((j - 7) * 8)].Status = ZoneStatus.Closed;
                                            }
                                        }
                                    }
                                }

                                // Abertura de zonas
                                else if (msg[6] == 6)
                                {
                                    // Same bitmap layout; set bits mean Opened and clear bits
                                    // Closed.
                                    radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnOpenZones;
                                    for (int i = 0; i < 8; i++)
                                    {
                                        for (int j = 7; j < 15; j++)
                                        {
                                            if (((msg[j] >> i) & 0x01) > 0)
                                            {
                                                radio.IntelbrasCentral.Zones[i + ((j - 7) * 8)].Status = ZoneStatus.Opened;
                                            }
                                            else
                                            {
                                                radio.IntelbrasCentral.Zones[i + ((j - 7) * 8)].Status = ZoneStatus.Closed;
                                            }
                                        }
                                    }
                                }

                                // Status das pgms
                                else if (msg[6] == 8)
                                {
                                    radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnPGMStatus;
                                    // Bits 0-2 of byte 7 give PGMs 0-2, and only when byte 7 is
                                    // below 8. Bits 0-7 of byte 8 give PGMs 3-10, and bits 0-7 of
                                    // byte 9 give PGMs 11-18.
                                    for (int i = 0; i < 8; i++)
                                    {
                                        if (msg[7] < 8 && i < 3)
                                        {
                                            if (((msg[7] >> i) & 0x01) > 0)
                                            {
                                                radio.IntelbrasCentral.PGMs[i].Status = PGMStatus.On;
                                            }
                                            else
                                            {
                                                radio.IntelbrasCentral.PGMs[i].Status = PGMStatus.Off;
                                            }
                                        }
                                        if (((msg[8] >> i) & 0x01) > 0)
                                        {
                                            radio.IntelbrasCentral.PGMs[i + 3].Status = PGMStatus.On;
                                        }
                                        else
                                        {
                                            radio.IntelbrasCentral.PGMs[i + 3].Status = PGMStatus.Off;
                                        }
                                        if (((msg[9] >> i) & 0x01) > 0)
                                        {
                                            radio.IntelbrasCentral.PGMs[i + 11].Status = PGMStatus.On;
                                        }
                                        else
                                        {
                                            radio.IntelbrasCentral.PGMs[i + 11].Status = PGMStatus.Off;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No data type matched, so the frame is logged as hex and -11 returned.
                        // Types that matched above but have no inner branch for their subtype fall
                        // through to the radio ID return instead.
                        Common.Logs.AppEventSource.Log.UnknowMessage(BitConverter.ToString(msg, 0, msg.Length).Replace("-", ""));
                        return -11;
                    }
                    #endregion
                    #endregion
                    // Reached by handlers that do not return on their own; the sender ID is the
                    // success result.
                    return (int)radioID;
                }
            }
            catch (Exception ex)
            {
                // Any exception during decoding, including index errors from short frames and
                // failed lookups of unregistered radios, is logged with the frame in hex and
                // reported as -10.
                Common.Logs.AppEventSource.Log.CommunicationError(ex.Message + BitConverter.ToString(msg, 0, msg.Length).Replace("-", " ") + " handleMessage");

                return -10;
            }
        }
        
        /// <summary>
        /// Reads a 16-bit value low byte first: 0x34 0x12 at index gives 0x1234 (4660). index + 1
        /// must lie inside msg.
        /// </summary>
        int getIntFromBytes(ref byte[] msg, int index)
        {
            return msg[index] + (msg[index + 1] << 8);
        }
        /// <summary>
        /// Reads a 16-bit value high byte first: 0x12 0x34 at index gives 0x1234.
        /// </summary>
        int getIntFromBytesRev(ref byte[] msg, int index)
        {
            return msg[index + 1] + (msg[index] << 8);
        }
    }
}
