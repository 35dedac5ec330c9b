/*
 * Builds and inspects the byte frames exchanged between client and server. Every frame is the six
 * ASCII characters of MessageHeader, then two type bytes (a class byte and a subtype byte), then
 * an optional payload. The New*, Get* and Action* builders concatenate these parts, the readers
 * pull fields from fixed offsets after the eight-byte overhead, and the CHECK methods test the
 * header and type bytes. The only shared state is static fields set once at type initialization.
 * The offset readers do not check the header themselves, so callers should classify a frame with
 * IsClientServerMessage or IsMessageOfType before reading fields from it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Concurrent;
using AutoMapper;
using System.Globalization;
using NHibernate.Linq;

namespace Common.Communication
{
    public class ClientServerProtocol
    {

        #region TYPES

        public const int NewNMServerRadiosRepetReceived = -1540;

        /// <summary>
        /// Header compared byte by byte against the start of every incoming frame; its length (6)
        /// is part of OverheadSize, so changing it moves every payload offset.
        /// </summary>
        static string MessageHeader = "@@@##$";
        /// <summary>
        /// Only its length (2) is used, to size the type field in OverheadSize.
        /// </summary>
        static byte[] MessageType = new byte[2];

        /// <summary>
        /// 6 header characters plus 2 type bytes gives 8, the offset where every payload starts.
        /// Static fields initialize in textual order, so this must stay below MessageHeader and
        /// MessageType.
        /// </summary>
        static int OverheadSize = MessageHeader.Count() + MessageType.Count();
        /// <summary>
        /// IsCompressedMesh only accepts frames longer than this many bytes.
        /// </summary>
        public static int MinimumCompressedMeshSize = 300;

        /// <summary>
        /// First byte is the message class and second the subtype; IsMessageOfClass matches on the
        /// first byte alone, so {1,0} and {1,1} belong to the same class.
        /// </summary>
        public static byte[] TypeSimpleMessage = new byte[] { 1, 0 };
        public static byte[] TypeControllerErrorMessage = new byte[] { 1, 1 };

        public static byte[] TypeQueue = new byte[] { 2, 0 };

        public static byte[] TypeAction = new byte[] { 3, 0 };
        public static byte[] TypeActionCleanupQueue = new byte[] { 3, 1 }; 

        public static byte[] TypeInfo = new byte[] { 4, 0 };
        public static byte[] TypeInfoControllerOnline = new byte[] { 4, 1 }; 
        public static byte[] TypeInfoControllerOffline = new byte[] { 4, 2 };
        public static byte[] TypeInfoDBLastSave = new byte[] { 4, 3 };
        public static byte[] TypeInfoDBCleanupConfig = new byte[] { 4, 4 };
        public static byte[] TypeInfoNMServerVersion = new byte[] { 4, 5 };
        public static byte[] TypeInfoNMServerRadiosRepet = new byte[] { 4, 6 };
        public static byte[] TypeInfoCloudOnline = new byte[] { 4, 7 };
        public static byte[] TypeInfoCloudOffline = new byte[] { 4, 8 };

        public static byte[] TypeRadioNameChanged = new byte[] { 5, 4 }; 
        public static byte[] TypeRadioPositionChanged = new byte[] { 5, 5 };
        public static byte[] TypeRadioIDChanged = new byte[] { 5, 6 };
        public static byte[] TypeRadioAdded = new byte[] { 5, 7 };
        public static byte[] TypeRadioRemoved = new byte[] { 5, 8 };
        public static byte[] TypeRadioAntennaChanged = new byte[] { 5, 9 };

        public static byte[] TypeUsers = new byte[] { 6, 0 };

        public static byte[] TypeMesh = new byte[] { 7, 0 };
        public static byte[] TypeMeshSmall = new byte[] { 7, 1 };

        public static byte[] TypeMaster = new byte[] { 8, 0 };
        public static byte[] TypeMasterInterMessageInterval = new byte[] { 8, 1 };

        public static byte[] TypeServerTimeInfo = new byte[] { 9, 1 };
        public static byte[] TypeGetServerTimeInfo = new byte[] { 9, 2 };

        public static byte[] TypeServerMapStartPosition = new byte[] { 10, 0 }; //Server sends starting position to client
        public static byte[] TypeServerNewRadioPositionPinStatus = new byte[] { 10, 1 }; //Save and send updates to view Pin
        
        public static byte[] TypeAutomation = new byte[] { 11, 0 }; //Automation statuses
        public static byte[] TypeEnableAutomation = new byte[] { 11, 1 }; //Enable automation checks for rules
        public static byte[] TypeDisableAutomation = new byte[] { 11, 2 }; //Disable automation checks for rules
        public static byte[] TypeCheckAutomation = new byte[] { 11, 3 }; //Check every rule for matches since specified period
        public static byte[] TypeSetupAutomation = new byte[] { 11, 4 }; //Saves setup in static repository on server
        
        public static byte[] TypeClientPing = new byte[] { 12, 1 };
        public static byte[] TypeServerPong = new byte[] { 12, 2 };


        #endregion

        #region CREATE
        /// <summary>
        /// Equals OverheadSize, 8, because it is initialized after it in textual order; moved above
        /// OverheadSize it would read 0 and IsClientServerMessage would accept frames too short to
        /// hold a type.
        /// </summary>
        public static int MinimumMessageSize = OverheadSize;

        /// <summary>
        /// Payload is text "lat;lon;zoom;mode". The numbers use the current culture's ToString, so
        /// the reader must split on ';' and parse with a matching culture.
        /// </summary>
        public static byte[] NewTypeServerMapStartPosition(double lat, double lon, double zoom, string mode)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeServerMapStartPosition)
                        .Concat(Encoding.ASCII.GetBytes(lat.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(lon.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(zoom.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(mode))).ToArray();
        }
        /// <summary>
        /// Same ';'-separated text layout as the map start position: two coordinates, then the
        /// three integer settings in parameter order, with defaults 6, 3 and 2 when omitted.
        /// </summary>
        public static byte[] NewNewRadioPositionPinStatus(double lat, double lon, int E886InLastHours = 6, int TooManyE881LastIntervalHours = 3, int TooManyE881TimesMoreThanNormal = 2)
        { 
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeServerNewRadioPositionPinStatus)
                        .Concat(Encoding.ASCII.GetBytes(lat.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(lon.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(E886InLastHours.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(TooManyE881LastIntervalHours.ToString()))
                        .Concat(Encoding.ASCII.GetBytes(";"))
                        .Concat(Encoding.ASCII.GetBytes(TooManyE881TimesMoreThanNormal.ToString()))).ToArray();
        }

        /// <summary>
        /// Parameters are appended raw after the type bytes, so the receiver gets exactly these
        /// bytes from offset 8 on.
        /// </summary>
        public static byte[] NewAutomationSetupMessage(byte[] parameters)
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeSetupAutomation)
                        .Concat(parameters)).ToArray();
        }

        public static byte[] NewAutomationRefreshMessage()
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeCheckAutomation)).ToArray();
        }

        /// <summary>
        /// Both branches carry no payload; the subtype byte alone (11,1 or 11,2) tells the receiver
        /// which state to use.
        /// </summary>
        public static byte[] NewAutomationEnableMessage(bool enable)
        { 
            if (enable)
                return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeEnableAutomation)).ToArray();
            else
                return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeDisableAutomation)).ToArray();
           
        }
        
        

        /// <summary>
        /// Payload is the four bytes of BitConverter.GetBytes(time) in machine byte order;
        /// GetInterMessageIntervalTypeMessage reads it back from offset 8.
        /// </summary>
        public static byte[] NewTypeMasterInterMessageInterval(int time)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeMasterInterMessageInterval)
                        .Concat(BitConverter.GetBytes(time))).ToArray();
        }

        /// <summary>
        /// Reads four bytes at offset 8 with no header check, so a frame shorter than 12 bytes
        /// throws ArgumentException.
        /// </summary>
        public static int GetInterMessageIntervalTypeMessage(Byte[] msg)
        {
            return BitConverter.ToInt32(msg, OverheadSize);
        }

        /// <summary>
        /// Timestamp text uses the invariant culture and a fixed pattern, such as "2020-01-02
        /// 03:04:05,678", so the receiver can parse it whatever its locale.
        /// </summary>
        public static byte[] NewTypeInfoDBLastSave(DateTime dt)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeInfoDBLastSave)
                        .Concat(Encoding.ASCII.GetBytes(dt.ToString("yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture)))).ToArray();
        }

        /// <summary>
        /// Payload is 12 bytes: ev at offset 8, rssi at 12, noise at 16, each a four-byte
        /// BitConverter integer.
        /// </summary>
        public static byte[] NewTypeInfoDBCleanupConfig(int ev, int rssi, int noise)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeInfoDBCleanupConfig)
                        .Concat(BitConverter.GetBytes(ev))
                        .Concat(BitConverter.GetBytes(rssi))
                        .Concat(BitConverter.GetBytes(noise))).ToArray();
        }

        /// <summary>
        /// Radio number fills offsets 8–11 and the UTF-8 name runs to the end of the frame;
        /// GetPayloadFromRadioTypeMessage skips 12 bytes to return the name bytes.
        /// </summary>
        public static byte[] NewTypeRadioNameChanged(int radio, String name)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeRadioNameChanged)
                        .Concat(BitConverter.GetBytes(radio))
                        .Concat(Encoding.UTF8.GetBytes(name))).ToArray();
        }

        /// <summary>
        /// Layout for radio 5 becoming ID 9: bytes 0–5 header, 6–7 {5,6}, 8–11 the value 5, 12–15
        /// the value 9, for 16 bytes in total. GetNewRadioIDFromRadioTypeMessage reads the second
        /// integer.
        /// </summary>
        public static byte[] NewTypeRadioIDChanged(int radio, Int32 newID)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeRadioIDChanged)
                        .Concat(BitConverter.GetBytes(radio))
                        .Concat(BitConverter.GetBytes(newID))).ToArray();
        }

        /// <summary>
        /// Same two-integer layout as the ID change, with only the subtype byte differing;
        /// GetNewRadioAntennaFromRadioTypeMessage reads the antenna value at offset 12.
        /// </summary>
        public static byte[] NewTypeRadioAntennaChanged(int radio, Int32 newID)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeRadioAntennaChanged)
                        .Concat(BitConverter.GetBytes(radio))
                        .Concat(BitConverter.GetBytes(newID))).ToArray();
        }

        /// <summary>
        /// Lat and lon are written as eight-byte doubles at offsets 12 and 20. Both must be
        /// non-null, since Nullable.Value throws InvalidOperationException on null.
        /// </summary>
        public static byte[] NewTypeRadioPositionChanged(int radio, double? lat, double? lon)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeRadioPositionChanged)
                        .Concat(BitConverter.GetBytes(radio))
                        .Concat(BitConverter.GetBytes(lat.Value))
                        .Concat(BitConverter.GetBytes(lon.Value))).ToArray();
        }

        public static byte[] NewTypeRadioAdded(int radio)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeRadioAdded)
                        .Concat(BitConverter.GetBytes(radio))).ToArray();
        }

        /// <summary>
        /// Radio number, then account and senha as UTF-8 with no separator or length between them,
        /// so a reader can only split them by an agreed length.
        /// </summary>
        public static byte[] NewTypeRadioRemoved(int radio, string account, string senha)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeRadioRemoved)
                        .Concat(BitConverter.GetBytes(radio))
                        .Concat(Encoding.UTF8.GetBytes(account)) //Include account
                        .Concat(Encoding.UTF8.GetBytes(senha))).ToArray(); //Include authentication
        }

        /// <summary>
        /// Only class-1 frames (simple messages and controller errors) yield text. Trailing NUL
        /// characters are trimmed, and any other frame gives an empty string rather than null.
        /// </summary>
        public static string GetPayloadTextMessage(byte[] msg)
        {
            if (IsClientServerMessage(msg))
                if (IsMessageOfClass(msg, TypeSimpleMessage))
            {
                return Encoding.UTF8.GetString(msg, OverheadSize, msg.Length - OverheadSize).TrimEnd('\0');
                }
            return "";
        }
        /// <summary>
        /// Copies everything after the eight-byte overhead into a new array, which is empty for a
        /// bare header and type. A frame without the header gives null.
        /// </summary>
        public static byte[] GetPayload(byte[] msg)
        {
            if (IsClientServerMessage(msg))
            {
                var data = new byte[msg.Count() - OverheadSize];
                Buffer.BlockCopy(msg, OverheadSize, data, 0, msg.Count() - OverheadSize);
                return data;
            }
            else return null;
        }

        /// <summary>
        /// Reads the radio number every radio frame carries at offset 8.
        /// </summary>
        public static Int32 GetRadioFromRadioTypeMessage(byte[] msg)
        {
            return BitConverter.ToInt32(msg, OverheadSize);
        }
        /// <summary>
        /// Second integer of a radio frame, at offset 12.
        /// </summary>
        public static Int32 GetNewRadioIDFromRadioTypeMessage(byte[] msg)
        {
            return BitConverter.ToInt32(msg, (OverheadSize + 4));
        }
        public static Int32 GetNewRadioAntennaFromRadioTypeMessage(byte[] msg)
        {
            return BitConverter.ToInt32(msg, (OverheadSize + 4));
        }

        /// <summary>
        /// Returns the bytes after the radio number, such as the UTF-8 name of a name-change frame.
        /// </summary>
        public static Byte[] GetPayloadFromRadioTypeMessage(byte[] msg)
        {
            return msg.Skip(OverheadSize + 4).ToArray();
        }

        public static Byte[] GetPayloadFromMessage(byte[] msg)
        {
            return msg.Skip(OverheadSize).ToArray();
        }

        /// <summary>
        /// Decodes exactly four bytes at offset 12 as the account, so only a four-byte account is
        /// returned whole, and a frame shorter than 16 bytes throws.
        /// </summary>
        public static string GetAccountFromTypeRadioRemoveMessage(byte[] msg)
        {
            return Encoding.UTF8.GetString(msg, OverheadSize + 4, 4);
        }

        /// <summary>
        /// Returns account and senha bytes together, starting at offset 12.
        /// </summary>
        public static Byte[] GetPayloadFromTypeRadioRemoveMessage(byte[] msg)
        {
            return msg.Skip(OverheadSize + 4).ToArray();
        }

        public static byte[] ActionCleanupQueueMessage()
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeActionCleanupQueue)).ToArray();
        }

        public static byte[] ActionAutomationSetup(string setup)
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeSetupAutomation)
                        .Concat(Encoding.ASCII.GetBytes(setup))).ToArray();
        }

        /// <summary>
        /// Payload is the ASCII authentication hash followed directly by the user name;
        /// IsRequestValid splits it back assuming the hash is 32 characters.
        /// </summary>
        public static byte[] GetMesh(bool small, string authenticationMSG, string user)
        {
            var auth = Utils.GetAuthenticationHash(authenticationMSG);
            if (small)
                    return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeMeshSmall)
                        .Concat(Encoding.ASCII.GetBytes(auth)) //Include authentication
                        .Concat(Encoding.ASCII.GetBytes(user))).ToArray(); //Include account
            else
                 return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeMesh)
                        .Concat(Encoding.ASCII.GetBytes(auth)) //Include authentication
                        .Concat(Encoding.ASCII.GetBytes(user))).ToArray(); //Include account
        }

        /// <summary>
        /// Decodes the payload as UTF-8, takes the first 32 characters as the hash and the rest as
        /// the user, then checks the hash against authenticationMSG. For a 32-character hash plus
        /// "bob", user becomes "bob".
        /// </summary>
        public static bool IsRequestValid(byte[] msg, string authenticationMSG, out string user)
        {
                string authMsg = Encoding.UTF8.GetString(GetPayload(msg));
                // A payload of 32 characters or fewer has no user part, so the request is rejected
                // with an empty user.
                if (authMsg.Length <= 32)
                { user = ""; return false; }

                user = authMsg.Substring(32, authMsg.Length - 32);
                authMsg = authMsg.Substring(0, 32);

                if (Utils.IsAuthenticationHashValid(authMsg, authenticationMSG))
                    return true;
                return false;
        }

        public static bool IsActionCleanupQueue(byte[] msg)
        {
            return IsMessageOfType(msg, TypeActionCleanupQueue);
        }

        public static byte[] NewSimpleMessage(string message)
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeSimpleMessage)
                        .Concat(Encoding.ASCII.GetBytes(message))).ToArray();
        }

        public static byte[] NewControllerErrorMessage(string message)
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeControllerErrorMessage)
                        .Concat(Encoding.ASCII.GetBytes(message))).ToArray();
        }

        public static byte[] NewControllerOnline(string master)
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeInfoControllerOnline)
                        .Concat(Encoding.ASCII.GetBytes(master))).ToArray();
        }

        public static byte[] NewControllerOffline(string master)
        { 
              return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeInfoControllerOffline)
                        .Concat(Encoding.ASCII.GetBytes(master))).ToArray();
        }
        
        public static byte[] NewCLoudOnline(string master)
        { 
             return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeInfoCloudOnline)).ToArray();
        }

        public static byte[] NewCloudOffline(string master)
        { 
              return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeInfoCloudOffline)).ToArray();
        }

        /// <summary>
        /// Take reads at most 50 packets from the queue's enumeration snapshot; enumerating a
        /// ConcurrentQueue does not dequeue, so removing sent packets is left to the caller.
        /// </summary>
        public static byte[] NewQueueMessage(ConcurrentQueue<packet> queue)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeQueue)
                        .Concat(Utils.Serialize(queue.Take(50).ToList()))).ToArray();//Take out 50 packets max and send to server
        }

        /// <summary>
        /// Uses local time in the same invariant format as the DB last-save frame, and returns
        /// through currentTime the exact string that was sent.
        /// </summary>
        public static byte[] NewServerTimeInfo(out string currentTime)
        {
            currentTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture);
            return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeServerTimeInfo)
                            .Concat(Encoding.ASCII.GetBytes(currentTime))).ToArray();
        }

        public static byte[] NewGetServerTimeInfo()
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeGetServerTimeInfo)).ToArray();
        }

        public static byte[] NewClientPing()
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeClientPing)).ToArray();
        }

        public static byte[] NewServerPong()
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeServerPong)).ToArray();
        }

        /// <summary>
        /// Has the same type bytes as the version response but no payload, so the two are told
        /// apart by length rather than by type.
        /// </summary>
        public static byte[] NewNMServerVersionInfo()
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeInfoNMServerVersion)).ToArray();
        }
        /// <summary>
        /// The version is serialized with Utils.Serialize and not as plain ASCII, so the reader
        /// must deserialize the payload.
        /// </summary>
        public static byte[] NewNMServerVersionResp(string version)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeInfoNMServerVersion)
                            .Concat(Utils.Serialize(version))).ToArray();
        }

        /// <summary>
        /// Same split as the version frames: the bare frame and the response share type {4,6} and
        /// differ only by the serialized payload.
        /// </summary>
        public static byte[] NewNMServerRadiosRepet()
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeInfoNMServerRadiosRepet)).ToArray();
        }
        public static byte[] NewNMServerRadiosRepetResp(string listradios)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                            .Concat(TypeInfoNMServerRadiosRepet)
                            .Concat(Utils.Serialize(listradios))).ToArray();
        }

        /// <summary>
        /// Maps each database account to the Mesh.UserAccount form before serializing and
        /// compressing the list, so the receiver gets the same payload as the Mesh overload below.
        /// </summary>
        public static byte[] NewUsersMessage(List<MeshDB.UserAccount> users)
        {
            List<Mesh.UserAccount> meshUsers = new List<Mesh.UserAccount>();

            foreach (var user in users)
            {
                    // Each Mapper.Map call runs under Utils._locker, so it never overlaps other
                    // code that takes that same lock.
                    lock(Utils._locker) 
                    {
                        meshUsers.Add(Mapper.Map<MeshDB.UserAccount, Mesh.UserAccount>(user));
                    }
            }

            return (Encoding.ASCII.GetBytes(MessageHeader)
                    .Concat(TypeUsers)
                    .Concat(Utils.SerializeAndCompress(meshUsers))).ToArray();
        }


        public static byte[] NewUsersMessage(List<Mesh.UserAccount> users)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                    .Concat(TypeUsers)
                    .Concat(Utils.SerializeAndCompress(users))).ToArray();
        }


        /// <summary>
        /// Mesh bytes are appended unchanged, whether or not they are compressed; IsCompressedMesh
        /// inspects such raw bytes by their leading signature.
        /// </summary>
        public static byte[] NewMeshMessage(byte[] mesh)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                        .Concat(TypeMesh)
                        .Concat(mesh)).ToArray();
        }

        public static byte[] NewMastersMessage(List<Mesh.MasterRadio> masters)
        {
            return (Encoding.ASCII.GetBytes(MessageHeader)
                    .Concat(TypeMaster)
                    .Concat(Utils.Serialize(masters))).ToArray();
        }

        #endregion

        #region CHECK
        /// <summary>
        /// Rejects frames shorter than 8 bytes, then compares each header character with the
        /// matching byte. For "@@@##$" followed by {1,0} it returns true.
        /// </summary>
        public static bool IsClientServerMessage(byte[] msg)
        {
            bool result = true;
            if (msg.Count() < MinimumMessageSize)
                return false;
            for (int i = 0; i < MessageHeader.Count(); i++)
            {
                // A char is compared with a byte by numeric value, which matches for the ASCII
                // header characters.
                if (MessageHeader[i] != msg[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts only buffers longer than 300 bytes that begin with 31 and 139, the gzip
        /// signature. It is meant for raw mesh bytes, not framed messages, whose first byte is the
        /// header.
        /// </summary>
        public static bool IsCompressedMesh(byte[] msg)
        {
            if (msg.Count() > MinimumCompressedMeshSize)
            {
                if (msg[0] == 31 && msg[1] == 139)
                    return true;

                return false;
            }
            return false;
        }

        /// <summary>
        /// Both type bytes at offsets 6 and 7 must match, so {4,3} is not TypeInfo {4,0} here.
        /// </summary>
        public static bool IsMessageOfType(byte[] msg, byte[] messageType)
        {
            if (IsClientServerMessage(msg))
                 if (msg[MessageHeader.Count()] == messageType[0] && msg[MessageHeader.Count() + 1] == messageType[1])
                    return true;
            return false;
        }

        /// <summary>
        /// Compares only the class byte at offset 6, so every frame of class 4, from {4,0} to
        /// {4,8}, matches TypeInfo.
        /// </summary>
        public static bool IsMessageOfClass(byte[] msg, byte[] messageType)
        {
            if (IsClientServerMessage(msg))
                if (msg[MessageHeader.Count()] == messageType[0])
                    return true;
            return false;
        }
        #endregion
    }
}
