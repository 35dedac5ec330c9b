using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AlarmeMesh.Security;
using Common;
using Common.CommunicationEng;
using Common.Logs;
using Common.Mesh;

namespace AlarmeMesh
{
    /// <summary>
    /// The login: server (from ServerInfoCollection), small network, user and password. The server
    /// checks the login: the engine sends the name and the password's hash and gets the network only
    /// when they match a user; the user's type, from the user list sent with it, gives the
    /// permissions (ACL.GetPermissions). After a first login (a log-off), the name and password are
    /// checked against that user list, so the session and its network stay.
    /// MainWindow shows the window again on log-off, so it is hidden, never closed, and ShowDialog
    /// returns the login's own result.
    /// </summary>
    public partial class Login : Window
    {
        public SystemConfigSection systemSettings;
        public CommunicationEngine com;

        /// <summary>MainWindow's version check, started after a login to a server.</summary>
        public DispatcherTimer verifyVersionTimer = new DispatcherTimer();

        private bool loggedIn;
        // Set by the first login: later logins are log-offs, checked against the session's user list.
        private bool sessionOpen;

        public Login()
        {
            InitializeComponent();
        }

        /// <summary>True after a successful login, false when cancelled.</summary>
        public new bool? ShowDialog()
        {
            loggedIn = false;
            base.ShowDialog();
            return loggedIn;
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
                return;
            txbPassword.Password = "";
            txtMessage.Text = "";
            if (cbxServer.SelectedIndex < 0 && cbxServer.Items.Count > 0)
                cbxServer.SelectedIndex = 0;
            // On log-off the server and the network stay those of the open session.
            cbxServer.IsEnabled = !sessionOpen;
            chbSmallMesh.IsEnabled = !sessionOpen;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            ServerInfo server = cbxServer.SelectedItem as ServerInfo;
            string user = txbUser.Text.Trim().ToLower();
            if (server == null || user == "" || com == null)
            {
                txtMessage.Text = "Escolha o servidor e informe o usuário.";
                return;
            }
            string hash = ACL.GetMd5HashPassword(0, txbPassword.Password);

            UserAccount account;
            if (sessionOpen)
            {
                account = com.GlobalUsers.FirstOrDefault(x => x.Name == user && x.Password == hash);
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    com.User = user;
                    com.PasswordHash = hash;
                    // Only the login is checked here (MainWindow then loads the network asked for): the small network will do.
                    MeshNetwork network = com.LoadNetworkFromServer(server, true);
                    account = network == null ? null : com.GlobalUsers.FirstOrDefault(x => x.Name == user);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                if (account != null)
                {
                    com.NMServerVersion = "N.N.N.N";
                    verifyVersionTimer.Start();
                }
            }

            if (account == null)
            {
                AppEventSource.Log.DebugInfo("Login refused: " + user + " at " + server);
                txtMessage.Text = "Usuário ou senha inválidos, ou servidor inacessível.";
                return;
            }

            com.User = user;
            com.PasswordHash = hash;
            // Common's model reads the client's settings through Utils (pin status, new radios).
            if (systemSettings != null)
                Utils.systemSettings = systemSettings;
            AuthProvider.Initialize<DefaultAuthProvider>(ACL.GetPermissions(account.Type));
            AppEventSource.Log.DebugInfo("Login: " + user + " (" + account.TypeString + ") at " + server);
            loggedIn = true;
            sessionOpen = true;
            Hide();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            loggedIn = false;
            Hide();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing from the title bar cancels the login; the window is kept for a later log-off.
            e.Cancel = true;
            loggedIn = false;
            Hide();
        }
    }
}
