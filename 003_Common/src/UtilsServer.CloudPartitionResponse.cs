  /*
   * Turns a radio's partition-query reply bytes into a JSON "respNM" message and sends it over the
   * cloud link. Nothing is sent unless the link exists and reports "connected". A nonzero status
   * byte becomes an error reply. Otherwise the partition fields are decoded from fixed offsets.
   */
  using System;
  using System.Net.Sockets;
  using System.Text;
  using System.IO.Ports;
  using System.Windows.Threading;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  namespace Common
  {
      public static partial class UtilsServer
      {
          public static void enviaRespPartitionGetCloud(Mesh.Radio radio, byte[] data)
          {
              try
              {
                  // With no cloud link or no connection, the reply is silently dropped.
                  if (comCloud == null) return;
                  dynamic status = comCloud.GetConnectCloud();
                  if (status.state != "connected") return;

                  dynamic resp = new JObject();
                  int pos = 4 + 4;
                  // The status byte sits at offset 8. Zero means success; 16 and 1 get their own
                  // error texts, and any other code falls back to "no permission".
                  if (data[pos] != 0)
                  {
                      resp.cmd = "wrong command";
                      if (data[pos] == 16)
                      {
                          resp.error = "wrong password";
                      }
                      else if (data[pos] == 1)
                      {
                          resp.error = "invalid partition";
                      }
                      else
                      {
                          resp.error = "no permission";
                      }
                  }
                  else
                  {
                      resp.cmd = "get_particao";
                      // The partition byte is zero-based here, so a 0 byte is reported as
                      // partition 1.
                      resp.particao = data[pos + 1] + 1;
                      resp.ativada = data[pos + 2] != 0;
                      resp.status = GetPartStatusString(data[pos + 3]);
                      resp.disparada = data[pos + 4] == 1;
                      // Four ASCII bytes are read, with null padding trimmed from both ends.
                      resp.conta = Encoding.ASCII.GetString(data, pos + 5, 4).Trim('\0');

                      // Each time is little-endian 16-bit, so bytes 0x2C, 0x01 give 44 + 256 =
                      // 300.
                      resp.t_entrada_1 = data[pos + 9] + 256 * data[pos + 10];
                      resp.t_entrada_2 = data[pos + 11] + 256 * data[pos + 12];
                      resp.t_saida = data[pos + 13] + 256 * data[pos + 14];
                  }
                  dynamic result = new JObject();
                  result.cmd = "respNM";
                  result.mac_addr = status.macControladora;
                  result.radioID = radio.RadioID;
                  result.resultNM = resp;

                  var JsonString = JsonConvert.SerializeObject(result);
                  comCloud.SendCloud(JsonString);               
              }
              catch
              {
              // Any exception, such as a reply too short for these offsets, is only logged, and
              // nothing is sent.
              Logs.AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespPartitionGetCloud(Radio radio, int npart)");             
            }
          }        
      }        
  }
