/*
 * Reports the outcome of a zone bypass command to the cloud. It reads the zone and the bypass flag
 * from the radio's reply bytes and turns the return message into either a success body or an error
 * text. The result is sent in a respNM envelope over the shared comCloud connection.
 */
using Common.Logs;
using Common.Properties;
using Microsoft.Win32;
using System.Data.SQLite;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Timers;
using System.Windows.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Common.Mesh;
using Common.CommunicationEngServerCloud;

namespace Common
{
   public static partial class UtilsServer
   {
      public static void enviaRespBypassSetCloud(Mesh.Radio radio, byte[] data,  string ms)
      {
         try
         {
            // Byte 9 counts zones from zero, so a 0 there becomes zone 1; byte 10 equal to 1 means
            // bypassed, and any other value means not.
            int zona = data[9] + 1;
            bool bypassed = (data[10] == 1);
            if (comCloud != null)
            {
               dynamic connect = comCloud.GetConnectCloud();
               // Nothing is sent unless the cloud link reports connected.
               if (connect.state != "connected")
                  return;
               dynamic objJScloud = new JObject();

               if (ms == Resources.LorrevioReturnMessageACK)
               {
                  objJScloud.cmd = "bypass";
                  objJScloud.zona = zona;
                  objJScloud.bypassed = bypassed;
               }
               else
               {
                  objJScloud.cmd = "bypass";
                  if (ms == Resources.LorrevioReturnZonaSenhaInvalida)
                     objJScloud.error = "wrong password";
                  else if (ms == Resources.LorrevioReturnZonaInvalida)
                     objJScloud.error = "invalid zone";
                  else if (ms == Resources.LorrevioReturnZonaFalhaIndefinida)
                     objJScloud.error = "indefined zone";
                  else
                     objJScloud.error = "no permission";
                  // Any message other than ACK and the three known zone errors is reported as no
                  // permission, and result repeats the error text.
                  objJScloud.result = objJScloud.error;
               }

               dynamic obj = new JObject();
               obj.cmd = "respNM";
               obj.mac_addr = connect.macControladora;
               obj.radioID = radio.RadioID;
               obj.resultNM = objJScloud;
               string msgJson = JsonConvert.SerializeObject(obj);
               comCloud.SendCloud(msgJson);
            }
         }
         catch
         {
            // Any failure, including a data array shorter than 11 bytes, is logged and swallowed.
            AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespBypassSetCloud(Mesh.Radio radio, byte[] data, string ms )");
         }
      }
   }
}
