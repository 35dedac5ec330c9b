using System.Windows;

namespace AlarmeMesh
{
    /// <summary>
    /// Confirms the removal of a radio and asks for the password that goes with it
    /// (CommunicationEngine.BroadcastRadioRemoved). Closing the window any other way cancels.
    /// </summary>
    public partial class RemoveRadioForm : Window
    {
        public bool cancel = true;
        public string password = "";

        public RemoveRadioForm()
        {
            InitializeComponent();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            password = txbPassword.Password;
            cancel = false;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            Close();
        }
    }
}
