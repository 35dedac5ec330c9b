/*
 * Keeps a WebSocket link to the cloud server. StartClient gets an ID token from
 * UtilsServer.GetFirebaseTokenApi, connects with the controller MAC and the token in the query
 * string, and requires "auth_ok" in the first reply. It then starts a long-running task that reads
 * whole messages and passes them to ReadCallback. A timer drives reconnection: it is started when
 * a connect fails or the link drops, and stopped once authentication succeeds. SetDisconnection
 * starts that timer and blocks on allDone, which StartClient resets at the start of each attempt.
 * UtilsServer.StateCloudConect mirrors the link state, and GetConnectCloud reports it as JSON.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json.Linq;
using System.Linq;
using Common.Logs;

namespace Common.CommunicationEngServerCloud
{
    public partial class ConnectionCloud
    {
        /// <summary>
        /// The signature matches a System.Timers elapsed handler; any exception from
        /// StartConnection is logged and swallowed, so it does not escape the timer callback.
        /// </summary>
        private void TimeoutConnection(object source, ElapsedEventArgs ea)
        {
            try
            {
                StartConnection();
            }
            catch (Exception e)
            {
                AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud - TimeoutConnection(): "+e.Message);
                Console.WriteLine("CommunicationEngineServerCloud - TimeoutConnection(): " + e.Message);
            }
        }
        private void SetDisconnection()
        {
            AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud - SetDisconection() - ConnectCloud: Closed");
            timer.Start();
            // Blocks the calling thread, including the receive task when it lands here, until
            // allDone is signalled; StartClient resets the event before each attempt.
            allDone.WaitOne();
            Console.WriteLine("ClientWebSocket Cloud closed");
        }
        private void StartClient()
        {
            try
            {
                UtilsServer.StateCloudConect = "closed";
                var tokentask = new CancellationTokenSource();
                allDone.Reset();
                String email = emailcloud;
                String password = senhacloud;
                String idtoken = "indefined";

                AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud - StartClient() email: "+email);
                // While the counter is 1 or less, the call only increments it and returns without
                // requesting a token; e.g. starting from 0, the third call is the first to fetch
                // one.
                if (numDelayGetToken > 1)
                {
                    String _rawJson = UtilsServer.GetFirebaseTokenApi(email, password);
                    dynamic _tokObj = JObject.Parse(_rawJson);
                    idtoken = (string)_tokObj.idToken;
                }
                else
                {
                    //Aguardar o firebase ser iniciado, se primeira vez
                    this.numDelayGetToken = this.numDelayGetToken + 1;
                    return;
                }
                
                if (idtoken == "indefined")
                {
                    return;
                }
                cliente?.Dispose();
                cliente = new ClientWebSocket();
                Console.WriteLine("Connecting Client Cloud...");

                AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud - Connecting ...");
                // Wait() blocks until the handshake ends; a failed connect surfaces as an
                // AggregateException, which the outer catch turns into SetDisconnection.
                cliente.ConnectAsync(new Uri(UtilsServer.CloudUrl + "?netmanager=" + maccontroladora + "&id_token=" + idtoken), CancellationToken.None).Wait();
                

                if (cliente.State.ToString() != "Open")
                {
                    cliente.Dispose();
                    cliente.Abort();
                    Console.WriteLine("ClientWebSocket Cloud Closed");
                    AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud - Closed");
                    return;
                }
                Console.WriteLine("ClientWebSocket Cloud State: " + cliente.State);

                
                byte[] buff = new byte[1024];
                var seg = new ArraySegment<byte>(buff);

                // Only one read of at most 1024 bytes is checked for "auth_ok"; any other first
                // reply closes the client and returns.
                var resultpubsub = cliente.ReceiveAsync(seg, CancellationToken.None).Result;

                String pubsubreceived = System.Text.Encoding.UTF8.GetString(buff, 0, resultpubsub.Count);
                AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud Recieved connection: " + pubsubreceived);
                Console.WriteLine("Recieved: " + System.Text.Encoding.UTF8.GetString(buff, 0, resultpubsub.Count));
                if(!pubsubreceived.Contains("auth_ok"))
                {
                   
                    cliente.Dispose();
                    cliente.Abort();

                    Console.WriteLine("ClientWebSocket Cloud closed");
                    return;
                }
                AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud - Connected");
                // Authenticated, so the reconnect timer is stopped while the link is up.
                timer.Stop();
                UtilsServer.StateCloudConect = "connected";

                // LongRunning gives the loop its own thread; the loop never exits, and after an
                // error it blocks in SetDisconnection rather than ending.
                Task.Factory.StartNew(async () =>
                {
                    byte[] buffer = new byte[1024];
                    var arraybuffer = new ArraySegment<byte>(buffer);
                    while (true)
                    {
                        try
                        {
                            // Runs before every read: it sleeps 2 s while the socket is open,
                            // otherwise 3 s and then restarts the reconnect timer.
                            this.ConnectCallback(cliente.State);
                            var result = await cliente.ReceiveAsync(arraybuffer, CancellationToken.None);
                            // The segment spans the whole buffer (Offset 0), so this copies the
                            // first result.Count bytes. Frames are appended until EndOfMessage;
                            // e.g. a 1500-byte message arrives as 1024 + 476 bytes and is decoded
                            // as one string.
                            var msgBytes = arraybuffer.Skip(arraybuffer.Offset).Take(result.Count).ToArray();
                            while (!result.EndOfMessage)
                            {
                                result = await cliente.ReceiveAsync(arraybuffer, CancellationToken.None);
                                msgBytes = msgBytes.Concat(arraybuffer.Skip(arraybuffer.Offset).Take(result.Count)).ToArray();
                            }
                            string received = System.Text.Encoding.UTF8.GetString(msgBytes);
                            AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud - Received: " + received);
                            this.ReadCallback(received);
                        }
                        catch
                        {
                            AppEventSource.Log.ServerCommunication("ClientWebSocket Cloud - Disconnected - Task Exception catch");
                            this.SetDisconnection();
                        }
                    }
                }, tokentask.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
               
            }
            catch (Exception)
            {
                SetDisconnection();
            }
        }
        
        private void ConnectCallback(WebSocketState state)
        {
            try
            {

                //Connect Ok
                if (state.ToString() == "Open")
                {
                    Thread.Sleep(2000);
                    return;
                }
                Thread.Sleep(3000);
                timer.Start();
            }
            catch(System.Net.Sockets.SocketException) {
                timer.Start();
            }
            catch
            {
                timer.Start();
            }
        }

        public dynamic GetConnectCloud()
        {
            dynamic _return = new Newtonsoft.Json.Linq.JObject();
            try
            {
                // A null cliente throws here, and the catch reports it as closed; macControladora
                // is included only when the socket is open.
                if (cliente.State.ToString() == "Open")
                {
                    _return.state = "connected";
                    _return.macControladora = this.maccontroladora;
                    return _return;
                }
                _return.state = "closed";
                return _return;
            }
            catch
            {
                _return.state = "closed";
                return _return;
            }
        }
    }
}
