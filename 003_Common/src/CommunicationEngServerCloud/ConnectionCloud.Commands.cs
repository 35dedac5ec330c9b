/*
 * Turns a JSON command received from the cloud into a Lorrevio packet and sends it to one radio.
 * ReadCallback parses the text and picks a case by the cmd field. It builds the packet with
 * UtilsServer.packetLorrevioCommandSet, with packetLorrevioCommand or from the PGMPulseRelay
 * template, using the JSON's password and other fields, and sends it to radioId through the engine
 * in UtilsServer.com. The partition arm and disarm commands also record the requested state for
 * the radio with guardaTipoCmdPartCloud, and get_zonas can store the password in
 * UtilsServer.RadiosPasswd. An unknown cmd sends nothing, and any exception, whether from parsing
 * or from a missing or mistyped field, is logged with the password masked.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Runtime.InteropServices.WindowsRuntime;
using Common.Logs;
using static Common.LorrevioProtocol;
using Common.Communication;

namespace Common.CommunicationEngServerCloud
{
    public partial class ConnectionCloud
    {
        // Recebe uma string json e chama o metodo corresspondente 
        private void ReadCallback(String rcvMsg)
        {
            // The engine is read from UtilsServer.com once per message, so every case below sends
            // through the same instance.
            CommunicationEngine com;
            PacketType pkt;
            byte arm;
            // opt and state keep these defaults only in the cases that never set them.
            byte opt = 0;
            string state = "";


            try
            {             
                com = UtilsServer.com;
                if(com == null)
                {
                    AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud - referência - UtilsServer.com: null");
                    return;
                    // Se a referência é nula, ignora o pacote       
                }
                // Fields are read dynamically. A missing field, or one that cannot be cast, throws
                // inside the try and lands in the catch below, so nothing is sent for that
                // message.
                dynamic rcvJson = JObject.Parse(rcvMsg);

             

                // A missing cmd gives null, which matches no case and falls through to default.
                string command = rcvJson.cmd;
                // INTRUDERALARM
                switch (command)
                {
                    
                    case "arma_particao":
                        {
                            // The partition number id becomes a one-bit mask: id 1 gives 1, id 3
                            // gives 2^2 = 4, and ids 1 to 8 give masks 1 to 128.
                            arm = (byte)Math.Pow(2, (int)rcvJson.id - 1);
                            state = "armada";
                            // The option byte follows the mode: "stay" gives 3, "sleep" gives 4,
                            // and any other mode, or none, gives 2, with state set to match.
                            if (rcvMsg.Contains("modo"))
                            {
                                if (rcvJson.modo == "stay")
                                {
                                    opt = (byte)3;
                                    state = "stay";
                                }
                                else if (rcvJson.modo == "sleep")
                                {
                                    opt = (byte)4;
                                    state = "sleep";
                                
                                }
                                else
                                {
                                    opt = (byte)2;
                                    state = "armada";
                                         
                                }
                            }
                            else
                            {
                                opt = (byte)2;
                                state = "armada";
                            }                              
                            // Each "instant" or "force" entry in the option array ORs its own flag
                            // into this byte, so listing both sets both flags.
                            byte inst_byte = 0;
                            if (rcvMsg.Contains("option"))
                            {
                                for (int i =0; i < rcvJson.option.Count; i++)
                                {
                                    if (rcvJson.option[i] == "instant") inst_byte |= (byte)_4BytesMessageFlags.FLG_MSG_INSTANT;
                                    if (rcvJson.option[i] == "force")   inst_byte |= (byte)_4BytesMessageFlags.FLG_MSG_FORCE_ARM;
                                }                                    
                            }

                            // The default applies only when neither option matched, so "force"
                            // alone sends FLG_MSG_FORCE_ARM without FLG_MSG_INSTANT.
                            if (inst_byte == 0) // se não enviar instant usar padrão
                            {
                                inst_byte = (byte)_4BytesMessageFlags.FLG_MSG_INSTANT;
                            }

                            // The requested state is recorded for the radio before the packet is
                            // sent.
                            UtilsServer.guardaTipoCmdPartCloud((int)rcvJson.radioId, state);


                            // After the password, the set-partitions packet carries the option
                            // byte, the partition mask and the flag byte.
                            pkt = UtilsServer.packetLorrevioCommandSet(
                                (byte)CMD_4Bytes.CMD_SILENT_NOTTIFY,
                                (byte)INST_4Bytes._4BYTES_SET_PARTITIONS,
                                (string)rcvJson.password,
                                opt,
                                arm,
                                inst_byte
                                );


                            // radioId is cast to uint and used as the destination radio ID; every
                            // case below sends the same way.
                            com.sendMessage((uint)rcvJson.radioId, pkt);

                            


                        }
                        break;

                    case "desarma_particao":
                        {
                            // Disarming uses the same one-bit mask as arming; for example, id 2
                            // gives 2.
                            arm = (byte)Math.Pow(2, (int)rcvJson.id - 1);
                            string state_com_cloud = "desarmada";
                           
                            // The disarm state is recorded before the packet is built and sent.
                            UtilsServer.guardaTipoCmdPartCloud((int)rcvJson.radioId, state_com_cloud);

                            // The disarm packet carries option 5 and the mask, with no flag byte.
                            pkt = UtilsServer.packetLorrevioCommandSet(
                                (byte)CMD_4Bytes.CMD_SILENT_NOTTIFY,
                                (byte)INST_4Bytes._4BYTES_SET_PARTITIONS,
                                (string)rcvJson.password,
                                (byte)5,
                                arm
                                );

                            com.sendMessage((uint)rcvJson.radioId, pkt);

                        }
                        break;
                    // INTRUDERALARM
                    case "set_particoes_central":
                        {
                            // Unlike arma_particao, mascara is taken as the mask itself, so
                            // several partitions can be set at once; for example, 5 selects
                            // partitions 1 and 3.
                            byte mk = (byte)rcvJson.mascara;

                            // Only comando "armar" arms; any other value, or none, takes the
                            // disarm branch.
                            if (rcvJson.comando == "armar")
                            {
                                state = "armada";

                                // Mode and flag handling here repeat arma_particao's: stay 3,
                                // sleep 4, otherwise 2, and INSTANT when no option matched.
                                if (rcvMsg.Contains("modo"))
                                {

                                    if (rcvJson.modo == "stay")
                                    {
                                        opt = (byte)3;
                                        state = "stay";
                                    }
                                    else if (rcvJson.modo == "sleep")
                                    {
                                        opt = (byte)4;
                                        state = "sleep";

                                    }
                                    else
                                    {
                                        opt = (byte)2;
                                        state = "armada";

                                    }
                                }
                                else
                                {
                                    opt = (byte)2;
                                    state = "armada";
                                }

                                byte inst_byte = 0;
                                if (rcvMsg.Contains("option"))
                                {
                                    for (int i =0; i < rcvJson.option.Count; i++)
                                    {
                                        if (rcvJson.option[i] == "instant") inst_byte |= (byte)_4BytesMessageFlags.FLG_MSG_INSTANT;
                                        if (rcvJson.option[i] == "force")   inst_byte |= (byte)_4BytesMessageFlags.FLG_MSG_FORCE_ARM;
                                    }
                                }

                                if (inst_byte == 0) // se não enviar instant usar padrão
                                {
                                    inst_byte = (byte)_4BytesMessageFlags.FLG_MSG_INSTANT;
                                }
                               
                                
                                // Same packet shape as arma_particao, with the given mask in place
                                // of a single-partition bit.
                                pkt = UtilsServer.packetLorrevioCommandSet(
                                                                            (byte)CMD_4Bytes.CMD_SILENT_NOTTIFY,
                                                                            (byte)INST_4Bytes._4BYTES_SET_PARTITIONS,
                                                                            (string)rcvJson.password,
                                                                            opt,
                                                                            mk,
                                                                            inst_byte
                                                                           );

                                
                            }
                            else
                            {
                                        
                                state = "desarmada";

                                // Same shape as desarma_particao: option 5 followed by the mask.
                                pkt = UtilsServer.packetLorrevioCommandSet(
                                                                        (byte)CMD_4Bytes.CMD_SILENT_NOTTIFY,
                                                                        (byte)INST_4Bytes._4BYTES_SET_PARTITIONS,
                                                                        (string)rcvJson.password,
                                                                        (byte)5,
                                                                        mk
                                                                        );
                          
                            }
                            // Here the state is recorded after the packet is built, for either
                            // branch, and still before sending.
                            UtilsServer.guardaTipoCmdPartCloud((int)rcvJson.radioId, state);

                            com.sendMessage((uint)rcvJson.radioId, pkt);

                              
                        }
                        break;

                    //COMMANDELETRIC
                    case "set_bypass":
                        {
                            // The zone number is sent as given, without the minus one that
                            // get_zona applies.
                            byte zona = (byte)rcvJson.zona;

                                // The bypass packet carries the password followed by that zone
                                // byte.
                                pkt = UtilsServer.packetLorrevioCommandSet(
                                (byte)CMD_4Bytes.CMD_ZONES,
                                (byte)INST_4Bytes._4BYTES_SET_ZONE_BYPASS,
                                 (string)rcvJson.password,
                                zona
                                );

                          com.sendMessage((uint)rcvJson.radioId, pkt);



                        }
                        break;

                   
                        // Comandos de Set PGM  
                    case "set_pgm":
                        {
                            // ativar true gives 1 and false gives 0; the PGM number from the JSON
                            // is the byte that follows.
                            byte    ativar = 0;
                            if ((bool)rcvJson.ativar == true)
                                ativar = 0x01;

                            pkt = UtilsServer.packetLorrevioCommandSet(
                                                                        (byte)CMD_4Bytes.CMD_PUSH_BUTTON,
                                                                        (byte)INST_4Bytes._4BYTES_SET_PGM,
                                                                        (string)rcvJson.password,
                                                                        ativar,
                                                                        (byte)rcvJson.pgm

                               
                                );

                            com.sendMessage((uint)rcvJson.radioId, pkt);

                        }
                        break;
                     


                    // Comandos antigos para a Central  
                    case "pulsa_pgm":
                        {

                            // The destination radio is logged before the packet is built.
                            AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud cmd: pulsa_pgm - rcvJson.radioId: " + (uint)rcvJson.radioId);

                            float sc = (float)rcvJson.tempo;
                            // The packet is built from a clone, so the writes below change the
                            // clone and not PGMPulseRelay itself.
                            pkt = PGMPulseRelay.Clone();
                            pkt.body[1] = 0x80;
                            int tmr = (int)(100 + sc * 50.0);
                            // The third body byte is 100 + tempo × 50, capped at 255: tempo 1
                            // gives 150, tempo 3 gives 250, and tempo 4 gives 300, which is sent
                            // as 255.
                            pkt.body[2] = (byte)Math.Min(tmr, 255);
                            com.sendMessage((uint)rcvJson.radioId, pkt);

                        }
                        break;
                    case "get_particoes":
                        {
                            byte    cmd = (byte)CMD.CMD_PARTITION;
                            byte    inst= (byte)INST_PARTITION.PARTITIONS;

                            // The partitions query carries only the password.
                            pkt = UtilsServer.packetLorrevioCommand(
                                                                    cmd, 
                                                                    inst,
                                                                    (string)rcvJson.password
                                                                    );

                                com.sendMessage((uint)rcvJson.radioId, pkt);
       
                        }
                        break;
                    case "get_particao":
                        {
                            byte    cmd = (byte)CMD.CMD_PARTITION;                            
                            byte    inst = (byte)INST_PARTITION.PARTITION;
                            string  pass = rcvJson.password;

                            // id is 1-based in the JSON and sent 0-based, so id 1 goes out as 0.
                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd,
                                                    inst,
                                                    pass,
                                                    (byte)(rcvJson.id - 1)
                                                    );

   
                            com.sendMessage((uint)rcvJson.radioId, pkt);


                        }
                        break;
                    case "get_zonas":
                        {
                            // A central name containing "-32" selects the INST_ZONE.ZONES query;
                            // any other name uses instruction 2 and also stores the password for
                            // the radio.
                            if (((string)rcvJson.central).Contains("-32"))
                            {
                                byte cmd = (byte)CMD.CMD_ZONE;
                                byte   inst = (byte)INST_ZONE.ZONES;

                                pkt = UtilsServer.packetLorrevioCommand(
                                    cmd,
                                    inst,
                                    (string)rcvJson.password
                                    );
                            }
                            else
                            {
                                byte cmd = (byte)CMD.CMD_ZONE;
                                byte   inst = 2;

                                pkt = UtilsServer.packetLorrevioCommand(
                                    cmd,
                                    inst,
                                    (string)rcvJson.password
                                    );

                                
                                // An entry found with a nonzero radioID is removed before the new
                                // one is added, so repeated requests leave one stored password per
                                // radio.
                                UtilsServer.RadioPasswd pass=  UtilsServer.RadiosPasswd.Find(x => x.radioID == (int)rcvJson.radioId);
                                if (pass.radioID != 0)
                                    UtilsServer.RadiosPasswd.Remove(pass);


                                // Guardar a senha do cliente 
                                UtilsServer.RadiosPasswd.Add(

                                    new UtilsServer.RadioPasswd()
                                    {
                                        radioID = (int)rcvJson.radioId,
                                        Password = (string)rcvJson.password
                                    });

                            }


                            // Both branches send the packet built above.
                            com.sendMessage((uint)rcvJson.radioId, pkt);

                            

                        }
                        break;
                    case "get_zona":
                        {
                            byte    cmd = (byte)CMD.CMD_ZONE;
                            byte    inst = (byte)INST_ZONE.ZONE;
                            string  password = (string)rcvJson.password;                            

                            // id_zona is 1-based in the JSON and sent 0-based.
                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd, 
                                                    inst,
                                                    password,
                                                    (byte)(rcvJson.id_zona - 1)
                                                    );


                            com.sendMessage((uint)rcvJson.radioId, pkt);


                        }
                        break;
                    case "get_pgm":
                        {
                            byte cmd = (byte)CMD.CMD_PUSH_BUTTON;
                            byte inst = (byte)INST_PUSH_BUTTON.PUSH_BUTTON;
                            

                            // The PGM query carries only the password.
                            pkt = UtilsServer.packetLorrevioCommand(
                                cmd,
                                inst,
                                (string)rcvJson.password
                                );

                                com.sendMessage( (UInt32)rcvJson.radioId, pkt);

                        }
                        break;
                    case "get_status":
                        {
                            byte    cmd = (byte)CMD.CMD_SYSTEM;
                            byte    inst = (byte)INST_SYSTEM.SYSTEM_STATUS;                            
                            string  password = (string)rcvJson.password;
                                                        


                            // The status query carries only the password.
                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd, 
                                                    inst,
                                                    password
                                                    );
                              

                                com.sendMessage((uint)rcvJson.radioId, pkt);

                        }
                        break;
                    case "get_model":
                        {                          

                            // Unlike get_status, the command byte here is 0 instead of CMD_SYSTEM,
                            // paired with SYSTEM_VERSION.
                            byte    cmd = 0;
                            byte    inst = (byte)INST_SYSTEM.SYSTEM_VERSION;
                            string  password = rcvJson.password;
                                                      


                                pkt = UtilsServer.packetLorrevioCommand(
                                                            cmd,
                                                            inst,
                                                            password
                                                            );

                                com.sendMessage((UInt32)rcvJson.radioId, pkt);

                        }
                        break;
                    case "audible_panic":
                        {
                               
                            // audible_panic, silent_panic, cancel_siren and medic all build the
                            // same packet shape and differ only in the INST_BUZZER value.
                            byte    cmd = (byte)CMD.CMD_BUZZER;
                            byte    inst = (byte)INST_BUZZER._MENU_AUDIBLE_PANIC;
                            string  password = (string)rcvJson.password;


                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd, 
                                                    inst,
                                                    password                                                   
                                                    );

                                com.sendMessage((UInt32)rcvJson.radioId, pkt);
                        }
                        break;
                    case "silent_panic":
                        {
                                
                            byte    cmd = (byte)CMD.CMD_BUZZER;
                            byte    inst = (byte)INST_BUZZER._MENU_SILENT_PANIC;
                            string  password = rcvJson.password;


                          pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd, 
                                                    inst,
                                                    password                                                    
                                                    );

                            com.sendMessage((UInt32)rcvJson.radioId, pkt);

                        }
                        break;
                    case "cancel_siren":
                        {
                              
                            byte    cmd = (byte)CMD.CMD_BUZZER;
                            byte    inst = (byte)INST_BUZZER._MENU_CANCEL_SIREN;
                            string  password = (string)rcvJson.password;


                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd, 
                                                    inst,
                                                    password                                                   
                                                    );

                            com.sendMessage((UInt32)rcvJson.radioId, pkt);


                        }
                        break;
                    case "medic":
                        {                           

                            byte    cmd = (byte)CMD.CMD_BUZZER;
                            byte    inst = (byte)INST_BUZZER._MENU_MEDIC;
                            string  password = rcvJson.password;


                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd, 
                                                    inst,
                                                    password                                                    
                                                    );

                                com.sendMessage((UInt32)rcvJson.radioId, pkt);

                        }
                        break;
                    case "get_siren":
                        {
                            // The siren query uses CMD_OUTPUT with INST_OUTPUT.OUTPUT and sends a
                            // type byte after the password.
                            byte cmd = (byte)CMD.CMD_OUTPUT;
                            byte inst = (byte)INST_OUTPUT.OUTPUT;                           
                            string password = (string)rcvJson.password;
                            byte type = 0;  //0 = Device; 1=Group; 2=Central                            


                            pkt = UtilsServer.packetLorrevioCommand(
                                                    cmd,
                                                    inst,
                                                    password,
                                                    type
                                                    );

                                com.sendMessage((UInt32)rcvJson.radioId, pkt);

                        }
                        break;
                    case "set_siren":
                        {
                            string  status = rcvJson.status;
                            byte    output = 0;

                            // Only status "on" gives 1; "off", any other text or a missing status
                            // gives 0.
                            if (status == "on")
                                 output = 1;
                            else output = 0;

                            byte    cmd  = (byte)CMD.CMD_OUTPUT;
                            byte    inst = 1;
                            string  password = (string)rcvJson.password;                            
                            
                            // After the password, the packet carries the siren id from the JSON
                            // and then the on/off byte.
                            pkt = UtilsServer.packetLorrevioCommand(
                                                   cmd,
                                                   inst,
                                                   password,
                                                   (byte)rcvJson.id,
                                                   output
                                                   );

                            com.sendMessage((uint)rcvJson.radioId, pkt);
                        }
                        break;



                    // An unknown command is ignored without a log entry.
                    default:
                        break;

                }

            }
            catch (Exception ex)
            {
                // Before logging, the value of any "password" key is replaced, whether quoted or
                // bare; for example, {"cmd":"x","password":"abc"} becomes
                // {"cmd":"x","password":"***"}.
                string safeMsg = Regex.Replace(rcvMsg ?? "", "\"password\"\\s*:\\s*(\"[^\"]*\"|[^,}\\s]*)", "\"password\":\"***\"");
                // The log entry holds the exception message and the masked command text.
                AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud - Comando recebido: erro (" + ex.Message + "): " + safeMsg);

            }   
        }
}
}
