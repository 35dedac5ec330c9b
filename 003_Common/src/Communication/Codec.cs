/*
 * Turns raw bytes received from the mesh master into decoded frames and applies them to the
 * MasterRadio model. messageBreaker cuts a buffer into frames. handleMessage then decodes each
 * frame under Utils._locker: event frames go to Mesh.Event, and binary frames, after a CRC check,
 * go to a decoder chosen by the command byte at index 2. That decoder updates diagnostics, signal,
 * route, PGM and firmware state, or the AlarmCentral of the panel behind a radio, and reports back
 * through an integer code plus ref strings and IDs. sendLorrevioCommand frames and sends a panel
 * request and is also called during decoding to chain a two-part zone read.
 */
using Common.CommunicationEng;
using System;
using Common.Mesh;
using System.Collections.Generic;
using System.Linq;
using Common.Logs;
using Common.Properties;
using System.Text;
using System.IO;
using static Common.LorrevioProtocol;

namespace Common.Communication
{
    /// <summary>
    /// Apart from the error-log switch the class keeps no state of its own; every decode works on
    /// the MasterRadio passed in and on static members of Utils and UtilsServer, so one instance
    /// can serve any number of buffers.
    /// </summary>
    public class Codec
    {
        /// <summary>
        /// Turned on only by the constructor, and only when the log folder already exists;
        /// messageBreaker reads it to decide whether to dump a buffer it cannot split.
        /// </summary>
        private bool logErrors = false;

        /// <summary>
        /// Folder for dumped buffers; nothing here creates it, so dumping stays off unless the
        /// folder was made beforehand.
        /// </summary>
        private string logErrorPath = "c:\\Lorrevio\\MessageLog\\";

        /// <summary>
        /// Passing true asks for failed buffers to be written to disk, but the switch stays off if
        /// the folder is missing or if checking for it throws; the empty catch swallows any
        /// exception so construction never fails.
        /// </summary>
        public Codec(bool logErr = false)
        {
            try
            {
                if (logErr)
                {
                    if(Directory.Exists(logErrorPath))
                    {
                        logErrors = true;
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Pass-through to LorrevioMessage.createMessage for building an outgoing frame addressed
        /// to dest; no state of this class is involved.
        /// </summary>
        public byte[] createMessage(UInt32 dest, PacketType command)
        {
            return LorrevioMessage.createMessage(dest, command);
        }

        /// <summary>
        /// Registers a radio that the network reports but master does not know, using the
        /// automatic-name label and default coordinates from Utils, and returns the new entry
        /// through radio. Only IDs 1 to 999 are accepted; 0 and 1000 or more are logged and give
        /// null. If AddRadio leaves no radio with that ID, First throws and the catch also yields
        /// null, so callers must expect null.
        /// </summary>
        private void addUnknownRadio(MasterRadio master, out BaseRadio radio, uint radioID, ref byte[] msg)
        {
            try
            {
                if (radioID > 0 && radioID < 1000)
                {
                    master.AddRadio(radioID, Resources.LabelRadioNameAddedAutomatically, Utils.GetLatNewRadio(), Utils.GetLonNewRadio());
                    // Looked up again after adding so the caller gets the instance master holds;
                    // if several radios share the ID, First returns the earliest.
                    radio = master.Radios.First(x => x.RadioID == radioID);
                    // The whole frame is logged as continuous hex: BitConverter gives 2A-01 for
                    // bytes 0x2A 0x01 and the Replace turns it into 2A01.
                    AppEventSource.Log.UnknowRadio(BitConverter.ToString(msg, 0, msg.Length).Replace("-", ""));
                }
                else
                {
                    AppEventSource.Log.CannotAddRadio("radioID = " + radioID);
                    // An out parameter must be assigned on every path, so each failure branch sets
                    // radio to null explicitly.
                    radio = null;
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.CannotAddRadio("addUnknownRadio " + ex.Message);
                radio = null;
            }
        }

        /// <summary>
        /// Polynomial XORed into the register by CalculaLorrevioCRC whenever a right shift drops
        /// out a 1 bit.
        /// </summary>
        private const int CRC_POLY = 0xA001;

        /// <summary>
        /// Computes a 16-bit CRC over the first tam bytes of inbuf, starting from 0xC181 and taking
        /// each byte least significant bit first. Each byte is XORed into the low end of the
        /// register; then, eight times, the register is shifted right and XORed with CRC_POLY if
        /// the bit shifted out was 1. The result fits in 16 bits and callers send it low byte
        /// first. A tam larger than inbuf throws IndexOutOfRangeException.
        /// </summary>
        static int CalculaLorrevioCRC(byte[] inbuf, int tam)
        {
            int flag, i;
            int crc = 0xC181;
            for (i = 0; i < tam; i++)
            {
                // byte is unsigned in C#, so the mask leaves the value unchanged.
                crc ^= inbuf[i] & 0x00ff;
                for (int j = 0; j < 8; j++)
                {
                    // Worked step for a zero first byte: crc stays 0xC181, its low bit is 1, so
                    // the shift gives 0x60C0 and the XOR with 0xA001 gives 0xC0C1.
                    flag = crc;
                    crc >>= 1;
                    if ((flag & 0x0001) == 0x0001)
                    {
                        crc ^= CRC_POLY;
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// Checks a reply laid out with data in bytes 4 to 39 and a one-byte additive checksum in
        /// byte 40: the 36 data bytes are summed and reduced modulo 256. Example: data summing to
        /// 0x1A3 must carry 0xA3 in byte 40. A frame shorter than 41 bytes makes the indexing
        /// throw, which the catch reports as a mismatch rather than an exception.
        /// </summary>
        private bool VerifyChecksumParadox(byte[] packet)
        {
            try
            {
                int somatorio = 0;

                for (int i = 0; i < 36; ++i) somatorio += packet[i + 4];

                byte checkSum = (byte)(somatorio % 256);

                byte ch2 = packet[40];

                return checkSum == ch2;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Byte 4 holds a count n; the n bytes from index 4 onward are combined by XOR and the
        /// result is subtracted from 255, which must equal byte 4 + n. The XOR of bytes stays
        /// within 0 to 255, so the difference is always a valid byte value. Example: n = 3 with
        /// bytes 0x03, 0xC0, 0xBE gives 0x7D, so byte 7 must be 0x82. Short frames throw inside the
        /// try and count as failure.
        /// </summary>
        private bool VerifyCheckSumJFL(byte[] data)
        {
            try
            {
                int somatorio = 0;

                int qtdBytesPayload = data[4];

                //Com o primeiro byte de verificação sendo o 5° byte da mensagem 
                //somaria calculando em cima do SA a RD os bits de customisação mais os dados do payload
                for (int i = 0; i < qtdBytesPayload; ++i) somatorio ^= data[i + 4];
                
                int checkSum = 255 - somatorio;

                if (data[4 + qtdBytesPayload] == checkSum) return true;
                else return false;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Allocates the outgoing buffer with two extra leading bytes and writes the fixed header
        /// 0xE4 0x04 into them; the rest stays zero until the caller copies the payload in from
        /// offset 2. tampayload must already include the two CRC bytes.
        /// </summary>
        public static byte[] CmdCabecalhoLorrevio(int tampayload)
        {
            byte[] cmdCabecalho = new byte[tampayload + 2];
            cmdCabecalho[0] = 0xE4;
            cmdCabecalho[1] = 0x04;
            return cmdCabecalho;
        }

        /// <summary>
        /// Builds a request for the alarm panel behind radio and sends it through Utils.com. Before
        /// the header the layout is: command, subcommand, a length byte, the password packed two
        /// digits per byte, 0xFF padding for a four-digit password, the optional param0 and param1,
        /// then the CRC from CalculaLorrevioCRC low byte first. Nothing is sent for the master (ID
        /// 0) or when no password is found; handleMessage calls it to chain the second half of a
        /// zone read.
        /// </summary>
        private void sendLorrevioCommand(Radio radio, byte command, byte subcommand, byte? param0 = null, byte? param1 = null)
        {
            if (radio.RadioID != 0)
            {
                byte[] cmdFullPayload;
                List<byte> payload = new List<byte>();

                payload.Add(command);
                payload.Add(subcommand);
                // Placeholder for the length byte, overwritten once the payload is complete.
                payload.Add(0x00);

                string pwd = "";

                // The password stored on the radio's LorrevioCentral wins, and the
                // UtilsServer.RadiosPasswd entry is used only when that one is null;
                // radio.LorrevioCentral itself must not be null here or the property access
                // throws.
                UtilsServer.RadioPasswd rdPWD = UtilsServer.RadiosPasswd.Find(x => x.radioID == radio.RadioID);
                if (radio.LorrevioCentral.Password != null)
                {
                    pwd = radio.LorrevioCentral.Password;
                }
                else
                {
                    if (rdPWD.Password != null)
                    {
                        pwd = rdPWD.Password;
                    }
                }

                // An empty password, whether stored empty or absent in both places, ends the call
                // without sending anything.
                if(pwd == "")
                    return;

                // Packs each pair of characters into one byte: the low four bits of the first
                // character's code become the high nibble and those of the second the low nibble,
                // so password 1234 yields 0x12 then 0x34. A last character without a partner gets
                // 0xF as its low nibble, so password 12345 yields 0x12, 0x34, 0x5F.
                UtilsServer.addPasswordLorrevio(payload, pwd);

                // A four-character password fills only two bytes, so 0xFF is appended as a third;
                // longer passwords get no padding.
                if (pwd.Length == 4)
                {
                    payload.Add(0xFF);
                }

                // Parameters are appended only when supplied, so the request grows by zero, one or
                // two bytes.
                if (param0 != null)
                    payload.Add(param0 ?? 0);
                if (param1 != null)
                    payload.Add(param1 ?? 0);

                // The length counts everything after the first three bytes and before the CRC.
                // Example: password 1234 and no parameters gives six bytes in the list, so the
                // length byte is 3.
                payload[2] = (byte)(payload.Count - 3);

                // The CRC covers command, subcommand, length and data and is appended low byte
                // first; the six-byte example becomes eight bytes, and the framed buffer is ten
                // bytes with the header.
                int crc = CalculaLorrevioCRC(payload.ToArray(), payload.Count);
                payload.Add((byte)(crc & 0xFF));
                payload.Add((byte)((crc >> 8) & 0xFF));

                cmdFullPayload = CmdCabecalhoLorrevio(payload.Count);

                Array.Copy(payload.ToArray(), 0, cmdFullPayload, 2, payload.Count);

                Console.WriteLine("Enviado Get: =================> " + BitConverter.ToString(cmdFullPayload).Replace("-", " "));

                // The frame is written into the result of LorrevioProtocol.Lorrevio.Clone(); its
                // body must have room for every framed byte or the loop throws
                // IndexOutOfRangeException.
                PacketType msg = LorrevioProtocol.Lorrevio.Clone();
                
                for (int i = 0; i < cmdFullPayload.Length; i++)
                {
                    msg.body[i] = cmdFullPayload[i];
                }

                // Sent through the shared connection in Utils.com, addressed by the radio's ID.
                var com = Utils.com;
                com.sendMessage(radio.RadioID, msg);
            }
        }

        /// <summary>
        /// Splits fullBuffer into frames by looking at the bytes not yet consumed (sum counts the
        /// consumed ones) and classifying the start of that remainder. Event frames run up to the
        /// first 0x14 byte; frames starting 0xFA 0xFF are 8 or 24 bytes depending on type byte 3.
        /// Anything else is accepted only if the whole remainder has a valid CRC in its last two
        /// bytes, so such a frame must be the last one in the buffer. At the first remainder it
        /// cannot classify, it returns the frames found so far and drops the rest.
        /// </summary>
        public List<byte[]> messageBreaker(byte[] fullBuffer)
        {
            List<byte[]> ret = new List<byte[]>();
            int sum = 0;
            int messageEnd = 0;

            // Example: an 8-byte 0xFA 0xFF frame of type 1 followed by a 10-byte radio frame. The
            // first pass sets sum to 8. The second checks the CRC over bytes 8 to 15 against bytes
            // 16 and 17 and sets sum to 18, and the loop ends with two frames.
            while (sum < fullBuffer.Length)
            {
                // The remainder is copied on every pass so each test below can index from 0.
                byte[] sub = new byte[fullBuffer.Length - sum];
                Buffer.BlockCopy(fullBuffer, sum, sub, 0, (fullBuffer.Length - sum));

                bool found = false;
                // Event frames need at least 21 bytes and begin with 0x35 or 0x36 followed by
                // three 0x30 bytes; handleMessage tests the same prefix to send them to the event
                // decoder.
                if (sub.Length >= 21 && (sub[0] == 0x35 || sub[0] == 0x36) && (sub[1] == 0x30 && sub[2] == 0x30) && sub[3] == 0x30)
                {
                    for (int i = 0; i < sub.Length; i++)
                    {
                        // The terminator 0x14 is kept in the frame: messageEnd is its index and
                        // sum moves past it. If no 0x14 appears, found stays false and splitting
                        // stops.
                        if (sub[i] == 0x14)
                        {
                            sum += (i + 1);
                            messageEnd = i;
                            found = true;
                            break;
                        }
                    }
                }
                else if (sub.Length >= 6 && sub[0] == 0xfa && sub[1] == 0xff)
                {
                    // Type 1 frames are 8 bytes and type 2 frames 24; any other type, or fewer
                    // bytes than the type needs, stops splitting. handleMessage reads the first
                    // two bytes of these frames as ID 0xFFFA.
                    if (sub[3] == 1 && sub.Length >= 8)
                    {
                        sum += 8;
                        messageEnd = 7;
                        found = true;
                    }
                    else if (sub[3] == 2 && sub.Length >= 24)
                    {
                        sum += 24;
                        messageEnd = 23;
                        found = true;
                    }
                }
                else if (sub.Length >= 5 && (sub[2] == HavePGM.body[0] || sub[2] == ResetPGM.body[0] || sub[2] == ReadAllInput.body[0] || sub[2] == ReadAllRelay.body[0] || sub[2] == InputStatus.body[0] || sub[2] == RelayStatus.body[0] || sub[2] == WriteAllInput.body[0] || sub[2] == WriteAllRelay.body[0]))
                {
                    // Frames whose third byte is a PGM command code use CRC seed 0x81C3; the CRC
                    // over all but the last two bytes must equal those two bytes read low byte
                    // first, e.g. a trailer of 0x34 0x12 means 0x1234.
                    if (LorrevioMessage.CRC(ref sub, (uint)(sub.Length-2), LorrevioMessage.PGMSeed) == sub[sub.Length - 2] + (sub[sub.Length - 1] << 8))
                    {
                        sum += sub.Length;
                        messageEnd = (sub.Length - 1);
                        found = true;
                    }
                }
                else if (sub.Length >= 5)
                {                    
                    // All other remainders of five or more bytes are checked the same way with
                    // seed 0xC181, again over the entire remainder.
                    if (LorrevioMessage.CRC(ref sub, (uint)(sub.Length - 2), LorrevioMessage.DefaultSeed) == sub[sub.Length - 2] + (sub[sub.Length - 1] << 8))
                    {
                        sum += sub.Length;
                        messageEnd = (sub.Length - 1);
                        found = true;
                    }
                }
                else
                {
                    // Fewer than five bytes are left and they match no rule. When logging is on,
                    // the whole original buffer is dumped under a fresh random file name.
                    // Write failures are ignored and the frames found so far are returned.
                    try
                    {
                        if (logErrors)
                        {
                            File.WriteAllBytes(logErrorPath + Path.GetRandomFileName(), fullBuffer);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    return ret;
                }

                if (found)
                {
                    try
                    {
                        // Copies bytes 0 to messageEnd of the remainder into a new array, so the
                        // returned frames do not share storage with fullBuffer.
                        byte[] lastMessage = new byte[messageEnd + 1];
                        Buffer.BlockCopy(sub, 0, lastMessage, 0, messageEnd + 1);
                        ret.Add(lastMessage);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    // A recognised start whose frame is incomplete or fails its CRC ends splitting
                    // the same way as an unrecognised one, dumping the buffer when logging is on.
                    try
                    {
                        if (logErrors)
                        {
                            File.WriteAllBytes(logErrorPath + Path.GetRandomFileName(), fullBuffer);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    return ret;
                }
            }

            return ret;
        }

        /// <summary>
        /// Number of PGM inputs read from an input block reply; each input takes four bytes.
        /// </summary>
        private static Int32 NumOfInputs = 4;

        /// <summary>
        /// Number of PGM relays read from a relay block reply, with the same four-byte layout as
        /// inputs.
        /// </summary>
        private static Int32 NumOfRelays = 3;

        /// <summary>
        /// Decodes one frame produced by messageBreaker and applies it to master and its radios.
        /// Returns the radio ID on success; -1 after an event added an unknown radio; -2 for other
        /// events and plain controller frames; -10 for CRC errors or any exception; -11 for an
        /// unknown command; -20 and -21 for controller status frames. decodedMessage gets text for
        /// events and controller errors, packageIn the recognised packet's name, newRadio the ID of
        /// a radio added automatically, and remoteRead the ID of a radio to read after a firmware
        /// transfer ends.
        /// </summary>
        public Int32 handleMessage(byte[] msg, MasterRadio master, ref string decodedMessage, ref string packageIn, ref UInt32 remoteRead, ref UInt32 newRadio, ref byte[] response)
        {
            try
            {
                Console.WriteLine("Recebido Radio 001: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));

                // All model changes happen inside this lock, so decoding is serialised with any
                // other code that locks Utils._locker.
                lock (Utils._locker)
                {
                    BaseRadio baseRadio = null;
                    Radio radio = null;
                    // Frames with the event prefix are passed whole to Mesh.Event; no CRC is
                    // checked here and no radio ID is read from bytes 0 and 1.
                    if ((msg[0] == 0x35 || msg[0] == 0x36) && (msg[1] == 0x30 && msg[2] == 0x30) && msg[3] == 0x30)
                    {
                        // Stays -2 unless this event causes a radio to be added, in which case it
                        // becomes -1.
                        Int32 ret = -2;

                        Console.WriteLine("Evento Recebido Radio1: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));
                        Mesh.Event newEvent = new Mesh.Event(msg, master);
                        decodedMessage = newEvent.ToString();

                        // Auto-add applies only to events flagged IsLorrevioEvent whose Zone is 1
                        // to 999 and not yet a radio, and only when checkEventContactId accepts
                        // the frame.
                        if (newEvent.IsLorrevioEvent && master.Radios.Count(x => x.RadioID == newEvent.Zone) == 0 && newEvent.Zone != 0 && newEvent.Zone < 1000)
                        {
                            try
                            {
                                if (Mesh.Event.checkEventContactId(newEvent, msg))
                                {
                                    // If addUnknownRadio returns null the next line throws; the
                                    // catch below then logs the default coordinates and returns
                                    // -10 without storing the event.
                                    addUnknownRadio(master, out baseRadio, (uint)newEvent.Zone, ref msg);
                                    newRadio = baseRadio.RadioID;
                                    baseRadio.Account = newEvent.Account;
                                    (baseRadio as Radio).LastEventReceivedTime = DateTime.Now;
                                    (baseRadio as Radio).LastEventReceived = newEvent.EventCode;
                                    baseRadio.LastRadioEventReceived = newEvent.EventCode;
                                    // -1 tells the caller that newRadio now holds the ID of the
                                    // radio just added.
                                    ret = -1;
                                }
                            }
                            catch (Exception ex)
                            {
                                AppEventSource.Log.CannotAddRadio(newEvent.ToString() + " - Default Location: " + Utils.systemSettings.NewRadioSettings.NewRadioLat + ";" + Utils.systemSettings.NewRadioSettings.NewRadioLon + " " + ex.Message);
                                return -10;
                            }
                        }
                        // Also runs right after an auto-add, since the radio now exists; the
                        // account is copied to the first radio with that ID.
                        if (newEvent.IsLorrevioEvent && master.Radios.Count(x => x.RadioID == newEvent.Zone) > 0)
                        {
                            master.Radios.Where(x => x.RadioID == newEvent.Zone).First().Account = newEvent.Account;
                        }

                        // For events flagged IsLorrevioEvent, Zone is the radio ID; other events
                        // are matched to a radio by account below.
                        if (newEvent.IsLorrevioEvent)
                        {
                            Radio rd = master.Radios.FirstOrDefault(x => x.RadioID == newEvent.Zone);

                            if (rd != null)
                            {
                                rd.LastEventReceivedTime = DateTime.Now;
                                rd.LastEventReceived = newEvent.EventCode;
                                // Codes containing E89 update the last-event fields but leave
                                // LastRadioEventReceived unchanged.
                                if (!newEvent.EventCode.Contains("E89"))
                                    rd.LastRadioEventReceived = newEvent.EventCode;
                            }
                        }
                        else if(master.Radios.Count(x => x.Account == newEvent.Account) > 0)
                        {
                            // When several radios share the account, the one with the lowest
                            // RadioID receives the event.
                            Radio rd = master.Radios.OrderBy(x => x.RadioID).FirstOrDefault(x => x.Account == newEvent.Account);

                            if (rd != null)
                            {
                                rd.LastEventReceivedTime = DateTime.Now;
                                rd.LastEventReceived = newEvent.EventCode;
                                if (!newEvent.EventCode.Contains("E89"))
                                    rd.LastRadioEventReceived = newEvent.EventCode;
                            }
                        }

                        // Event code E880 closes any firmware transfer involving the zone's radio:
                        // both radios of the pair are set to OK and unlinked. remoteRead is set to
                        // the zone even when no such radio exists, so the caller can read that
                        // radio again.
                        if (newEvent.EventCode == "E880")
                        {
                            var rd = master.Radios.FirstOrDefault(x => (int)x.RadioID == newEvent.Zone);

                            if (rd != null)
                            {
                                var rdd = rd.firmwareToFromID;

                                if (rdd != null)
                                {
                                    rdd.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                    rdd.firmwareToFromID = null;

                                    rd.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                    rd.firmwareToFromID = null;
                                }
                            }                                

                            remoteRead = (UInt32)newEvent.Zone;
                        }

                        // E886 and E882 only stamp the time of receipt on the matching radio;
                        // unknown zones are ignored.
                        if (newEvent.EventCode == "E886")
                        {
                            Radio r = master.Radios.FirstOrDefault(x => (int)x.RadioID == newEvent.Zone);
                            if (r != null)
                                r.lastE886 = DateTime.Now;
                        }

                        if (newEvent.EventCode == "E882")
                        {
                            Radio r = master.Radios.FirstOrDefault(x => (int)x.RadioID == newEvent.Zone);
                            if (r != null)
                                r.lastE882 = DateTime.Now;
                        }

                        // Every event that gets this far is kept in master.Events, whether or not
                        // a radio matched.
                        master.Events.Add(newEvent);
                        return ret;
                    }
                    else
                    {
                        // Binary frames carry the sender's radio ID little-endian in bytes 0 and
                        // 1. Example: 0x2A 0x01 gives 0x012A, which is 298. Controller frames
                        // starting 0xFA 0xFF give 0xFFFA, and 0 means the master radio.
                        UInt32 radioID = (uint)(msg[0] + (msg[1] << 8));

                        if (msg[2] == HavePGM.body[0] || msg[2] == ResetPGM.body[0] || msg[2] == ReadAllInput.body[0] || msg[2] == ReadAllRelay.body[0]
                            || msg[2] == InputStatus.body[0] || msg[2] == RelayStatus.body[0] || msg[2] == WriteAllInput.body[0] ||  msg[2] == WriteAllRelay.body[0])
                        {
                            // PGM replies use CRC seed 0x81C3, as in messageBreaker; a mismatch is
                            // logged with the frame as ASCII and returns -10.
                            if (!LorrevioMessage.checkCRC(ref msg, LorrevioMessage.PGMSeed))
                            {
                                AppEventSource.Log.CommunicationError(Resources.ErrorMessageWithCRCError + " (PGM) " + Encoding.ASCII.GetString(msg, 0, msg.Count()));
                                return -10;
                            }
                        }
                        else
                        {
                            // Controller frames from ID 0xFFFA skip the CRC test; all other binary
                            // frames are checked with seed 0.
                            if(radioID != 0xFFFA)
                                if (!LorrevioMessage.checkCRC(ref msg, 0))
                                {
                                    AppEventSource.Log.CommunicationError(Resources.ErrorMessageWithCRCError + " " + Encoding.ASCII.GetString(msg, 0, msg.Count()));
                                    return -10;
                                }
                        }

                        // Controller status frames. Type 2 with byte 4 other than 0x6f returns -20
                        // and sets decodedMessage to one of four error texts chosen by byte 4; an
                        // unlisted byte 4 leaves decodedMessage as it was. Type 2 with 0x6f clears
                        // it and returns -21; any other type returns -2.
                        if (radioID == 0xFFFA)
                        {
                            if (msg[3] == 0x02 && msg[4] != 0x6f)
                            {
                                if (msg[4] == 0x62)
                                    decodedMessage = Resources.ControllerErrorB;
                                else if (msg[4] == 0x63)
                                    decodedMessage = Resources.ControllerErrorC;
                                else if (msg[4] == 0x6e)
                                    decodedMessage = Resources.ControllerErrorN;
                                else if (msg[4] == 0x65)
                                    decodedMessage = Resources.ControllerErrorE;
                                return -20;
                            }
                            else if (msg[3] == 0x02 && msg[4] == 0x6f)
                            {
                                decodedMessage = "";
                                return -21;
                            }
                            else
                                return -2;
                        }

                        // ID 0 is the master itself and radio stays null, so the branches below
                        // that use radio need a nonzero ID.
                        if (radioID == 0)
                            baseRadio = master;
                        else
                        {
                            if (master.Radios.Count(x => x.RadioID == radioID) == 0)
                            {
                                if ((msg[0] == 0x35 || msg[0] == 0x36) && (msg[1] == 0x30 && msg[2] == 0x30 && msg[3] == 0x30) && radioID > 0 && radioID < 1000)
                                {
                                    Mesh.Event newEvent = new Mesh.Event(msg, master);
                                    
                                    if(Mesh.Event.checkEventContactId(newEvent, msg))
                                    {
                                        addUnknownRadio(master, out baseRadio, radioID, ref msg);
                                        newRadio = baseRadio.RadioID;
                                    }
                                }
                                else if (msg[2] == RemoteRead.body[0] && msg.Length >= RemoteRead.expectedSize)
                                {   // a radio answering Discovery's probe
                                    addUnknownRadio(master, out baseRadio, radioID, ref msg);
                                    newRadio = radioID;
                                }
                            }

                            // A nonzero ID still missing from master.Radios makes First throw, and
                            // the outer catch returns -10.
                            baseRadio = master.Radios.First(x => x.RadioID == radioID);
                            radio = baseRadio as Radio;
                        }

                        // Byte 2 selects the decoder. Each branch sets packageIn to the packet's
                        // name, and most update baseRadio, which is the master for ID 0.
                        byte command = msg[2];

                        // A BypassRelay reply with byte 3 equal to 0x80 is reported under the
                        // PGMPulseRelay name; this reply, like PeriodicTest, RFChannel and
                        // Programming, changes no state.
                        if (command == LorrevioProtocol.BypassRelay.body[0])
                        {
                            if (msg[3] == 0x80)
                                packageIn = LorrevioProtocol.PGMPulseRelay.name;
                            else
                                packageIn = LorrevioProtocol.BypassRelay.name;
                        }
                        else if (command == LorrevioProtocol.PeriodicTest.body[0])
                        {
                            packageIn = LorrevioProtocol.PeriodicTest.name;
                        }
                        else if (command == LorrevioProtocol.RFChannel.body[0])
                        {
                            packageIn = LorrevioProtocol.RFChannel.name;
                        }
                        else if (command == LorrevioProtocol.Programming.body[0])
                        {
                            packageIn = LorrevioProtocol.Programming.name;
                        }
                        else if (command == LorrevioProtocol.RSSI.body[0] || command == LorrevioProtocol.RSSI_2.body[0])
                        {
                            // Both RSSI command codes are decoded alike and named RSSI. The
                            // gateway ID is little-endian in bytes 3 and 4, followed by the two
                            // signal bytes. Frames longer than 15 bytes add a response time in
                            // milliseconds stored big-endian in bytes 13 and 14, e.g. 0x01 0xF4
                            // gives 500 ms.
                            packageIn = LorrevioProtocol.RSSI.name;
                            RSSIInfo rssi = new RSSIInfo(radio);
                            rssi.GatewayID = (UInt32)getIntFromBytes(ref msg, 3);
                            rssi.RSSIGo = msg[5];
                            rssi.RSSIBack = msg[6];
                            if(msg.Length > 15)
                                rssi.ResponseTime = new TimeSpan(0, 0, 0, 0, (msg[14] << 0 | msg[13] << 8));
                            rssi.Received = DateTime.Now;
                            // Each reading is appended, so baseRadio.RSSI keeps a history rather
                            // than only the last value.
                            baseRadio.RSSI.Add(rssi);
                        }
                        else if (command == LorrevioProtocol.Noise.body[0])
                        {
                            packageIn = LorrevioProtocol.Noise.name;
                            // Noise for the master is built with NoiseInfo(master) and for other
                            // radios with NoiseInfo(radio); min, average and max come from bytes 3
                            // to 5 and are appended to the history.
                            NoiseInfo noise = radioID == 0 ? new NoiseInfo(master) : new NoiseInfo(radio);
                            noise.NoiseMin = msg[3];
                            noise.NoiseAvg = msg[4];
                            noise.NoiseMax = msg[5];
                            noise.Received = DateTime.Now;
                            baseRadio.Noise.Add(noise);
                        }
                        else if (command == LorrevioProtocol.TraceRoute.body[0])
                        {
                            // A route reply replaces the previous route and sets RouteNew with the
                            // time of receipt.
                            packageIn = LorrevioProtocol.TraceRoute.name;
                            baseRadio.RouteNew = true;
                            baseRadio.RouteReceived = DateTime.Now;
                            baseRadio.Route.Clear();
                            // Hops are little-endian IDs read from byte 3 in steps of two,
                            // stopping before the last two bytes; an 11-byte frame reads hops at
                            // 3, 5 and 7. An unknown hop above 1023 discards the whole route and
                            // clears RouteNew; unknown hops up to 1023 and hop 0 are kept.
                            for (int i = 3; i < msg.Length - 2; i += 2)
                            {
                                int foundRadio = getIntFromBytes(ref msg, i);
                                baseRadio.Route.Add(foundRadio);
                                if(master.Radios.Count(x => x.RadioID == foundRadio) == 0 && foundRadio != 0)
                                {
                                    if (foundRadio > 1023)
                                    {
                                        baseRadio.RouteNew = false;
                                        baseRadio.Route.Clear();
                                        break;
                                    }
                                }
                            }
                        }
                        else if (command == LorrevioProtocol.Diagnostic.body[0])
                        {
                            // Diagnostic layout: temperatures in bytes 3 to 5 as raw values,
                            // supply voltages in tenths in bytes 6 to 8 (33 becomes 3.3), then
                            // counters. ResetCount is big-endian while PorCount and WDCount are
                            // little-endian, as read by the two helpers at the end of the class.
                            packageIn = LorrevioProtocol.Diagnostic.name;

                            baseRadio.DiagnosticReceived = DateTime.Now;

                            baseRadio.TemperatureMin = msg[3];
                            baseRadio.Temperature = msg[4];
                            baseRadio.TemperatureMax = msg[5];
                            baseRadio.V3v3Min = msg[6] / 10f;
                            baseRadio.V3v3Avg = msg[7] / 10f;
                            baseRadio.V3v3Max = msg[8] / 10f;
                            baseRadio.ResetCount = getIntFromBytesRev(ref msg, 9);
                            baseRadio.PorCount = getIntFromBytes(ref msg, 11);
                            baseRadio.WDCount = getIntFromBytes(ref msg, 13);
                            baseRadio.StatusFlags = msg[15];

                            // Uptime is four bytes big-endian at 16 to 19 counting seconds, split
                            // into days, hours, minutes and seconds; 0x00 0x01 0x51 0x80 is 86400
                            // seconds, one day.
                            int sec = 0;
                            for (int i = 0; i < 4; i++)
                                sec = sec * 256 + msg[i + 16];
                            baseRadio.Uptime = new TimeSpan(sec / 86400, (sec / 3600) % 24, (sec / 60) % 60, sec % 60);
                            sec = 0;
                            for (int i = 0; i < 4; i++)
                                sec = sec * 256 + msg[i + 20];
                            // ResetTime uses the same four-byte conversion on bytes 20 to 23.
                            baseRadio.ResetTime = new TimeSpan(sec / 86400, (sec / 3600) % 24, (sec / 60) % 60, sec % 60);
                            // Battery is little-endian in bytes 24 and 25. Bytes 28 to 31 and 32
                            // to 35 are four-byte big-endian counters, and the L1 and L2 values
                            // from 36 to 43 are big-endian pairs.
                            baseRadio.Battery = getIntFromBytes(ref msg, 24);
                            baseRadio.MasterStatus = msg[26];
                            baseRadio.VoltageLine = msg[27];
                            sec = 0;
                            for (int i = 0; i < 4; i++)
                                sec = sec * 256 + msg[i + 28];
                            baseRadio.OKEvents = sec;
                            sec = 0;
                            for (int i = 0; i < 4; i++)
                                sec = sec * 256 + msg[i + 32];
                            baseRadio.CIDLQ = sec;
                            baseRadio.L1Level = getIntFromBytesRev(ref msg, 36);
                            baseRadio.L2Level = getIntFromBytesRev(ref msg, 38);
                            baseRadio.L1Max = getIntFromBytesRev(ref msg, 40);
                            baseRadio.L2Max = getIntFromBytesRev(ref msg, 42);
                            // StatusRadio1 and StatusRadio2 repeat bytes 15 and 26, already stored
                            // as StatusFlags and MasterStatus.
                            baseRadio.StatusRadio1 = msg[15];
                            baseRadio.StatusRadio2 = msg[26];
                            // Battery voltages, in tenths like the supply voltages, are present
                            // only when byte 44 holds the marker 'U'; otherwise the three values
                            // are reset to 0 rather than kept from an earlier reply.
                            if(msg.Length > 47 && msg[44] == (byte)'U')
                            {
                                baseRadio.VoltageBatMin = msg[45] / 10f;
                                baseRadio.VoltageBat = msg[46] / 10f;
                                baseRadio.VoltageBatMax = msg[47] / 10f;
                            }
                            else
                            {
                                baseRadio.VoltageBatMin = 0;
                                baseRadio.VoltageBat = 0;
                                baseRadio.VoltageBatMax = 0;
                            }

                            // Only the master's diagnostics are logged, as one semicolon-separated
                            // line in field order.
                            if(radioID == 0)
                                AppEventSource.Log.MasterInfo(packageIn + ";" + baseRadio.TemperatureMin + ";" + baseRadio.Temperature + ";" + baseRadio.TemperatureMax + ";" + baseRadio.V3v3Min + ";" + baseRadio.V3v3Avg + ";" + baseRadio.V3v3Max + ";" + baseRadio.ResetCount + ";" + baseRadio.PorCount + ";" + baseRadio.WDCount + ";" + baseRadio.StatusFlags + ";" + baseRadio.Uptime + ";" + baseRadio.ResetTime + ";" + baseRadio.Battery + ";" + baseRadio.MasterStatus + ";" + baseRadio.VoltageLine + ";" + baseRadio.OKEvents + ";" + baseRadio.CIDLQ + ";" + baseRadio.L1Level + ";" + baseRadio.L2Level + ";" + baseRadio.L1Max + ";" + baseRadio.L2Max + ";" + baseRadio.StatusRadio1 + ";" + baseRadio.StatusRadio2 + ";" + baseRadio.VoltageBatMin + ";" + baseRadio.VoltageBat + ";" + baseRadio.VoltageBatMax);
                        }
                        else if (command == LorrevioProtocol.PartitionClientCode.body[0])
                        {
                            // Client codes are four bytes each. For the master only one code,
                            // bytes 4 to 7, is kept as MasterPartition after two byte
                            // substitutions.
                            packageIn = LorrevioProtocol.PartitionClientCode.name;

                            if (radioID == 0)
                            {
                                byte[] part = new byte[4];
                                part[0] = msg[4];
                                part[1] = msg[5];
                                part[2] = msg[6];
                                part[3] = msg[7];
                                for (int i = 0; i < 4; i++)
                                {
                                    if (part[i] == 0x2a)
                                        part[i] = 0x42; //*
                                    if (part[i] == 0x23)
                                        part[i] = 0x43; //#
                                }
                                master.MasterPartition = Encoding.UTF8.GetString(part, 0, part.Length);
                            }
                            else
                            {
                                // For a radio, nine partition codes are read at five-byte steps:
                                // partition p uses bytes 4+5p to 7+5p, so partition 8 ends at byte
                                // 47. A code whose first byte is 0 is stored as null, and the list
                                // is rebuilt from scratch on every reply.
                                radio.LastPartitionUpdateReceived = DateTime.Now;
                                byte[] part = new byte[4];
                                radio.ClientCodePartitions = new List<ClientCodePartition>();
                                for (int p = 0; p < 9; p++)
                                {
                                    if (radio.RadioID == 0 && p > 0)
                                    {
                                        break;
                                    }

                                    part[0] = msg[4 + (p * 5)];
                                    part[1] = msg[5 + (p * 5)];
                                    part[2] = msg[6 + (p * 5)];
                                    part[3] = msg[7 + (p * 5)];
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (part[i] == 0x2a)
                                            part[i] = 0x42; //*
                                        if (part[i] == 0x23)
                                            part[i] = 0x43; //#
                                    }
                                    if (part[0] == 0x00)
                                    {
                                        radio.ClientCodePartitions.Add(new ClientCodePartition(p, null, false, radio));
                                    }
                                    else
                                    {
                                        radio.ClientCodePartitions.Add(new ClientCodePartition(p, Encoding.UTF8.GetString(part, 0, part.Length), false, radio));
                                    }
                                }

                                // Byte 49 tells which extended layout follows. 0x55 installs the
                                // fixed event codes 0x82 and 0x191; 0x56 and above read two event
                                // codes from bytes 50 to 53; lower values only set defaults.
                                // Communication comes from byte 54, with 0 read as 1.
                                radio.ClientCodeLastMessageType = msg[49];
                                if (msg[49] == 0x55)
                                {
                                    radio.Communication = (msg[54] != 0 ? msg[54] : 1);
                                    radio.ClientEventCodes.Clear();
                                    if (radio.ClientEventCodes.Count() == 0)
                                    {
                                        radio.ClientEventCodes.Add(new ClientEventCode(1, 0x82, false, radio));
                                        radio.ClientEventCodes.Add(new ClientEventCode(2, 0x191, true, radio));
                                    }
                                    // Byte 55 is the radio's own partition, and values above 8
                                    // become 0, so the First below always finds one of the nine
                                    // partitions just added.
                                    if(msg[55] > 8)
                                    {
                                        radio.RadioPartition = 0;
                                    }
                                    else
                                    {
                                        radio.RadioPartition = msg[55];
                                    }
                                    radio.ClientCodePartitions.Where(x => x.PartitionID == radio.RadioPartition).First().EventsRadio = true;
                                    radio.ClientCodePartEvent1 = 0x82;
                                    radio.ClientCodePartEvent2 = 0x191;
                                    radio.ClientCodePartEvent1Inverted = true;
                                    radio.ClientCodePartEvent2Inverted = false;
                                }
                                else if (msg[49] >= 0x56)
                                {
                                    radio.Communication = (msg[54] != 0 ? msg[54] : 1);
                                    radio.ClientEventCodes.Clear();
                                    if (radio.ClientEventCodes.Count() == 0)
                                    {
                                        // Each event code takes 15 bits, low byte first, and the
                                        // top bit of its high byte is the inverted flag; bytes
                                        // 0x91 0x81 give code 0x191 with the flag set. Code 1
                                        // comes from bytes 52 and 53, code 2 from 50 and 51.
                                        radio.ClientEventCodes.Add(new ClientEventCode(1, (msg[52] + (msg[53] & 0x7F) * 0x100), ((msg[53] & 0x80) > 0), radio));
                                        radio.ClientEventCodes.Add(new ClientEventCode(2, (msg[50] + (msg[51] & 0x7F) * 0x100), ((msg[51] & 0x80) > 0), radio));
                                    }
                                    if (msg[55] > 8)
                                    {
                                        radio.RadioPartition = 0;
                                    }
                                    else
                                    {
                                        radio.RadioPartition = msg[55];
                                    }
                                    radio.ClientCodePartitions.Where(x => x.PartitionID == radio.RadioPartition).First().EventsRadio = true;
                                }
                                else
                                {
                                    // Older layouts carry no communication or partition data, so
                                    // the defaults 1 and 0 are used.
                                    radio.Communication = 1;
                                    radio.RadioPartition = 0;
                                    radio.ClientCodePartitions.Where(x => x.PartitionID == radio.RadioPartition).First().EventsRadio = true;
                                }                                      
                            }
                        }
                        else if ((command == LocalRead.body[0] || command == RemoteRead.body[0]) && msg.Length >= Math.Min(LocalRead.expectedSize, RemoteRead.expectedSize))
                        {
                            // Local and remote reads share one layout. The length test uses the
                            // smaller of their expected sizes, so a shorter frame falls through to
                            // the later tests.
                            packageIn = msg[2] == LocalRead.body[0] ? LocalRead.name : RemoteRead.name;

                            // Hardware version comes from byte 9; the codes 0x0E and 0x15 are
                            // replaced by 0x8D and 0xD3 when byte 30 is 0x01.
                            baseRadio.VersionHW = msg[9];

                            if (baseRadio.VersionHW == HWVersions.v14)
                            {
                                if (msg[30] == 0x01)
                                {
                                    baseRadio.VersionHW = HWVersions.v141;
                                }
                            }

                            if (baseRadio.VersionHW == HWVersions.v21)
                            {
                                if (msg[30] == 0x01)
                                {
                                    baseRadio.VersionHW = HWVersions.v211;
                                }
                            }
                            
                            // Firmware version is byte 17 and revision byte 11.
                            baseRadio.VersionFW = msg[17];
                            baseRadio.RevisionFW = msg[11];

                            // A radio reporting firmware newer than the lastVersion recorded on
                            // its MasterRd, or that version with another revision, resets
                            // lastVersion and lastRevision there to -1.
                            if (baseRadio is Radio)
                                if (baseRadio.VersionFW > ((Radio)baseRadio).MasterRd.lastVersion || (baseRadio.VersionFW == ((Radio)baseRadio).MasterRd.lastVersion && baseRadio.RevisionFW != ((Radio)baseRadio).MasterRd.lastRevision))
                                {
                                    ((Radio)baseRadio).MasterRd.lastRevision = -1;
                                    ((Radio)baseRadio).MasterRd.lastVersion = -1;
                                }
                            // Bit 0 of byte 21 sets SuspendWithLowVoltage; the channel is byte 12.
                            baseRadio.SuspendWithLowVoltage = ((msg[21] & 0x01) > 0 ? true : false);
                            baseRadio.Channel = msg[12];

                            // Master-only settings. Speed is 3 minus the low seven bits of byte
                            // 15, so 0x81 gives 2. PeriodicTest is big-endian in bytes 20 and 21,
                            // capped at 999; CommandEvent comes from byte 13, capped at 2.
                            if (radioID == 0)
                            {
                                ((MasterRadio)baseRadio).Speed = 3 - (msg[15] & 0x7f);
                                ((MasterRadio)baseRadio).SerialBaud = msg[16];
                                ((MasterRadio)baseRadio).Protocol = msg[10];
                                ((MasterRadio)baseRadio).PeriodicTest = (uint)getIntFromBytesRev(ref msg, 20);
                                if (((MasterRadio)baseRadio).PeriodicTest > 999)
                                    ((MasterRadio)baseRadio).PeriodicTest = 999;
                                ((MasterRadio)baseRadio).CommandEvent = msg[13];
                                if (((MasterRadio)baseRadio).CommandEvent > 2)
                                    ((MasterRadio)baseRadio).CommandEvent = 2;
                                // KeepAliveVersion depends on the firmware byte. For 0x6B it is
                                // byte 40 when hardware is below 18 and revision is 0, else byte
                                // 28; from 0x6C upward it is byte 28; below 0x6B it is 0.
                                if (msg[17] == 0x6b)
                                {
                                    if (baseRadio.VersionHW < 18 && baseRadio.RevisionFW == 0)
                                        ((MasterRadio)baseRadio).KeepAliveVersion = msg[40];
                                    else
                                        ((MasterRadio)baseRadio).KeepAliveVersion = msg[28];
                                }
                                else if (msg[17] >= 0x6c)
                                {
                                    ((MasterRadio)baseRadio).KeepAliveVersion = msg[28];

                                    // E810Enabled and E812Enabled come from bits 0 and 2 of byte 3
                                    // only for firmware 0x6D to 0xC7, or for 0x6C with revision 3
                                    // or more; otherwise both are set to null rather than false.
                                    if (msg[17] < 0xC8 && (msg[17] >= 0x6D || (msg[17] == 0x6C && msg[11] >= 0x03)))
                                    {
                                        ((MasterRadio)baseRadio).E810Enabled = ((msg[3] & 0x01) > 0);
                                        ((MasterRadio)baseRadio).E812Enabled = ((msg[3] & 0x04) > 0);
                                    }
                                    else
                                    {
                                        ((MasterRadio)baseRadio).E810Enabled = null;
                                        ((MasterRadio)baseRadio).E812Enabled = null;
                                    }
                                }
                                else
                                    ((MasterRadio)baseRadio).KeepAliveVersion = 0;
                            }
                            else
                            {
                                // Radios with firmware 3 or later report communication in byte 26,
                                // with 0 read as 1, and their partition in byte 27; older ones get
                                // 1 and 0.
                                if (baseRadio.VersionFW >= 0x03)
                                {
                                    radio.Communication = (msg[26] != 0 ? msg[26] : 1);
                                    radio.RadioPartition = msg[27];
                                }
                                else
                                {
                                    radio.Communication = 1;
                                    radio.RadioPartition = 0;
                                }
                            }
                            // Serial number bytes 5 to 8 are stored separately; LastRead marks
                            // when the read was decoded.
                            baseRadio.byteSerialNumber0 = msg[5];
                            baseRadio.byteSerialNumber1 = msg[6];
                            baseRadio.byteSerialNumber2 = msg[7];
                            baseRadio.byteSerialNumber3 = msg[8];
                            baseRadio.MemoryBank = msg[18];
                            baseRadio.LastRead = DateTime.Now;

                            // Master read results are logged as one semicolon-separated line.
                            if (radioID == 0)
                                AppEventSource.Log.MasterInfo(packageIn + ";" + baseRadio.VersionFW + ";" + baseRadio.VersionHW + ";" + baseRadio.RevisionFW + ";" + baseRadio.SuspendWithLowVoltage.ToString() + ";" + baseRadio.Channel + ";" + ((MasterRadio)baseRadio).Speed + ";" + ((MasterRadio)baseRadio).SerialBaud + ";" + ((MasterRadio)baseRadio).Protocol + ";" + ((MasterRadio)baseRadio).PeriodicTest + ";" + ((MasterRadio)baseRadio).CommandEvent + ";" + ((MasterRadio)baseRadio).KeepAliveVersion + ";" + ((MasterRadio)baseRadio).E810Enabled + ";" + ((MasterRadio)baseRadio).E812Enabled + ";" + ((MasterRadio)baseRadio).VersionFW + ";" + ((MasterRadio)baseRadio).VersionFW + ";" + ((MasterRadio)baseRadio).VersionFW + ";" + baseRadio.MemoryBank + ";" + baseRadio.LastRead + ";" + baseRadio.SerialNumber);
                        }
                        else if (command == HavePGM.body[0])
                        {
                            // PGM replies need a radio rather than the master; its RadioPGM is
                            // created the first time any PGM reply arrives.
                            if (radio.PGM == null)
                                radio.PGM = new RadioPGM();

                            packageIn = LorrevioProtocol.HavePGM.name;

                            // The single version byte 3 is stored as both hardware and firmware
                            // version.
                            radio.PGM.PGMVersionHW = msg[3];
                            radio.PGM.PGMVersionFW = msg[3];
                            radio.LastPGMEventReceived = DateTime.Now;
                        }
                        else if (command == ReadAllInput.body[0] || command == WriteAllInput.body[0])
                        {
                            if (radio.PGM == null)
                                radio.PGM = new RadioPGM();

                            packageIn = (msg[2] == ReadAllInput.body[0]) ? ReadAllInput.name : WriteAllInput.name;

                            // Each input takes four bytes from byte 3, with the event
                            // little-endian at 3+4i and the zone at 5+4i, so input 1 uses bytes 7
                            // to 10.
                            for (int i = 0; i < NumOfInputs; i++)
                            {
                                radio.PGM.Inputs[i].Event = (UInt32)getIntFromBytes(ref msg, 3 + (4 * i));
                                radio.PGM.Inputs[i].Zone = (UInt32)getIntFromBytes(ref msg, 5 + (4 * i));
                            }
                            radio.LastPGMEventReceived = DateTime.Now;
                        }
                        else if (command == ReadAllRelay.body[0] || command == WriteAllRelay.body[0])
                        {
                            if (radio.PGM == null)
                                radio.PGM = new RadioPGM();

                            packageIn = (msg[2] == ReadAllRelay.body[0]) ? ReadAllRelay.name : WriteAllRelay.name;

                            // Relays use the same four-byte layout for three entries, ending at
                            // byte 14.
                            for (int i = 0; i < NumOfRelays; i++)
                            {
                                radio.PGM.Relays[i].Event = (UInt32)getIntFromBytes(ref msg, 3 + (4 * i));
                                radio.PGM.Relays[i].Zone = (UInt32)getIntFromBytes(ref msg, 5 + (4 * i));
                            }
                            radio.LastPGMEventReceived = DateTime.Now;
                        }
                        else if (command == InputStatus.body[0])
                        {
                            if (radio.PGM == null)
                                radio.PGM = new RadioPGM();

                            packageIn = LorrevioProtocol.InputStatus.name;

                            for (int i = 0; i < NumOfInputs; i++)
                            {
                                // An input is triggered only when the low nibble of its byte is
                                // exactly 1: 0x01 gives 0, false, negated to true, while 0x00
                                // gives -1 and 0x02 gives 1, both negated to false.
                                radio.PGM.Inputs[i].isTriggered = !Convert.ToBoolean((msg[3 + i] & 0xF) - 1);
                            }
                            radio.LastPGMEventReceived = DateTime.Now;
                        }
                        else if (command == RelayStatus.body[0])
                        {
                            if (radio.PGM == null)
                                radio.PGM = new RadioPGM();

                            packageIn = LorrevioProtocol.RelayStatus.name;

                            for (int i = 0; i < NumOfRelays; i++)
                            {
                                // A relay's isNA is true when the low nibble of its byte is
                                // nonzero.
                                radio.PGM.Relays[i].isNA = Convert.ToBoolean(msg[3 + i] & 0xF);
                            }
                            radio.LastPGMEventReceived = DateTime.Now;
                        }
                        else if (command == LorrevioProtocol.UpdateFirmware.body[0])
                        {
                            // Firmware transfer tracking: byte 3 equal to 1 starts a transfer from
                            // this radio, and other replies report completion or progress. The two
                            // radios of a transfer point at each other through firmwareToFromID.
                            packageIn = LorrevioProtocol.UpdateFirmware.name;
                            if(msg[3] == 0x01)
                            {
                                radio.firmwareUpdateStatus = FirmwareUpdateStatus.Sending;

                                // The target ID is little-endian in bytes 4 and 5; if it is a
                                // known radio it is linked back, marked Receiving and its
                                // percentage reset to 0.
                                radio.firmwareToFromID = master.Radios.FirstOrDefault(x => (int)x.RadioID == getIntFromBytes(ref msg, 4));
                                if(radio.firmwareToFromID != null)
                                {                                            
                                    radio.firmwareToFromID.firmwareToFromID = radio;
                                    radio.firmwareToFromID.firmwareUpdateStatus = FirmwareUpdateStatus.Receiving;
                                    radio.firmwareToFromID.firmwareUpdatePercentage = 0;                                           
                                }
                            }
                            else
                            {
                                // Byte 7 equal to 0 ends the transfer: remoteRead gets the
                                // target's ID so it can be read again, both radios become OK and
                                // the links are removed. The sender is set to OK even if it had no
                                // partner.
                                if (msg.Length > 7 && msg[7] == 0x00)
                                {                                            
                                    if (radio.firmwareToFromID != null)
                                    {
                                        remoteRead = radio.firmwareToFromID.RadioID;

                                        var rdd = master.Radios.FirstOrDefault(x => x.RadioID == radio.firmwareToFromID.RadioID);
                                        if (rdd != null)
                                        {
                                            rdd.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                            rdd.firmwareToFromID = null;
                                        }

                                        radio.firmwareToFromID = null;
                                        
                                    }
                                    radio.firmwareUpdateStatus = FirmwareUpdateStatus.OK;
                                }
                                else
                                {
                                    // Progress reports name the target in bytes 4 and 5; a target
                                    // different from the linked one is logged and the link
                                    // replaced. Nothing is updated when the sender has no link.
                                    UInt32 rdID = (UInt32)getIntFromBytes(ref msg, 4);
                                    if (radio.firmwareToFromID != null)
                                    {
                                        if (radio.firmwareToFromID.RadioID != rdID)
                                        {
                                            AppEventSource.Log.FirmwareUpdateError("radio updating is not the same as the one form status message (fixed)");
                                            radio.firmwareToFromID = master.Radios.FirstOrDefault(x => x.RadioID == rdID);
                                        }

                                        var rdd = master.Radios.FirstOrDefault(x => x.RadioID == rdID);

                                        if (rdd != null)
                                        {
                                            // The percentage is the little-endian counter in bytes
                                            // 9 and 10 times 100 divided by 796, capped at 99 so
                                            // OK comes only through completion; 398 gives 50 and
                                            // 796 gives 99.
                                            int per = (getIntFromBytes(ref msg, 9) * 100) / 796;

                                            rdd.firmwareUpdatePercentage = per > 99 ? 99 : per;
                                        }

                                    }                                          
                                }
                            }
                        }
                        else if (command == LorrevioProtocol.UpdateFirmwareIgnore1.body[0] || command == LorrevioProtocol.UpdateFirmwareIgnore2.body[0] || command == LorrevioProtocol.UpdateFirmwareIgnore3.body[0])
                        {
                            // These firmware frames only return the sender ID from bytes 0 and 1,
                            // the same value as radioID, without setting packageIn.
                            return getIntFromBytes(ref msg, 0);
                        }
                        else if (command == LorrevioProtocol.Lorrevio.body[0] && msg[3] == 0x04)
                        {
                            // Panel replies with byte 3 equal to 0x04. Bytes 5 and 6 carry command
                            // and subcommand in the order sendLorrevioCommand writes them, byte 7
                            // is the length, byte 8 a status, and data starts at byte 9. A radio
                            // is required, and its panel object is created on first use.
                            Console.WriteLine("Recebido: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));
                            packageIn = LorrevioProtocol.Lorrevio.name;

                            if (radio.LorrevioCentral == null)
                                radio.LorrevioCentral = new AlarmCentral();

                            radio.LorrevioCentral.LastMessageReceived = DateTime.Now;

                            // Partition command failures: the status code in byte 8 picks the
                            // message, and unknown codes get their own fallback text. This reply
                            // and the three after it return before the payload CRC check below.
                            if (msg[8] != 0 && msg[5] == 0x02 && msg[6] == 0x00) //Particao status resposta
                            {
                                if (msg[8] == 0x01)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoInvalida;
                                }
                                else if (msg[8] == 0x02)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoJaDesarmada;
                                }
                                else if (msg[8] == 0x04)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoJaArmada;
                                }
                                else if (msg[8] == 0x08)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoZonaAberta;
                                }
                                else if (msg[8] == 0x10)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoSenhaInvalida;
                                }
                                else if (msg[8] == 0x20)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoSemPermissao;
                                }
                                else
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoFalhaIndefinida;
                                }

                                return (Int32)radioID;
                            }

                            // Set-all reply: byte 8 is the action, forwarded to the cloud, and
                            // bytes from 9 hold msg[7] - 1 per-partition results. Results 0x00,
                            // 0x10 and 0x08 stop the scan; 0x01, 0x02 and 0x04 set a text that a
                            // later result can replace, so 0x02 then 0x00 ends with the ACK text.
                            // If no result matches, the no-permission text is used.
                            if (msg[5] == 0x02 && msg[6] == 0x07)   //Particao setAll armed resposta
                            {
                                int total = msg[7] - 1;
                                int act = msg[8];

                                string ret = "";

                                for (int p = 0; p < total; p++)
                                {
                                    if (msg[9 + p] == 0x00)
                                    {
                                        ret = Resources.LorrevioReturnMessageACK;
                                        break;
                                    }

                                    if (msg[9 + p] == 0x10)
                                    {
                                        ret = Resources.LorrevioReturnParticaoSenhaInvalida;
                                        break;
                                    }

                                    if (msg[9 + p] == 0x01)
                                    {
                                        ret = Resources.LorrevioReturnParticaoInvalida;
                                    }
                                    else if (msg[9 + p] == 0x02)
                                    {
                                        ret = Resources.LorrevioReturnParticaoJaDesarmada;
                                    }
                                    else if (msg[9 + p] == 0x04)
                                    {
                                        ret = Resources.LorrevioReturnParticaoJaArmada;
                                    }
                                    else if (msg[9 + p] == 0x08)
                                    {
                                        ret = Resources.LorrevioReturnParticaoZonaAberta;
                                        break;
                                    }
                                }
                                if (ret == "") ret = Resources.LorrevioReturnParticaoSemPermissao;

                                UtilsServer.enviaRespPartSetCloud(radio, act, ret);
                                radio.LorrevioCentral.LastMessage = ret;
                                return (Int32)radioID;
                            }

                            // Bypass reply. On status 0, byte 9 is the zone index; byte 10 equal
                            // to 1 adds the bypass mark to its status and any other value removes
                            // it. Each status moves only to its paired state, e.g. Opened to
                            // OpenedBypassed. Error codes set LastMessage, and the result is
                            // forwarded together with the frame.
                            if ((msg[8] != 0 && msg[5] == 0x01 && (msg[6] == 0x02 || msg[6] == 0x03 || msg[6] == 0x00))
                                || (msg[5] == 0x01 && msg[6] == 0x04))//BYPASS - GET BYPASS ou GET LOW BYPASS resposta
                            {
                                if (msg[8] == 0x00)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnMessageACK;
                                    int act = msg[9];
                                    if (msg[10] == 0x01)
                                    {
                                        if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.Opened)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.OpenedBypassed;
                                        else if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.OpenedTriggered)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.OpenedTriggByp;
                                        else if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.Closed)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.ClosedBypassed;
                                        else if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.ClosedTriggered)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.ClosedTriggByp;
                                    }
                                    else
                                    {
                                        if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.OpenedBypassed)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.Opened;
                                        else if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.ClosedBypassed)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.Closed;
                                        else if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.OpenedTriggByp)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.OpenedTriggered;
                                        else if (radio.LorrevioCentral.Zones[act].Status == ZoneStatus.ClosedTriggByp)
                                            radio.LorrevioCentral.Zones[act].Status = ZoneStatus.ClosedTriggered;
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
                                return (Int32)radioID;
                            }

                            // PGM on or off reply: on status 0, byte 9 is the PGM index and byte
                            // 10 equal to 1 turns it on; error codes map to texts as for zones.
                            if ((msg[8] != 0 && msg[5] == 0x0A) ||
                                (msg[8] == 0 && msg[5] == 0x0A && msg[6] == 0x01))//PGM - ON / OFF
                            {
                                if (msg[8] == 0x00)
                                {
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnMessageACK;
                                    int act = msg[9];
                                    if (msg[10] == 0x01)
                                        radio.LorrevioCentral.PGMs[act].Status = PGMStatus.On;
                                    else
                                        radio.LorrevioCentral.PGMs[act].Status = PGMStatus.Off;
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
                                return (Int32)radioID;
                            }

                            // Data replies carry their own CRC over bytes 5 to 7 plus msg[7] data
                            // bytes, compared with the two bytes just before the final two, which
                            // hold the frame CRC already checked. For example, msg[7] = 4 covers
                            // bytes 5 to 11. A mismatch only sets the CRC error text.
                            int payloadSize = 3 + msg[7];
                            byte[] crcBytes = new byte[payloadSize];

                            for (int i = 0; i < payloadSize; i++)
                            {
                                crcBytes[i] = msg[i + 5];
                            }

                            int crctmp = CalculaLorrevioCRC(crcBytes, crcBytes.Length);

                            byte crc1 = (byte)(crctmp & 0xFF);
                            byte crc2 = (byte)((crctmp >> 8) & 0xFF);

                            if (crc1 != msg[msg.Length - 4] || crc2 != msg[msg.Length - 3])
                            {
                                radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnMessageCrcError;
                                return (Int32)radioID;
                            }

                            // Get-all partitions: a length byte above 5 means eight partitions,
                            // otherwise two, and partitions beyond the count become NotReaded.
                            // Each partition has a status byte at 9+2p and a triggered byte at
                            // 10+2p; any nonzero triggered value selects the Triggered variant.
                            if (msg[5] == 0x02 && msg[6] == 0x00) //PARTICAO GET ALL
                            {
                                radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnParticaoGetAll;

                                int QtdBytesNoPayloadMain = msg[7];
                                int actualNumPart = 2;//RP_2_PART 
                                if (QtdBytesNoPayloadMain > 5)
                                    actualNumPart = 8;//RP_8_PART

                                for (int p = 0; p < 8; p++)
                                {
                                    if (p >= actualNumPart)
                                    {
                                        radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.NotReaded;
                                    }
                                    else
                                    {
                                        byte status = msg[9 + p * 2];
                                        byte triggered = msg[9 + p * 2 + 1];

                                        // Bit 0x40 must be set for the status to count. Bits 0 to
                                        // 2 then decide: only bit 0 gives OnStay, bits 0 and 1
                                        // give OnSleep, and all three give On, or OnWaitExit when
                                        // bit 0x80 is also set; any other mix is Off. Example:
                                        // 0xC7 with triggered 0 gives OnWaitExit.
                                        if ((status & 0x40) != 0)
                                        {
                                            //REG_STAPART_STAY = b0
                                            //1 - REG_STAPART_ARMED / 0 - REG_STAPART_DISARMED
                                            if (((status & 0x01) != 0) && ((status & 0x02) == 0) && ((status & 0x04) == 0))
                                            {
                                                if (triggered == 0) radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnStay;
                                                else radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnStayTriggered;
                                            }
                                            //REG_STAPART_SLEEP = b01
                                            else if (((status & 0x01) != 0) && ((status & 0x02) != 0) && ((status & 0x04) == 0))
                                            {
                                                if (triggered == 0) radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnSleep;
                                                else radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnSleepTriggered;
                                            }
                                            //1 - REG_STAPART_ARMED / 0 - REG_STAPART_DISARMED
                                            //REG_STAPART_READY_FORCE = b1
                                            //REG_STAPART_OPEN_INS = b10 
                                            else if (((status & 0x01) != 0) && ((status & 0x02) != 0) && ((status & 0x04) != 0))
                                            {
                                                if ((status & 0x80) != 0)
                                                {
                                                    if (triggered == 0) radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnWaitExit;
                                                    else radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnWaitExitTriggered;
                                                }
                                                else
                                                {
                                                    if (triggered == 0) radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.On;
                                                    else radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OnTriggered;
                                                }
                                            }
                                            else
                                            {
                                                if (triggered == 0) radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.Off;
                                                else radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.OffTriggered;
                                            }
                                        }
                                        else
                                            radio.LorrevioCentral.Partitions[p].Status = PartitionStatus.NotReaded;
                                    }
                                }

                                // The cloud is told how many partitions were read.
                                UtilsServer.enviaRespPartitionsCloud(radio, actualNumPart);

                            }
                            else if (msg[5] == 0x01 && (msg[6] == 0x02 || msg[6] == 0x03 || msg[6] == 0x00))
                            {
                                // Zone status reply: four flags per zone are collected first, then
                                // turned into statuses in a second loop.
                                bool[] zonesBypassed = new bool[128];
                                bool[] zonesOpen = new bool[128];
                                bool[] zonesActivated = new bool[128];
                                bool[] zonesTriggered = new bool[128];

                                string name = "";

                                // A length byte below 30 selects the 32-zone model name and sets
                                // zones 32 to 127 to NotReaded; otherwise the 128-zone model is
                                // assumed.
                                if (msg[7] < 30)
                                {
                                    name = "CWR-32";

                                    for (int i = 32; i < 128; i++)
                                    {
                                        radio.LorrevioCentral.Zones[i].Status = ZoneStatus.NotReaded;
                                    }
                                }
                                else
                                {
                                    name = "CWR-128";
                                }

                                int offset = 0;
                                int numzones = 0;

                                int numreceived = 0;

                                // Subcommand 0x00 reads all 32 zones from 16 bytes. 0x02 reads the
                                // low half and 0x03 the high half: 16 zones from 8 bytes for the
                                // small model, 64 zones from 32 bytes for the large. offset is the
                                // first zone index and numzones the end.
                                if(msg[6] == 0x00)
                                {
                                    Console.WriteLine("Code.cs Recebido ======> LORREVIO_ZONA_GET");
                                    offset = 0;
                                    numzones = 32;
                                    numreceived = 16;
                                }
                                if (msg[6] == 0x02)
                                {
                                    Console.WriteLine("Code.cs Recebido ======> LORREVIO_ZONA_GETL");
                                    offset = 0;
                                    if (name == "CWR-32")
                                    {
                                        numzones = 16;
                                        numreceived = 8;
                                    }
                                    else
                                    {
                                        numzones = 64;
                                        numreceived = 32;
                                    }
                                }
                                if (msg[6] == 0x03)
                                {
                                    Console.WriteLine("Codec.cs Recebido ======> LORREVIO_ZONA_GETH");
                                    radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnZonasGet;
                                    if (name == "CWR-32")
                                    {
                                        offset = 16;
                                        numzones = 32;
                                        numreceived = 8;
                                    }
                                    else
                                    {
                                        offset = 64;
                                        numzones = 128;
                                        numreceived = 32;
                                    }
                                }

                                // Each data byte holds two zones: bits 0 to 3 belong to zone
                                // 2i+offset and bits 4 to 7 to the next one, in the order triggered,
                                // bypassed, open, activated. Zones at or past numzones are skipped.
                                for (int i = 0; i < numreceived; i++)
                                {
                                    int cur = 9 + i;
                                    byte tmpVar = msg[cur];

                                    for (int j = 0; j < 4; j++)
                                    {
                                        if (((i * 2) + offset) >= numzones)
                                            break;
                                        if ((tmpVar & (1 << j)) != 0)
                                        {
                                            if(j == 0) zonesTriggered[(i * 2) + offset] = true;
                                            if(j == 1) zonesBypassed[(i * 2) + offset] = true;
                                            if(j == 2) zonesOpen[(i * 2) + offset] = true;
                                            if(j == 3) zonesActivated[(i * 2) + offset] = true;
                                        }
                                    }
                                    for (int j = 4; j < 8; j++)
                                    {
                                        if (((i * 2) + offset + 1) >= numzones)
                                            break;
                                        if ((tmpVar & (1 << j)) != 0)
                                        {
                                            if (j == 4) zonesTriggered[(i * 2) + offset + 1] = true;
                                            if (j == 5) zonesBypassed[(i * 2) + offset + 1] = true;
                                            if (j == 6) zonesOpen[(i * 2) + offset + 1] = true;
                                            if (j == 7) zonesActivated[(i * 2) + offset + 1] = true;
                                        }
                                    }
                                }

                                // activated clear means NotReaded. Otherwise open picks the Opened or
                                // Closed family: triggered alone gives Triggered, bypassed
                                // alone gives Bypassed, and both give TriggByp. Example: byte 0x9D
                                // at i = 0 makes zone 0 OpenedTriggered (bits 0, 2, 3) and zone 1
                                // ClosedTriggered (bits 4, 7).
                                for(int i = offset; i < numzones; i++)
                                {
                                    if(zonesActivated[i] == true)
                                    {
                                        if (zonesOpen[i] == true)
                                        {
                                            if (zonesTriggered[i] == true && zonesBypassed[i] == false)
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                            }
                                            else if (zonesBypassed[i] == true && zonesTriggered[i] == false)
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.OpenedBypassed; 
                                            }
                                            else if (zonesBypassed[i] == true && zonesTriggered[i] == true)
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
                                            if (zonesTriggered[i] == true && zonesBypassed[i] == false)
                                            {
                                                 radio.LorrevioCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                            }
                                            else if (zonesBypassed[i] == true && zonesTriggered[i] == false)
                                            {
                                                radio.LorrevioCentral.Zones[i].Status = ZoneStatus.ClosedBypassed;
                                            }
                                            else if (zonesBypassed[i] == true && zonesTriggered[i] == true)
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

                                // After the low half arrives, the high half is requested with
                                // command 1, subcommand 3, and its reply comes back here as
                                // subcommand 0x03; the cloud is notified only after a full read or
                                // a high-half read.
                                if (msg[6] == 0x02)
                                {
                                    sendLorrevioCommand(radio, 1, 3);
                                }

                                if ( msg[6] == 0x03 || msg[6] == 0x00 )
                                    UtilsServer.enviaRespZonasCloud(radio, numzones);
                            }
                            else if (msg[5] == 0x0A && msg[6] == 0x02)//PGMs STATUS
                            {
                                // PGM status: a length byte of 5 or more means four PGMs,
                                // otherwise one. 0xFF marks a PGM as NotReaded, 0x01 as On and any
                                // other value as Off.
                                radio.LorrevioCentral.LastMessage = Resources.LorrevioReturnPGMStatus;
                                int qtdBytesPayload = msg[7];
                                int capNum = 1;

                                if (qtdBytesPayload >= 5)
                                    capNum = 4;

                                for (int i = 0; i < capNum; i++)
                                {
                                    if (msg[9 + i] != 0xFF)
                                    {
                                        if (msg[9 + i] == 0x01) radio.LorrevioCentral.PGMs[i].Status = PGMStatus.On;
                                        else radio.LorrevioCentral.PGMs[i].Status = PGMStatus.Off;
                                    }
                                    else
                                    {
                                        radio.LorrevioCentral.PGMs[i].Status = PGMStatus.NotReaded;
                                    }
                                }

                                UtilsServer.enviaRespPGMsCloud(radio, capNum);
                            }
                            else if (msg[5] == 0x02 && msg[6] == 0x01)//ARM STATUS STAY / SLEEP 
                            {
                                // The remaining replies are not decoded here; the whole frame is
                                // handed to the matching UtilsServer sender.
                                UtilsServer.enviaRespPartitionGetCloud(radio, msg);
                            }
                            else if (msg[5] == 0x01 && msg[6] == 0x01)//BYPASS STATUS
                            {
                                UtilsServer.enviaRespZonaGetCloud(radio, msg);
                            }
                            else if (msg[5] == 0x0C && msg[6] == 0x00)//GET TROUBLE
                            {
                                UtilsServer.enviaRespTroubleCloud(radio, msg);
                            }
                            else if (msg[5] == 0x00 && msg[6] == 0x01)//GET CENTRAL INFO
                            {
                                UtilsServer.enviaRespCentralInfoCloud(radio, msg);                                            
                            }
                            else if (msg[5] == 0x0D && (msg[6] == 0x00 || msg[6] == 0x01 || msg[6] == 0x02 || msg[6] == 0x03))//GET EMERGENCIAS
                            {
                                UtilsServer.enviaRespEmergenciasCloud(radio, msg);
                            }
                            else if (msg[5] == 0x0E && (msg[6] == 0x00 || msg[6] == 0x01))//GET SIRENES
                            {
                                UtilsServer.enviaRespSireneCloud(radio, msg);
                            }
                        }
                        else if (command == LorrevioProtocol.Paradox.body[0] && msg[3] == 0x03)
                        {
                            // Replies for the panel kept in ParadoxCentral, with byte 3 equal to
                            // 0x03. Byte 4 selects the kind: 0x10 is a login, high nibble 0x5 a
                            // status block whose page is byte 7, and high nibble 0x4 a command
                            // acknowledgement; anything else only checks how long ago the last
                            // login was.
                            Console.WriteLine("Recebido Paradox: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));

                            packageIn = LorrevioProtocol.Paradox.name;

                            // Each panel family has its own AlarmCentral on the radio, created on
                            // the first reply of that family.
                            if (radio.ParadoxCentral == null)
                                radio.ParadoxCentral = new AlarmCentral();

                            radio.ParadoxCentral.LastMessageReceived = DateTime.Now;

                            if (msg[4] == 0x10)
                            {
                                // The login time is kept in UTC and compared later against UtcNow.
                                radio.ParadoxUltimoLogin = DateTime.UtcNow;
                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnLoginOK;
                            }
                            else if ((msg[4] & 0xF0) == 0x50 && msg[7] == 0x01)
                            {
                                // Status blocks are verified with VerifyChecksumParadox; a failure
                                // only sets the checksum text.
                                if (!VerifyChecksumParadox(msg))
                                {
                                    radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                    return (Int32)radioID;
                                }

                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnPartitionGet;

                                // Page 1 carries two partitions: status bytes 21 and 25 with
                                // companion bytes 22 and 26. Bit 0 of the status means armed; then
                                // bit 0 of the companion gives OnWaitExit, otherwise bit 1 of the
                                // status gives OnSleep, bit 2 OnStay, and neither gives On. Bit 4
                                // selects the Triggered variant, also for Off. Example: status
                                // 0x05 with companion 0 gives OnStay.
                                byte status1 = msg[21];
                                byte companion1 = msg[22];

                                byte status2 = msg[25];
                                byte companion2 = msg[26];

                                for (int i = 0; i < 2; i++)
                                {
                                    byte status;
                                    byte companion;
                                    if (i == 0)
                                    {
                                        status = status1;
                                        companion = companion1;
                                    }
                                    else
                                    {
                                        status = status2;
                                        companion = companion2;
                                    }

                                    if ((status & 0x01) != 0)
                                    {
                                        if ((companion & 0x01) == 1)
                                        {
                                            if ((status & 0x10) == 0)
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnWaitExit;
                                            else
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnWaitExitTriggered;

                                        }
                                        else if ((status & 0x02) != 0)
                                        {
                                            if ((status & 0x10) == 0)
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnSleep;
                                            else
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnSleepTriggered;
                                        }
                                        else if ((status & 0x04) != 0)
                                        {
                                            if ((status & 0x10) == 0)
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnStay;
                                            else
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnStayTriggered;
                                        }
                                        else
                                        {
                                            if ((status & 0x10) == 0)
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.On;
                                            else
                                                radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OnTriggered;
                                        }
                                    }
                                    else
                                    {
                                        if ((status & 0x10) == 0)
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.Off;
                                        else
                                            radio.ParadoxCentral.Partitions[i].Status = PartitionStatus.OffTriggered;
                                    }
                                }
                            }
                            else if ((msg[4] & 0xF0) == 0x50 && msg[7] == 0x00)
                            {

                                if (!VerifyChecksumParadox(msg))
                                {
                                    radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                    return (Int32)radioID;
                                }

                                // Page 0 gives the open flags of 32 zones from bytes 23 to 26,
                                // with bit j of byte 23+i being zone 8i+j. Page 2 reads these
                                // flags, so its result depends on the latest page 0 reply.
                                radio.ParadoxCentral.ParadoxZonesOpen = new bool[32];

                                for (int i = 0; i < 4; i++)
                                {
                                    for (int j = 0; j < 8; j++)
                                    {
                                        if ((msg[23 + i] & (1 << j)) != 0)
                                            radio.ParadoxCentral.ParadoxZonesOpen[i * 8 + j] = true;
                                        else
                                            radio.ParadoxCentral.ParadoxZonesOpen[i * 8 + j] = false;
                                    }
                                }
                            }
                            else if ((msg[4] & 0xF0) == 0x50 && msg[7] == 0x02)
                            {
                                if (!VerifyChecksumParadox(msg))
                                {
                                    radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                    return (Int32)radioID;
                                }

                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnZonasGet;

                                // Page 2 has one byte per zone from byte 8: bit 6 or 7 sets the on
                                // flag, and bit 0 or 3 the triggered flag.
                                bool[] triggered = new bool[32];
                                bool[] on = new bool[32];
                                                                            
                                for (int i = 0; i < 32; i++)
                                {
                                    if ((msg[8 + i] & 0xC0) != 0 || (msg[8 + i] & 0x80) != 0)
                                        on[i] = true;
                                    else
                                        on[i] = false;
                                    if ((msg[8 + i] & 0x08) != 0 || (msg[8 + i] & 0x01) != 0)
                                        triggered[i] = true;
                                    else
                                        triggered[i] = false;
                                }

                                // The open flag picks the Opened or Closed family: on alone gives
                                // Triggered, triggered alone gives Bypassed, and both give
                                // TriggByp.
                                for (int i = 0; i < 32; i++)
                                {
                                    if(radio.ParadoxCentral.ParadoxZonesOpen[i])
                                    {
                                        if (on[i] == true && triggered[i] == false)
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                        }
                                        else if (triggered[i] == true && on[i] == false)
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.OpenedBypassed;
                                        }
                                        else if (triggered[i] == true && on[i] == true)
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.OpenedTriggByp;
                                        }
                                        else
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.Opened;
                                        }
                                    }
                                    else
                                    {
                                        if (on[i] == true && triggered[i] == false)
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                        }
                                        else if (triggered[i] == true && on[i] == false)
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.ClosedBypassed;
                                        }
                                        else if (triggered[i] == true && on[i] == true)
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.ClosedTriggByp;
                                        }
                                        else
                                        {
                                            radio.ParadoxCentral.Zones[i].Status = ZoneStatus.Closed;
                                        }
                                    }
                                }

                            }
                            else if ((msg[4] & 0xF0) == 0x40 )
                            {
                                if (!VerifyChecksumParadox(msg))
                                {
                                    radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaCheckSum;
                                    return (Int32)radioID;
                                }

                                // Acknowledgements repeat the request: byte 6 is the action and
                                // byte 7 the partition, 0 or 1, with 2 meaning both. Arm, stay,
                                // sleep and disarm set the status directly without a new read.
                                radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnMessageACK;

                                if (msg[6] == 0x04) //PARTIÇÂO ON request
                                {
                                    //0x40 0x06 0x04 0x00 ou 0x40 0x06 0x04 0x01 ou 0x40 0x06 0x04 0x02
                                    if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.On;
                                    else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.On;
                                    else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.On; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.On; }
                                }
                                else if (msg[6] == 0x02) //PARTIÇÂO STAY request
                                {
                                    //0x40 0x06 0x02 0x00 ou 0x40 0x06 0x02 0x01 ou 0x40 0x06 0x02 0x02
                                    if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnStay;
                                    else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnStay;
                                    else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnStay; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnStay; }
                                }
                                else if (msg[6] == 0x03) //PARTIÇÂO SLEEP request
                                {
                                    //0x40 0x06 0x03 0x00 ou 0x40 0x06 0x03 0x01 ou 0x40 0x06 0x03 0x02
                                    if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnSleep;
                                    else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnSleep;
                                    else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.OnSleep; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.OnSleep; }
                                }
                                else if (msg[6] == 0x05) //PARTIÇÂO OFF request
                                {
                                    //0x40 0x06 0x05 0x00 ou 0x40 0x06 0x05 0x01 ou 0x40 0x06 0x05 0x02
                                    if (msg[7] == 0x00) radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.Off;
                                    else if (msg[7] == 0x01) radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.Off;
                                    else if (msg[7] == 0x02) { radio.ParadoxCentral.Partitions[0].Status = PartitionStatus.Off; radio.ParadoxCentral.Partitions[1].Status = PartitionStatus.Off; }
                                }
                                else if (msg[6] == 0x10) //BYPASS
                                {
                                    // Bypass toggles the mark on zone byte 7. The Opened and
                                    // Closed chains are separate if statements, but a zone changed
                                    // by the first always ends in an Opened state, so the second
                                    // cannot change it again.
                                    int act = msg[7];
                                    
                                    if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.Opened)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.OpenedBypassed;
                                    else if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.OpenedTriggered)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.OpenedTriggByp;
                                    else if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.OpenedBypassed)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.Opened;
                                    else if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.OpenedTriggByp)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.OpenedTriggered;
                                    if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.Closed)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.ClosedBypassed;
                                    else if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.ClosedTriggered)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.ClosedTriggByp;
                                    else if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.ClosedBypassed)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.Closed;
                                    else if (radio.ParadoxCentral.Zones[act].Status == ZoneStatus.ClosedTriggByp)
                                        radio.ParadoxCentral.Zones[act].Status = ZoneStatus.ClosedTriggered;
                                }
                                else if (msg[6] == 0x32) // 0x40 0x07 0x32 0x00 0x08
                                {
                                    // PGM on and off set the status of PGM byte 7 and a text built
                                    // from its 1-based number.
                                    int act = msg[7];

                                    radio.ParadoxCentral.LastMessage = "PGM: " + (act + 1) + " Ligada!";
                                    radio.ParadoxCentral.PGMs[act].Status = PGMStatus.On;
                                }
                                else if (msg[6] == 0x33) // 0x40 0x07 0x33 0x00 0x39
                                {
                                    int act = msg[7];

                                    radio.ParadoxCentral.LastMessage = "PGM: " + (act + 1) + " Desligada!";
                                    radio.ParadoxCentral.PGMs[act].Status = PGMStatus.Off;
                                }
                            }
                            else
                            {
                                // An unrecognised reply is reported as a login failure only when
                                // the last login is more than 55 seconds old.
                                if ((DateTime.UtcNow - radio.ParadoxUltimoLogin).TotalSeconds > 55)
                                {
                                    radio.ParadoxCentral.LastMessage = Resources.ParadoxReturnFalhaLogin;
                                }
                            }
                        }
                        else if (command == LorrevioProtocol.JFL.body[0] && (msg[5] == 0xC0 || msg[5] == 0xCA || msg[5] == 0xC1 || msg[5] == 0xC2 || msg[5] == 0xC3 || msg[5] == 0xC4 || msg[5] == 0xC5 || msg[5] == 0xC6 || msg[5] == 0xC7))
                        {
                            // Replies for the panel kept in JFLCentral; byte 5 is the reply type,
                            // and every type is checked with VerifyCheckSumJFL first. Types C1, C3
                            // and C7 pass the check but are not decoded further.
                            Console.WriteLine("Recebido JFL: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));

                            packageIn = LorrevioProtocol.JFL.name;

                            if (radio.JFLCentral == null)
                                radio.JFLCentral = new AlarmCentral();

                            radio.JFLCentral.LastMessageReceived = DateTime.Now;

                            if (!VerifyCheckSumJFL(msg))
                            {
                                radio.JFLCentral.LastMessage = Resources.JFLReturnFalhaCheckSum;
                                return (Int32)radioID;
                            }

                            // Type 0xC0 is a status reply: byte 6 picks the ACK text or one of six
                            // error texts, with a fallback for other codes.
                            if (msg[5] == 0xC0)
                            {
                                if (msg[6] == 0xBE)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnMessageACK;
                                else if (msg[6] == 0xA0)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnPacoteInvalido;
                                else if (msg[6] == 0xA1)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnSenhaInvalida;
                                else if (msg[6] == 0xA8)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnSemPermissao;
                                else if (msg[6] == 0xA9)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnNaoProgramada;
                                else if (msg[6] == 0xAA)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnSenha5x;
                                else if (msg[6] == 0xAB)
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnFuncInexiste;
                                else
                                    radio.JFLCentral.LastMessage = Resources.JFLReturnComandoInvalido;
                                return (Int32)radioID;
                            }
                            else if (msg[5] == 0xCA)
                            {
                                // Type 0xCA stores six model bytes, 6 to 11, and the first one
                                // selects the model name in Definitions.JFLModelos, falling back
                                // to entry 0x00. The partition, zone and PGM types below take
                                // their counts from these bytes, so a model read must come first.
                                radio.JFLCentral.LastMessage = Resources.JFLReturnLeituraModeloOK;
                                radio.JFLCentral.JFLModelo = new byte[] { msg[6], msg[7], msg[8], msg[9], msg[10], msg[11] };
                                if (Definitions.JFLModelos.ContainsKey(radio.JFLCentral.JFLModelo[0]))
                                    radio.JFLCentral.JFLModeloStr = Definitions.JFLModelos[radio.JFLCentral.JFLModelo[0]];
                                else
                                    radio.JFLCentral.JFLModeloStr = Definitions.JFLModelos[0x00];
                                return (Int32)radioID;
                            }
                            else if (msg[5] == 0xC2)
                            {
                                radio.JFLCentral.LastMessage = Resources.JFLReturnPartitionGet;

                                // Partitions: bytes 6 and 7 give partitions 0 to 15, one bit each,
                                // and those at or beyond model byte 2 become NotReaded. Partition
                                // 16 is read from bit 0 of byte 8 only when model byte 5 is
                                // nonzero.
                                int numpartitiones = radio.JFLCentral.JFLModelo[2];
                                int numparticoestecladorlcd = radio.JFLCentral.JFLModelo[5];

                                for (int i = 0; i < 8; i++)
                                {
                                    if ((msg[6] & (1 << i)) != 0)
                                        radio.JFLCentral.Partitions[i].Status = PartitionStatus.On;
                                    else
                                        radio.JFLCentral.Partitions[i].Status = PartitionStatus.Off;
                                    if ((msg[7] & (1 << i)) != 0)
                                        radio.JFLCentral.Partitions[8 + i].Status = PartitionStatus.On;
                                    else
                                        radio.JFLCentral.Partitions[8 + i].Status = PartitionStatus.Off;
                                }

                                for (int i = numpartitiones; i < 16; i++)
                                {
                                    radio.JFLCentral.Partitions[i].Status = PartitionStatus.NotReaded;
                                }

                                if (numparticoestecladorlcd > 0)
                                {
                                    if ((msg[8] & (1 << 0)) != 0)
                                        radio.JFLCentral.Partitions[16].Status = PartitionStatus.On;
                                    else
                                        radio.JFLCentral.Partitions[16].Status = PartitionStatus.Off;
                                }
                                else
                                {
                                    radio.JFLCentral.Partitions[16].Status = PartitionStatus.NotReaded;
                                }

                                return (Int32)radioID;
                            }
                            else if (msg[5] == 0xC4)
                            {
                                // Open zones: byte 4 gives the number of bitmap bytes from byte 6,
                                // with bit k of byte 6+h being zone 8h+k, so byte 7 bit 3 is zone
                                // 11. Indices past 98 are dropped so the array of 99 is not
                                // exceeded.
                                radio.JFLCentral.LastMessage = Resources.JFLReturnZonasAbertasGet;

                                int num = radio.JFLCentral.JFLModelo[4];

                                radio.JFLCentral.JFLZonesOpen = new bool[99];


                                //NUMERO DE NOS RECEBIDOS * 8 
                                for(int i = msg[4], h = 0; h < i; h++)
                                {
                                    for(int k = 0; k < 8; k++)
                                    {
                                        //offset of 6
                                        //H K  H*8 + K   
                                        //0 0 0
                                        //0 1 1
                                        //0 2 2
                                        //0 3 3
                                        //0 4 4
                                        //0 5 5
                                        //0 6 6
                                        //0 7 7
                                        //1 0 8
                                        //1 1 9
                                        //1 2 10
                                        //1 3 11

                                        int index = (h * 8) + k;

                                        if (index > 98)
                                            break;

                                        if ((msg[6 + h] & (1 << k)) != 0)
                                            radio.JFLCentral.JFLZonesOpen[h * 8 + k] = true;
                                        else
                                            radio.JFLCentral.JFLZonesOpen[h * 8 + k] = false;
                                    }
                                }

                                return (Int32)radioID;
                            }
                            else if (msg[5] == 0xC5)
                            {
                                radio.JFLCentral.LastMessage = Resources.JFLReturnZonasGet;

                                int num = radio.JFLCentral.JFLModelo[4];

                                // Zone status: msg[4] - 3 bitmap bytes from byte 6 hold triggered
                                // flags. Zones at or past model byte 4 are NotReaded; the others
                                // take Opened or Closed from the open flags of the latest
                                // open-zone reply, with the Triggered variant when flagged.
                                bool[] triggered = new bool[99];
                                
                                //NUM - ACK - OPEN
                                for (int i = msg[4], h = 0; h < i - 3; h++)
                                {
                                    for (int k = 0; k < 8; k++)
                                    {
                                        if (h * 8 + k > 98)
                                            break;

                                        if ((msg[6 + h] & (1 << k)) != 0)
                                            triggered[h * 8 + k] = true;
                                        else
                                            triggered[h * 8 + k] = false;
                                    }
                                }

                                for (int i = 0; i < 99; i++)
                                {
                                    if (i >= num)
                                    {
                                        radio.JFLCentral.Zones[i].Status = ZoneStatus.NotReaded;
                                    }
                                    else if (radio.JFLCentral.JFLZonesOpen[i])
                                    {
                                        if (triggered[i] == true)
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
                                        if (triggered[i] == true)
                                        {
                                            radio.JFLCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                        }
                                        else
                                        {
                                            radio.JFLCentral.Zones[i].Status = ZoneStatus.Closed;
                                        }
                                    }
                                }

                                return (Int32)radioID;
                            }
                            else if (msg[5] == 0xC6)
                            {

                                // PGMs: bytes 6 and 7 give PGMs 0 to 15, one bit each, and those
                                // at or beyond model byte 3 become NotReaded.
                                int numpgm = radio.JFLCentral.JFLModelo[3];
                                radio.JFLCentral.LastMessage = Resources.JFLReturnPgmGet;

                                for (int i = 0; i < 8; i++)
                                {
                                    if ((msg[6] & (1 << i)) != 0)
                                        radio.JFLCentral.PGMs[i].Status = PGMStatus.On;
                                    else
                                        radio.JFLCentral.PGMs[i].Status = PGMStatus.Off;
                                    if ((msg[7] & (1 << i)) != 0)
                                        radio.JFLCentral.PGMs[8 + i].Status = PGMStatus.On;
                                    else
                                        radio.JFLCentral.PGMs[8 + i].Status = PGMStatus.Off;
                                }

                                for (int i = numpgm; i < 16; i++)
                                {
                                    radio.JFLCentral.PGMs[i].Status = PGMStatus.NotReaded;
                                }


                                return (Int32)radioID;
                            }                                     
                        }
                        else if (command == LorrevioProtocol.Compatec.body[0] && (msg[5] == 0x41 || msg[5] == 0x42 || msg[5] == 0x47 || msg[5] == 0x48 || msg[5] == 0x50))
                        {
                            // Replies for the panel kept in CompatecCentral, typed by byte 5. 0x42
                            // with byte 4 other than 1 is a zone block, and 0x42 or 0x47 with byte
                            // 4 equal to 1 is an ACK; 0x41 is status and 0x48 version. Type 0x50
                            // and other 0x47 replies change nothing but the receive time.
                            Console.WriteLine("Recebido COMPATEC: =================> " + BitConverter.ToString(msg).Replace(" - ", " "));

                            packageIn = LorrevioProtocol.Compatec.name;

                            if (radio.CompatecCentral == null)
                                radio.CompatecCentral = new AlarmCentral();

                            radio.CompatecCentral.LastMessageReceived = DateTime.Now;
                            if (msg[5] == 0x42 && msg[4] != 0x01) //zones get
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnSetorGet;

                                // Six zones, each a big-endian 16-bit word at 6+2i. Bit 0 set
                                // means Closed and clear means Opened; bit 3 adds Bypassed and bit
                                // 9 (0x0200) Triggered, so 0x0209 gives ClosedTriggByp.
                                for (int i = 0; i < 6; i++)
                                {
                                    int tmp = ((msg[6 + (i * 2)] << 8) | msg[7 + (i * 2)]);

                                    if ((tmp & 0x01) != 0)
                                    {
                                        if ((tmp & 0x08) != 0)
                                        {
                                            if ((tmp & 0x0200) != 0)
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.ClosedTriggByp;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.ClosedBypassed;
                                        }
                                        else
                                        {
                                            if ((tmp & 0x0200) != 0)
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.ClosedTriggered;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.Closed;
                                        }
                                    }
                                    else
                                    {
                                        if ((tmp & 0x08) != 0)
                                        {
                                            if ((tmp & 0x0200) != 0)
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.OpenedTriggByp;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.OpenedBypassed;
                                        }
                                        else
                                        {
                                            if ((tmp & 0x0200) != 0)
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.OpenedTriggered;
                                            else
                                                radio.CompatecCentral.Zones[i].Status = ZoneStatus.Opened;
                                        }
                                    }

                                    // Other bits of the same word go to further Zones entries in
                                    // blocks of six. Bit 7 goes to i+36 as SetorPartOn or
                                    // SetorPartOff, with bit 9 for the Triggered variant; bits 1,
                                    // 2, 4, 5, 6 and 8 go to i+6, i+12, i+18, i+24, i+30 and i+42
                                    // as LedOn or LedOff.
                                    if ((tmp & 0x0080) != 0)
                                    {
                                        if ((tmp & 0x0200) != 0)
                                            radio.CompatecCentral.Zones[i+36].Status = ZoneStatus.SetorPartOnTriggered;
                                        else
                                            radio.CompatecCentral.Zones[i+36].Status = ZoneStatus.SetorPartOn;
                                    }
                                    else
                                    {
                                        if ((tmp & 0x0200) != 0)
                                            radio.CompatecCentral.Zones[i+36].Status = ZoneStatus.SetorPartOffTriggered;
                                        else
                                            radio.CompatecCentral.Zones[i+36].Status = ZoneStatus.SetorPartOff;

                                    }
                                    
                                    if ((tmp & 0x0002) != 0)
                                        radio.CompatecCentral.Zones[i+6].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i+6].Status = ZoneStatus.LedOff;
                                    
                                    if ((tmp & 0x0004) != 0)
                                        radio.CompatecCentral.Zones[i+12].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i+12].Status = ZoneStatus.LedOff;
                                    
                                    if ((tmp & 0x0010) != 0)
                                        radio.CompatecCentral.Zones[i+18].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i+18].Status = ZoneStatus.LedOff;
                                    
                                    if ((tmp & 0x0020) != 0)
                                        radio.CompatecCentral.Zones[i+24].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i+24].Status = ZoneStatus.LedOff;
                                    
                                    if ((tmp & 0x0040) != 0)
                                        radio.CompatecCentral.Zones[i+30].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i+30].Status = ZoneStatus.LedOff;

                                    if ((tmp & 0x0100) != 0)
                                        radio.CompatecCentral.Zones[i+42].Status = ZoneStatus.LedOn;
                                    else
                                        radio.CompatecCentral.Zones[i+42].Status = ZoneStatus.LedOff;
                                }
                                return (Int32)radioID;
                            }
                            if (msg[5] == 0x42 && msg[4] == 0x01) //ack
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnMessageACK;
                                return (Int32)radioID;
                            }
                            if (msg[5] == 0x47 && msg[4] == 0x01) //pgm - ack
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnMessageACK;
                                return (Int32)radioID;
                            }
                            // Status: a big-endian word from bytes 6 and 7, with bits 0 to 6
                            // mapped to Partitions 0 to 6. Bit 0 gives On or Off and bits 2 to 4
                            // give LedOn when set, while bits 1, 5 and 6 are inverted and give
                            // LedOff when set.
                            if (msg[5] == 0x41) //get status
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnMessageACK;

                                int tmp = ((msg[6] << 8) | msg[7]);

                                for(int i = 0; i < 7; i++)
                                {
                                    if((tmp & (1 << i)) != 0)
                                    {
                                        if(i == 0)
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
                                return (Int32)radioID;
                            }
                            if (msg[5] == 0x48) //version get
                            {
                                radio.CompatecCentral.LastMessage = Resources.CompatecReturnInfoGet;
                                // The version text pads each number to two digits, so bytes 7 and
                                // 3 give FW-07 and HW-03.
                                radio.CompatecCentral.CompatecHwFwInfo = " Versão:  FW-" + string.Format("{0:00}", msg[6]) + "  -  HW-" +  string.Format("{0:00}", msg[7]);

                                return (Int32)radioID;
                            }                                            
                        }
                        else if (command == LorrevioProtocol.Intelbras.body[0] && msg[3] == 0x01)
                        {
                            // Replies for the panel kept in IntelbrasCentral, with byte 3 equal to
                            // 0x01. Byte 4 is either a single status code, 0xFE or 0xE0 to 0xE6,
                            // or else the length of a data reply.
                            packageIn = LorrevioProtocol.Intelbras.name;

                            if (radio.IntelbrasCentral == null)
                                radio.IntelbrasCentral = new AlarmCentral();

                            radio.IntelbrasCentral.LastMessageReceived = DateTime.Now;

                            if (msg[4] == 0xfe)     //Mensagem sucedida resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageACK;
                            }
                            else if (msg[4] == 0xE0) //código para pacotes recebidos incorretamente resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageWrongPackage;
                            }
                            else if (msg[4] == 0xE1) //código para configuração com senha incorreta após tentativas máximas resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageWrongPassword;
                            }
                            else if (msg[4] == 0xE2) //código para protocolo incorreto ou comando inválido resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageInvalidCommand;
                            }
                            else if (msg[4] == 0xE3) //código para nenhuma partição ativa resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageNoPartitions;
                            }
                            else if (msg[4] == 0xE4) //código para zonas abertas resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageOpenZones;
                            }
                            else if (msg[4] == 0xE5) //código para falha ao desativar bypass de zonas abertas resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageBypassFailure;
                            }
                            else if (msg[4] == 0xE6) //código para partição não ativa resposta
                            {
                                radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessagePartitionNotActive;
                            }
                            else
                            {
                                // Data replies end with a checksum at byte 5 + n, where n is byte
                                // 4: the XOR of bytes 4 to 4 + n subtracted from 0xFF. Example: n
                                // = 3 with bytes 0x03 0x00 0x05 0x01 XOR to 0x07, so byte 8 must
                                // be 0xF8.
                                byte checksum = 0x00;
                                byte checksum_received = msg[5 + msg[4]];
                                byte count = msg[4];

                                for (int i = 0; i <= count; i++)
                                {
                                    checksum ^= msg[i + 4];
                                }

                                checksum = (byte)(0xff - checksum);

                                if (checksum != checksum_received)
                                {
                                    radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnMessageChecksumError;
                                    return (int)radioID;
                                }
                                else
                                {
                                    // Byte 6 is the data kind; for 0x05, bits 0 to 3 of byte 7 set
                                    // partitions 0 to 3 On or Off.
                                    if (msg[6] == 0x05) // particoes ativas - tamanho do pacote deve ser 4, 2 bytes para particao e 2 bytes para particao chave
                                    {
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
                                    else if (msg[6] == 0x07) //zonas - tamanho do pacote deve ser 0x10, 8 bytes indicam zonas e 1 byte indica zona aberta
                                    {
                                        radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnZonesTriggered;

                                        // Bytes 7 to 14 hold 64 zones, with bit i of byte j being
                                        // zone i + 8(j-7), so byte 9 bit 2 is zone 18; set bits
                                        // mark Triggered and clear bits Closed.
                                        for (int i = 0; i < 8; i++)
                                        {
                                            for (int j = 7; j < 15; j++)
                                            {
                                                if (((msg[j] >> i) & 0x01) > 0)
                                                {
                                                    radio.IntelbrasCentral.Zones[i + ((j-7) * 8)].Status = ZoneStatus.Triggered;
                                                }
                                                else
                                                {
                                                    radio.IntelbrasCentral.Zones[i + ((j - 7) * 8)].Status = ZoneStatus.Closed;
                                                }
                                            }
                                        }
                                    }
                                    else if (msg[6] == 0x06) //zonas - tamanho do pacote deve ser 0x10, 8 bytes indicam zonas e 1 byte indica zona aberta
                                    {
                                        radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnOpenZones;

                                        // Same 64-zone layout, but set bits mark Opened.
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
                                    else if (msg[6] == 0x08) //status - tamanho do pacote deve ser 0x500, 2 a 3 bytes indicam pgms ativos abertos
                                    {
                                        radio.IntelbrasCentral.LastMessage = Resources.IntelbrasReturnPGMStatus;

                                        // PGMs 0 to 2 come from the low bits of byte 7 only when
                                        // that byte is below 8; byte 8 fills PGMs 3 to 10 and byte
                                        // 9 fills PGMs 11 to 18.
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
                            // A frame that matched no branch is logged in hex and returns -11.
                            AppEventSource.Log.UnknowMessage(BitConverter.ToString(msg, 0, msg.Length).Replace("-", ""));
                            return -11;
                        }

                        // Decoded binary frames return the sender's radio ID, 0 for the master.
                        return (Int32)radioID;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past the end of a short frame or a radio that
                // cannot be found, is logged with the frame in hex and reported as -10.
                AppEventSource.Log.CommunicationError("Codec.cs - handleMessage - Exception");
                AppEventSource.Log.CommunicationError(ex.Message + BitConverter.ToString(msg, 0, msg.Length).Replace("-", " ") + " handleMessage");
                return -10;
            }
        }

        /// <summary>
        /// Little-endian 16-bit value from index and index+1: bytes 0x34 0x12 give 0x1234, which is
        /// 4660.
        /// </summary>
        private int getIntFromBytes(ref byte[] msg, int index)
        {
            return msg[index] + (msg[index + 1] << 8);
        }
        /// <summary>
        /// Big-endian counterpart: the same bytes 0x34 0x12 give 0x3412.
        /// </summary>
        private int getIntFromBytesRev(ref byte[] msg, int index)
        {
            return msg[index + 1] + (msg[index] << 8);
        }
    }
}
