/*
 * Decodes a panel's trouble-status reply into a get_status answer for the cloud. The answer is
 * sent in a respNM envelope only when comCloud is set and its state is "connected". The content
 * starts at byte 8: three 32-bit bitmaps, then a byte with battery failure and monitor problem,
 * then a byte with bell and power supply. Together these need at least 22 bytes. A shorter array
 * throws, and the exception is caught and logged without an answer. Each bitmap becomes a list of
 * 1-based zone numbers. The battery, communication and bell lists hold the word "ok" only when
 * none of their bits is set.
 */
using Common.Logs;
using Common.Mesh;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Common
{
    public static partial class UtilsServer
    {
        public static void enviaRespTroubleCloud(Radio radio, byte[] data)
        {
            try
            {

                if (comCloud == null)
                    return;
                dynamic status = comCloud.GetConnectCloud();

                if (status.state != "connected")
                    return;

                dynamic result = new JObject();
                result.cmd = "get_status";

                // Bytes 8 to 11 are supervision, 12 to 15 low battery and 16 to 19 tamper. Each is
                // read high byte first by ArrayToIntReverse.
                int index = 8;
                //status
                int supervisionBits = ArrayToIntReverse(data, index);
                index += 4;
                int lowBatteryBits = ArrayToIntReverse(data, index);
                index += 4;
                int tamperBits = ArrayToIntReverse(data, index);
                index += 4;
                // The high nibble holds the battery failure flags and the low nibble the monitor
                // problem flags. For example, 0x21 gives "no battery" and "mon 1".
                int batteryFailure = (data[index] & 0xF0) >> 4;
                int monitorProblem = (data[index] & 0x0F);
                index++;
                JArray zonesSupervision = new JArray();
                JArray zonesBattery = new JArray();
                JArray zonesTamper = new JArray();
                JArray connections = new JArray();

                JArray batterysPower = new JArray();
                JArray bells = new JArray();
                // Byte 21 is shared: only bit 0 of its low nibble is read for the power supply,
                // and its high nibble holds the bell flags.
                string power = ((data[index] & 0x0F) & 0x01) == 1 ? "AC failure" : "ok";
                int bell = (data[index] & 0xF0) >> 4;
                
                //Converter os bit em valores
                for (int i = 0; i < 32; i++)
                {
                    // Bit i gives zone i+1. For example, supervisionBits 0x00000005 gives zones 1
                    // and 3, and bit 31 gives zone 32.
                    if ((supervisionBits >> i & 1) == 1)
                    {
                        zonesSupervision.Add(i+1);
                    }
                    if ((lowBatteryBits >> i & 1) == 1)
                    {
                        zonesBattery.Add(i+1);
                    }
                    if ((tamperBits >> i & 1) == 1)
                    {
                        zonesTamper.Add(i+1);
                    }
                }

                // Bits 0, 1 and 2 are the two monitoring links and the cloud link. More than one
                // can be listed.
                if((monitorProblem & 0x01) == 1)
                {
                    connections.Add("mon 1");
                }
                if((monitorProblem & 0x02) == 2)
                {
                    connections.Add("mon 2");
                }
                if((monitorProblem & 0x04) == 4)
                {
                    connections.Add("cloud");
                }
                if(connections.Count == 0)
                {
                    connections.Add("ok");
                }

                if ((batteryFailure & 0x01) == 1)
                {
                    batterysPower.Add("low");
                }
                if ((batteryFailure & 0x02) == 2)
                {
                    batterysPower.Add("no battery");
                }
                if ((batteryFailure & 0x04) == 4)
                {
                    batterysPower.Add("failure");
                }
                if (batterysPower.Count == 0)
                {
                    batterysPower.Add("ok");
                }

                // Bit 0 of the bell nibble means an open circuit and bit 1 a short. Both can be
                // reported together.
                if ((bell & 0x01) == 1)
                {
                    bells.Add("open");
                }
                if ((bell & 0x02) == 2)
                {
                    bells.Add("short");
                }
                if (bells.Count == 0)
                {
                    bells.Add("ok");
                }

                result.cmd = "get_status";
                result.zoneSupervision = zonesSupervision;
                result.zoneBattery = zonesBattery;
                result.zoneTamper = zonesTamper;
                result.systemBattery = batterysPower;
                result.communication = connections;
                result.bell = bells;
                result.powerSupply = power;
                // The envelope has the same shape as every other cloud responder's, with the
                // controller's MAC and the radio ID.
                dynamic frame = new JObject();
                frame.cmd = "respNM";
                frame.mac_addr = status.macControladora;
                frame.radioID = radio.RadioID;
                frame.resultNM = result;

                string st = JsonConvert.SerializeObject(frame);
                comCloud.SendCloud(st);
            }
            catch
            {
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespTroubleCloud(Mesh.Radio radio, byte[] data)");
            }
        }
    }
}
