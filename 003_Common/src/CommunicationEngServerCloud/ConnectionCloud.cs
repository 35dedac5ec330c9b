/*
 * Keeps a WebSocket link from a controller, identified by MAC, cloud email and password, to the
 * cloud server. The constructor prepares a 20-second timer that raises TimeoutConnection, a reset
 * event, and a status_comm reply holding status false. StartConnection starts the timer if it is
 * not already running, then calls StartClient, and logs any exception instead of throwing it.
 * SendCloud sends a UTF-8 text message only while the client is open.
 */
#region usings
using Newtonsoft.Json.Linq;
using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Threading;

using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using CancellationToken = System.Threading.CancellationToken;
using Common.Logs;
#endregion

namespace Common.CommunicationEngServerCloud
{
    public partial class ConnectionCloud
    {
        #region Atributos

        #region Tratamento de Conexão
        private const int MAX_RETRIES = 1;
        private int numDelayGetToken = 0;

        private object lockConn = new object();
        private ClientWebSocket cliente;
        private Timer timer;
        private ManualResetEvent allDone;

        /// <summary>
        /// Dynamic JObject, so fields such as cmd and status are added by plain member assignment.
        /// </summary>
        private dynamic response;
        private string maccontroladora;
        private string senhacloud;
        private string emailcloud;
        #endregion

        #endregion

        #region Construtor
        /// <summary>
        /// Construtor da Classe Connection Webservices.
        /// </summary>
        public ConnectionCloud(string emailCloud, string senhaCloud, string macControladora)
        {
            timer = new Timer();
            allDone = new ManualResetEvent(false);
            // The handler is attached before the timer can run, so the first elapsed tick always
            // reaches TimeoutConnection.
            timer.Elapsed += TimeoutConnection;
            timer.Interval = 20000; // 20 segundos [MS];
            // The timer stays off after construction and starts only in StartConnection.
            this.timer.Enabled = false;
            this.response = new JObject();
            this.response.cmd = "status_comm";
            this.response.status = false;
            maccontroladora = macControladora;
            emailcloud = emailCloud;
            senhacloud = senhaCloud;
        }
        #endregion

        #region Métodos    

        #region Tratamento de Conexão
        public void StartConnection()
        {
            try
            {
                // Guards the start so a second call leaves a running timer untouched.
                if (!timer.Enabled)
                {
                    timer.Start();
                }

                StartClient();
            }
            catch (SocketException e)
            {
                AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud - StartConnection()" + e.Message);
                Console.WriteLine("CommunicationEngineServerCloud - StartConnection()" + e.Message);
            }
            catch (Exception e)
            {
                AppEventSource.Log.ServerCommunication("CommunicationEngineServerCloud - StartConnection()" + e.Message);
                Console.WriteLine("CommunicationEngineServerCloud - StartConnection()" + e.Message);
            }
        }

        /// <summary>
        /// Manda String para servidor Internet(Cloud).
        /// </summary>
        /// <param name="js"></param>
        public void SendCloud(string js)
        {
            try
            {
                byte[] arrToSend = Encoding.UTF8.GetBytes(js);

                // Comparing the state's name to "Open" matches WebSocketState.Open; any other
                // state skips the send without raising an error.
                if (this.cliente.State.ToString() == "Open")
                {
                    // Wait blocks the caller until the whole message is sent as one final text
                    // frame; a failed send is caught below.
                    this.cliente.SendAsync(new ArraySegment<byte>(arrToSend), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                }
                else
                {
                    Console.WriteLine("CommunicationEngineServerCloud - SendCloud() - Falha cliente NetManager não conectado ao Cloud");
                }
            }
            catch (Exception)
            {
                // A null client also ends up here, because reading its State throws.
                Console.WriteLine("CommunicationEngineServerCloud - SendCloud() - Falha ao eviar mensagem");
            }
        }
        #endregion

        #endregion
    }
}
