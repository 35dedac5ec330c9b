/*
 * Installs, configures and removes a client application and a server Windows service. The install
 * tabs unpack a bundled archive into a folder under Program Files. For the client they also create
 * shortcuts and copy its config into a shared folder. For the server they prepare or migrate its
 * SQLite file, rewrite the config text and register the service by running the server executable
 * with --install. The configure tabs scan Program Files for installed executables and list
 * services whose name contains NMANAGER. The server grid and the service grid follow each other's
 * selection by matching executable paths. The settings fields and serverConfigFile are filled by
 * the selection handlers and read by the save buttons, so saving only works after a row has been
 * selected and loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO;
using System.ServiceProcess;
using System.Management;
using System.Linq;
using Microsoft.Win32;
using Common;
using Syncfusion.Windows.PropertyGrid;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Reflection;
using System.Text.RegularExpressions;
using Diagnostics = System.Diagnostics;

namespace Setup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>



    public partial class MainWindow : Window
    {
        /// <summary>
        /// Every client row in the configure tab loads and saves this one file, whichever
        /// installation is selected; only the version details come from the selected row.
        /// </summary>
        public static string clientConfigFile = Utils.clientConfigFile;
        /// <summary>
        /// Set through the out parameter of InstallationSelectionChanged and null until a client
        /// row loads successfully; btnSaveClientSettings_Click writes it back, so saving without a
        /// selection throws and is reported by that handler's catch.
        /// </summary>
        private SystemConfigSection clientSystemSettings;
        private SystemConfigSection serverSystemSettings;
        /// <summary>
        /// Built as "&lt;selected server exe path&gt;.config" when a server row is selected, e.g.
        /// "...\NMServer.exe" gives "...\NMServer.exe.config"; it keeps its last value after
        /// deselection.
        /// </summary>
        private string serverConfigFile;
        /// <summary>
        /// SpecialFolder.ProgramFiles gives the x86 folder when the process runs as 32-bit on
        /// 64-bit Windows. This is both the root that GetInstallations scans and the prefix every
        /// install path must contain.
        /// </summary>
        private string programFilesFolderX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        /// <summary>
        /// Keep the trailing backslash: the client config path is built by plain concatenation with
        /// it. The same text is also what the server install replaces inside the server config with
        /// the chosen database folder.
        /// </summary>
        string defaultDirectory = @"C:\Lorrevio\Net Manager\";
        /// <summary>
        /// Shown by the constructor while the main window is hidden, and closed at the end of
        /// Window_Loaded after the first full refresh.
        /// </summary>
        Loading loadingWindow = new Loading();

        /// <summary>
        /// Setting the two default paths raises their TextChanged handlers. The server one also
        /// derives the default database file name, so txbDBName is already filled before the window
        /// loads.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Visibility = Visibility.Hidden;
            loadingWindow.Show();
            txbClientInstallPath.Text = programFilesFolderX86 + @"\Lorrevio\NetManagerClient";
            txbServerInstallPath.Text = programFilesFolderX86 + @"\Lorrevio\NetManagerServer";
        }

        /// <summary>
        /// A running client only triggers a warning here; the scan still runs. The install button
        /// blocks in the same situation instead.
        /// </summary>
        private void btnRefreshClientInstalls_Click(object sender, RoutedEventArgs e)
        {
            if(isProgramRunning("AlarmeMesh"))
                Warning("Existem instâncias do Net Manager em execução.\r\nRecomenda-se que todas as instâncias sejam encerradas antes da configuração.");
            GetInstallations(dtgClients, "AlarmeMesh.exe");
        }

        /// <summary>
        /// GetProcessesByName takes the name without ".exe". Any process with that name, in any
        /// session, makes this true.
        /// </summary>
        private bool isProgramRunning(string programName)
        {
            var processes =  Diagnostics.Process.GetProcessesByName(programName);
            if (processes.Count() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Services are loaded before installations so that the selection handlers have both lists
        /// available when a row is picked.
        /// </summary>
        private void btnRefreshServerInstalls_Click(object sender, RoutedEventArgs e)
        {
            GetServices();
            GetInstallations(dtgServers, "NMServer.exe");
        }
        /// <summary>
        /// Fills dtgServices with one ServiceProp per Windows service whose name contains NMANAGER
        /// in any case and whose WMI binary path mentions the server executable. The
        /// ServiceController is kept in ServiceProp so the start and stop buttons can act on it.
        /// </summary>
        private void GetServices()
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            dtgServices.ItemsSource = null;
            var lst = new List<ServiceProp>();
            try
            {
                // Upper-casing the name makes the match case-insensitive, so "NManagerSite1", the
                // form the server install creates, is found.
                var servicos = ServiceController.GetServices().Where(s => s.ServiceName.ToUpper().Contains("NMANAGER"));
                List<string> lista = new List<string>();
                foreach (ServiceController servico in servicos)
                {
                    lista.Add(servico.ServiceName);
                }


                foreach (string nomeServ in lista)
                {

                    // The service list is fetched again for each name; an exact name match picks
                    // the controller whose details go into the row.
                    var serv = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == nomeServ);
                    // The Win32_Service instance supplies PathName, the registered command line,
                    // which may be wrapped in quotes. That is why later comparisons trim '"'.
                    using (ManagementObject obj = new ManagementObject("Win32_Service.Name='" + nomeServ + "'"))
                    {
                        obj.Get();
                        try
                        {
                            var binaryPath = obj["PathName"].ToString();
                            // A missing PathName makes ToString throw. The empty catch just skips
                            // that service, so one odd entry does not empty the whole list.
                            if (binaryPath.Contains("NMServer.exe"))
                                lst.Add(new ServiceProp(serv.ServiceName, serv.DisplayName, binaryPath, serv.Status.ToString(), serv.StartType.ToString(),  serv));
                        }catch { }
                    }
                }
                

                // ItemsSource is only assigned when the whole query succeeds; otherwise the grid
                // stays empty from the reset above.
                dtgServices.ItemsSource = lst;
            }
            catch (Exception ex)
            {
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Sets the failure recovery of the named service to three actions, each with Type 1 and a
        /// 60,000 ms (one minute) delay. The reset period is 60*60*24*4 = 345,600 seconds, which is
        /// four days.
        /// </summary>
        private void configServiceRestart(string service)
        {
            List<SC_ACTION> actions = new List<SC_ACTION>();
            actions.Add(new SC_ACTION() { Type = 1, Delay = 60000 });
            actions.Add(new SC_ACTION() { Type = 1, Delay = 60000 });
            actions.Add(new SC_ACTION() { Type = 1, Delay = 60000 });

            // restart / delay in miliseconden (3600000 is one hour)
            try
            {
                // A failure here is only reported. The service stays installed, and the install
                // continues to its refresh.
                ServiceRecoveryProperty.ChangeRecoveryProperty(service, actions, (60 * 60 * 24) * 4 , @"C:\Windows\System32\cmd.exe /help /fail=%1%", true, "rebooting");
            }
            catch (Exception ex)
            {
                Error("Erro ao configurar as opções de recuperação do serviço", ex.Message);
            }
        }

        /// <summary>
        /// Lists every file named exeName under Program Files as a folder/executable pair. The
        /// pair's Key and Value feed the Pasta and Executável columns. Items is used directly
        /// rather than ItemsSource, which is why Clear works.
        /// </summary>
        private void GetInstallations(System.Windows.Controls.DataGrid dtgList, string exeName)
        {
            dtgList.Items.Clear();
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {
                // The whole Program Files tree is walked recursively, so this can take noticeable
                // time; the wait cursor covers it.
                IEnumerable<string> files = EnumerateFiles(programFilesFolderX86, exeName, SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    // Value holds the full executable path. The selection handlers compare it with
                    // the trimmed service PathName and use it for version info.
                    dtgList.Items.Add(new KeyValuePair<string, string>(Path.GetDirectoryName(file), file));
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Erro localizando instalações\r\n" + exc.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Recursive file search that yields the results of the subfolders first and then the files
        /// of this folder. For example, P with subfolders A and B gives A's matches, then B's, then
        /// P's own.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOpt)
        {

            try
            {
                var dirFiles = Enumerable.Empty<string>();
                if (searchOpt == SearchOption.AllDirectories)
                {
                    dirFiles = Directory.EnumerateDirectories(path)
                                        .SelectMany(x => EnumerateFiles(x, searchPattern, searchOpt));
                }
                return dirFiles.Concat(Directory.EnumerateFiles(path, searchPattern));

            }
            catch (UnauthorizedAccessException)
            {
                // A folder whose listing is denied contributes nothing. Its siblings and parents
                // are still searched.
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Pass clientConfigFile rather than a path from the row, so any selected client edits the
        /// shared config.
        /// </summary>
        private void lsbClients_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            InstallationSelectionChanged(dtgCliFileProperties, dtgClients, out clientSystemSettings, pgrClientConfig1, clientConfigFile, "Client");
        }
        /// <summary>
        /// Keeps the server panel and the service grid in step with the server grid.
        /// </summary>
        private void lsbServers_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Index -1 means the selection was cleared, either by the user or by code such as the
            // service handler. With exactly one removed row, the panel is cleared through
            // InstallationSelectionChanged's empty branch.
            if ((e.OriginalSource as DataGrid).SelectedIndex == -1)
            {
                if(e.RemovedItems.Count==1)
                {
                    InstallationSelectionChanged(dtgServerFileProperties, dtgServers, out serverSystemSettings, pgrServerConfig1, serverConfigFile, "Server");
                    // The service row is deselected only if it belonged to the server that was
                    // just deselected, so an unrelated service selection survives.
                    if (dtgServices.SelectedIndex != -1 && ((KeyValuePair<string, string>)e.RemovedItems[0]).Value == (dtgServices.SelectedItem as ServiceProp).Path.Trim('"'))
                    {
                        dtgServices.SelectedIndex = -1;
                    }
                }
                
            }
            else
            {
                // The config path must be set before InstallationSelectionChanged runs, because
                // that call opens it.
                serverConfigFile = ((KeyValuePair<string, string>)(e.OriginalSource as DataGrid).SelectedItem).Value + ".config";
                InstallationSelectionChanged(dtgServerFileProperties, dtgServers, out serverSystemSettings, pgrServerConfig1, serverConfigFile, "Server");
                if (dtgServices.Items.Count > 0)
                {
                    // Selecting the matching service raises dtgServices_SelectionChanged, which
                    // tries to select this same server. The "SelectedItem != item" checks on both
                    // sides stop the two handlers from bouncing back and forth.
                    foreach (ServiceProp item in dtgServices.Items)
                    {
                        if (item.Path.Trim('"') == ((KeyValuePair<string, string>)(e.OriginalSource as DataGrid).SelectedItem).Value)
                            if (dtgServices.SelectedItem != item) dtgServices.SelectedItem = item;
                    }
                    // If no service matched this executable, a service row left over from an
                    // earlier selection is cleared so the two grids never show a mismatched pair.
                    if (dtgServers.SelectedIndex > -1 && dtgServices.SelectedIndex > -1 && ((KeyValuePair<string, string>)dtgServers.SelectedItem).Value != (dtgServices.SelectedItem as ServiceProp).Path.Trim('"')) dtgServices.SelectedIndex = -1;
                }
            }
            

        }

        /// <summary>
        /// Mirror of lsbServers_SelectionChanged. Picking a service selects the server row with the
        /// same executable path, which in turn loads its config.
        /// </summary>
        private void dtgServices_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if((e.OriginalSource as DataGrid).SelectedIndex != -1)
            {
                if (dtgServers.Items.Count > 0)
                {
                    foreach(var item in dtgServers.Items)
                    {
                        if (((KeyValuePair<string, string>)item).Value == ((e.OriginalSource as DataGrid).SelectedItem as ServiceProp).Path.Trim('"'))
                            if (dtgServers.SelectedItem != item) dtgServers.SelectedItem = item;
                    }
                    if (dtgServers.SelectedIndex > -1 && dtgServices.SelectedIndex > -1 && ((KeyValuePair<string, string>)dtgServers.SelectedItem).Value != (dtgServices.SelectedItem as ServiceProp).Path.Trim('"')) dtgServers.SelectedIndex = -1;
                }

            }
            else
            {
                // With no service selected, the panel is reloaded from whatever server row is
                // still selected, or cleared if there is none.
                InstallationSelectionChanged(dtgServerFileProperties, dtgServers, out serverSystemSettings, pgrServerConfig1, serverConfigFile, "Server");
                if(e.RemovedItems.Count==1)
                {
                    // The server row is deselected only when it is the one tied to the service
                    // that was just deselected.
                    if (dtgServers.SelectedIndex != -1 && (e.RemovedItems[0] as ServiceProp).Path.Trim('"') == ((KeyValuePair<string, string>)dtgServers.SelectedItem).Value)
                    {
                        dtgServers.SelectedIndex = -1;
                    }
                }
                
            }
        }

        /// <summary>
        /// Loads one installation into the panels. The selected executable's version resource fills
        /// six name/value rows in dtgView. The config file is opened and passed to setupEditor.
        /// With no valid selection, both panels and the client server list are emptied. cfg is
        /// assigned on every path, including the catch, so the caller's field is reset to null
        /// whenever loading fails.
        /// </summary>
        private void InstallationSelectionChanged(DataGrid dtgView, DataGrid dtgInstallations, out SystemConfigSection cfg, PropertyGrid pgrGrid, string configFile, string Category)
        {
            try
            {
                // Every condition is needed: this runs during selection changes, while the grid
                // may be empty or mid-update.
                if (dtgInstallations != null && dtgInstallations.Items.Count>0 && dtgInstallations.SelectedItem!=null && dtgInstallations.SelectedIndex > -1)
                {
                    dtgView.Items.Clear();
                    string filePath = ((KeyValuePair<string, string>)dtgInstallations.SelectedItem).Value;
                    Diagnostics.FileVersionInfo myFileVersionInfo = Diagnostics.FileVersionInfo.GetVersionInfo(filePath);
                    dtgView.Items.Add(new FileProp("Nome do produto", myFileVersionInfo.ProductName));
                    dtgView.Items.Add(new FileProp("Versão do produto", myFileVersionInfo.ProductVersion));
                    dtgView.Items.Add(new FileProp("Direitos autorais", myFileVersionInfo.LegalCopyright));
                    dtgView.Items.Add(new FileProp("Comentários", myFileVersionInfo.Comments));
                    dtgView.Items.Add(new FileProp("Nome da empresa", myFileVersionInfo.CompanyName));
                    dtgView.Items.Add(new FileProp("Versão do arquivo", myFileVersionInfo.FileVersion));

                    // A null return from Open is treated as a failed load, the same as an
                    // exception, and leaves cfg null.
                    cfg = SystemConfigSection.Open(configFile, true);
                    if (cfg != null)
                        setupEditor(pgrGrid, cfg, Category);
                    else
                        MessageBox.Show("Erro abrindo arquivo de configuração", "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    dtgView.Items.Clear();
                    pgrGrid.SelectedObject = null;
                    if(Category=="Client")
                        dtgClientVisibleServers.ItemsSource = null;
                    cfg = null;
                }
            }
            catch (Exception ex)
            {
                cfg = null;
                MessageBox.Show("Erro verificando instalação\r\n" + ex.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Shows client or server settings in grid.
        /// For the client, the server list is copied into an ObservableCollection bound to the
        /// editable dtgClientVisibleServers grid; the save button copies it back. Then every
        /// property whose category is neither Category nor "Both" is hidden.
        /// </summary>
        private void setupEditor(PropertyGrid grid, SystemConfigSection settings, string Category)
        {
            if (Category == "Client")
            {
                dtgClientVisibleServers.ItemsSource = null;
                var lst = new ObservableCollection<ServerInfo>();
                foreach (var c in settings.ServerInfoCollection)
                {
                    lst.Add(c as ServerInfo);
                }
                dtgClientVisibleServers.ItemsSource = lst;
                dtgClientVisibleServers.Items.Refresh();
            }
            // SelectedObject is cleared and the hide list emptied first, so hides from an earlier
            // load do not linger. The new hides take effect on RefreshPropertygrid.
            grid.SelectedObject = null;
            grid.HidePropertiesCollection.Clear();
            grid.SelectedObject = settings;
            var properties = TypeDescriptor.GetProperties(settings);
            foreach (PropertyDescriptor pd in properties)
            {
                if (pd.Category != Category && pd.Category != "Both")
                {
                    grid.HidePropertiesCollection.Add(pd.Name);
                }
            }
            grid.RefreshPropertygrid();
        }
        /// <summary>
        /// Installs the client in a fixed order: path checks, running-instance check, unpacking,
        /// shortcuts, then the shared config. It always ends with a client refresh.
        /// </summary>
        private void btnInstallClient_Click(object sender, RoutedEventArgs e)
        {
            if (!IsValidFileName(txbClientInstallPath.Text))
            {
                Error("O nome da pasta de instalação é inválido.");
            }
            else if (!txbClientInstallPath.Text.Contains(programFilesFolderX86) || txbClientInstallPath.Text.Trim('\\').ToLower()==programFilesFolderX86.Trim('\\').ToLower())
            {
                Error("É necessário que a pasta de instalação esteja dentro da pasta de aplicativos do windows: " + programFilesFolderX86 + @"\<Nome da pasta>");
            }
            else
            {
                // Unlike the refresh button, a running client blocks installation: its files would
                // be overwritten.
                if ( isProgramRunning("AlarmeMesh"))
                {
                    Error("Existem instâncias do Net Manager em execução.\r\nÉ preciso que todas as instâncias sejam encerradas antes da instalação.");
                    return;
                }
                try
                {
                    // Both archive paths are relative to the current working directory. The Setup
                    // subfolder is tried first. If neither file exists, nothing is unpacked and
                    // the executable check below reports an unknown error.
                    string localZIPFile = @".\Setup\client.zip";
                    string remoteZIPFile = @".\client.zip";
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    if (File.Exists(localZIPFile))
                    {
                        Compression.ImprovedExtractToDirectory(localZIPFile, txbClientInstallPath.Text, Compression.Overwrite.Always);
                    }
                    else if (File.Exists(remoteZIPFile))
                    {
                        Compression.ImprovedExtractToDirectory(remoteZIPFile, txbClientInstallPath.Text, Compression.Overwrite.Always);
                    }
                    //// ICONE DO DESKTOP
                    string appPath = txbClientInstallPath.Text.Trim('\\') + @"\AlarmeMesh.exe";
                    // The executable's presence doubles as the check that unpacking worked;
                    // shortcuts are only made when it exists.
                    if (File.Exists(appPath))
                    {
                        if (chbDesktopIcon.IsChecked == true && File.Exists(appPath))
                        {
                            // The shortcut file name is fixed, so installing again, even into
                            // another folder, replaces the existing desktop shortcut.
                            string shortcutLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "NetManager 2.14.lnk");
                            Shortcut.Create(shortcutLocation, appPath, null, txbClientInstallPath.Text.Trim('\\'), "Lorrevio Net Manager 2.14", null, txbClientInstallPath.Text.Trim('\\') + @"\icon_2.ico");
                        }
                        if (chbStartMenuIcon.IsChecked == true && File.Exists(appPath))
                        {
                            string shortcutLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "NetManager 2.14.lnk");
                            Shortcut.Create(shortcutLocation, appPath, null, txbClientInstallPath.Text.Trim('\\'), "Lorrevio Net Manager 2.14", null, txbClientInstallPath.Text.Trim('\\') + @"\icon_2.ico");
                        }
                    }
                    else
                    {
                        Error("Houve um erro desconhecido na instalação");
                    }
                    // For a path ending in a backslash, GetDirectoryName returns the folder
                    // itself, so this creates defaultDirectory.
                    if (!Directory.Exists(Path.GetFullPath(defaultDirectory)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(defaultDirectory));
                    }
                    try
                    {
                        string configPath = defaultDirectory + "NetManager.config";
                        string configBackupName = "";
                        try
                        {
                            // An existing config is kept only if it still opens. A null result is
                            // turned into an exception so that both failure kinds reach the backup
                            // branch.
                            if (File.Exists(configPath) && chbReplaceClientConfig.IsChecked == false)
                            {
                                SystemConfigSection systemSettingsExistent = SystemConfigSection.Open(configPath, true);
                                if (systemSettingsExistent == null)
                                {
                                    throw new Exception();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // The unreadable file is renamed to
                            // "<yyyyMMddHHmmss>NetManager.config" in the same folder. This frees
                            // the target name, so the copy below then succeeds without overwrite.
                            configBackupName = defaultDirectory + DateTime.Now.ToString("yyyyMMddHHmmss") + "NetManager.config";
                            File.Move(configPath, configBackupName);
                            Error("Houve um problema ao abrir o arquivo de configuração. É possível que ele seja de uma versão antiga e incompatível com a versão atual.\r\nO arquivo de configuração foi renomeado para: " + configBackupName + " \r\nUse o configurador para redefinir os parâmetros de configuração.");
                        }

                        string sourcePath = txbClientInstallPath.Text.TrimEnd('\\') + @"\AlarmeMesh.exe.config";
                        string targetPath = defaultDirectory + "NetManager.config";
                        // With overwrite false and a readable config already present, Copy throws
                        // an IOException. The catch below turns that into the "not replaced"
                        // notice, so keeping the old config relies on this exception.
                        File.Copy(sourcePath, targetPath, chbReplaceClientConfig.IsChecked ?? false);

                    }
                    catch (Exception ex)
                    {
                        if (chbReplaceClientConfig.IsChecked == true || !File.Exists(defaultDirectory + "NetManager.config"))
                            Error("Houve um erro ao copiar o arquivo de configuração.", ex.Message);
                        else
                            Info("Já havia um arquivo de configuração e ele NÃO foi substituído.\r\n");
                    }
                    
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Erro extraindo arquivos: \n" + exc.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                Mouse.OverrideCursor = null;
                // Runs after success and after a failure alike, so the grid and the
                // folder-not-empty label reflect the new files.
                RefreshAllInfo(RefreshSources.client);
            }
            
        }

        /// <summary>
        /// Installs the server. It checks the path, the running instances and the names, then
        /// unpacks the archive, prepares the database and rewrites the config placeholders. Finally
        /// it registers the service and sets its recovery actions. Each failing step shows an error
        /// and returns.
        /// </summary>
        private void btnInstallServer_Click(object sender, RoutedEventArgs e)
        {
            //// checa se os parâmetros de instalação são válidos
            if (!IsValidFileName(txbServerInstallPath.Text))
            {
                Error("O nome da pasta de instalação é inválido.");
            }
            else if (!txbServerInstallPath.Text.Contains(programFilesFolderX86) || txbServerInstallPath.Text.Trim('\\').ToLower() == programFilesFolderX86.Trim('\\').ToLower())
            {
                Error("É necessário que a pasta de instalação esteja dentro da pasta de aplicativos do windows: " + programFilesFolderX86 + @"\<Nome da pasta>");
            }
            else
            {
                if (isProgramRunning("NMServer"))
                {
                    var dr = Warning("Existem instâncias do Net Manager Server em execução.\r\nÉ recomendável que todas as instâncias sejam encerradas antes da instalação.", MessageBoxButton.OKCancel);
                    // Only a warning: the user may continue with OK even while server processes
                    // are running.
                    if (dr == MessageBoxResult.Cancel) return;
                }
                try
                {
                    // checa se os campos preenchidos são válidos
                    if (txbServiceName.Text == "" || txbDisplayName.Text == "")
                    {
                        Error("O nome do serviço e/ou nome de exibiçao não podem ser vazios");
                        return;
                    }
                    // The name check only covers rows currently in dtgServices, i.e. the last
                    // GetServices result. The stored name gets the "NManager" prefix, so "Site1"
                    // is compared as "NManagerSite1". That prefix also makes the new service match
                    // GetServices' NMANAGER filter.
                    foreach(var item in dtgServices.Items)
                    {
                        if((item as ServiceProp).Name == "NManager" + txbServiceName.Text)
                        {
                            Error("Já existe um serviço rodando com o mesmo nome. Troque o nome e tente novamente.");
                            return;
                        }
                        if ((item as ServiceProp).Display == txbDisplayName.Text)
                        {
                            Error("Já existe um serviço rodando com o mesmo nome de exibição. Troque o nome de exibição e tente novamente.");
                            return;
                        }
                    }


                    //// checa se o arquivo zip local ou remoto existe
                    string localZIPFile = @".\Setup\server.zip";
                    // Same lookup order as the client archive; an empty correctZIPFile means
                    // neither exists and ends the install with an error.
                    string remoteZIPFile = @".\server.zip";
                    string correctZIPFile = "";
                    if (File.Exists(localZIPFile))
                        correctZIPFile = localZIPFile;
                    else if (File.Exists(remoteZIPFile))
                        correctZIPFile = remoteZIPFile;

                    // extrai arquivo zip na pasta de instalalação
                    if (correctZIPFile != "")
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                        try
                        {
                            // Always overwriting also restores a fresh config template, which the
                            // placeholder replacement further down relies on.
                            Compression.ImprovedExtractToDirectory(correctZIPFile, txbServerInstallPath.Text, Compression.Overwrite.Always);
                        }
                        catch (Exception ex)
                        {
                            Error("Houve um erro no processo de descompressão dos dados. A instalação não pode continuar.", ex.Message);
                            return;
                        }

                        try
                        {
                            ///Checa se a pasta do banco de dados existe. Caso não exista, é criada.
                            if (!Directory.Exists(Path.GetDirectoryName(txbDBName.Text)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(txbDBName.Text));
                            }
                            // This fixed folder receives the migration script written below; it
                            // must exist before WriteAllText.
                            if (!Directory.Exists(@"c:\Lorrevio"))
                            {
                                Directory.CreateDirectory(@"c:\Lorrevio");
                            }

                            // Se o arquivo de banco de dados não existe, cria um arquivo novo a partir do existente.
                            if (!File.Exists(txbDBName.Text))
                            {
                                // The template database unpacked with the server is copied without
                                // overwrite, since the target is known to be absent.
                                File.Copy(txbServerInstallPath.Text.TrimEnd('\\') + @"\netmanager.db", txbDBName.Text, false);
                            }
                            else
                            {
                                if (chbReplaceDB.IsChecked == true)
                                {
                                    File.Copy(txbServerInstallPath.Text.TrimEnd('\\') + @"\netmanager.db", txbDBName.Text, true);
                                }
                                else if (chbUpdateDB.IsChecked == true)
                                {
                                    // verificar se a versão do banco de dados é compatível com a atual. Se true, atualiza tudo, senão move o existente e cria um aquivo novo a partir do existente.
                                    try
                                    {
                                        int columnCount;
                                        // The connection is opened only to read the schema; the
                                        // file is not changed here. The using block closes it also
                                        // when the read throws, so the catch below can rename the file.
                                        using (SQLiteConnection dbConnection = new SQLiteConnection("Data Source=" + txbDBName.Text + ";Version=3;PRAGMA synchronous=off;PRAGMA locking_mode=EXCLUSIVE;"))
                                        {
                                            dbConnection.Open();
                                            // GetSchema("Columns") returns one row per column across
                                            // all tables, so this counts every column in the database.
                                            // A count of 140 triggers migration, 150 (this version's
                                            // schema, as NMServer creates it and the template holds it)
                                            // keeps the file as it is, and any other count is thrown to
                                            // the catch below, which replaces the file.
                                            columnCount = dbConnection.GetSchema("Columns").Select().Count();
                                            dbConnection.Close();
                                        }
                                        if (columnCount == 140)//Versão com erros na migração da versão 9.10
                                        {
                                            string rootFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).TrimEnd('\\');
                                            string sqldiffPath = rootFolder + "\\utils\\sqldiff.exe";
                                            string sqlite3Path = rootFolder + "\\utils\\sqlite3.exe";
                                            // Two working copies: "<db>_<yyyyMMddHHmmss>.db" holds
                                            // the current data, and "<db>.new" is a fresh copy of
                                            // the template schema that will receive the data.
                                            string newDataBaseName = txbDBName.Text + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".db";
                                            string newDataBaseDestAux = txbDBName.Text + ".new";
                                            File.Copy(txbDBName.Text, newDataBaseName, true);
                                            File.Copy(txbServerInstallPath.Text.TrimEnd('\\') + @"\netmanager.db", newDataBaseDestAux, true);
                                            if (!File.Exists(sqldiffPath) || !File.Exists(sqlite3Path))
                                            {
                                                Error("Os programas para migração da base de dados não foram encontrados.\nO banco de dados anterior foi renomeado para: " + newDataBaseName + " e um novo banco foi criado.\n");
                                                // Returning here leaves the original database in
                                                // place, together with both working copies.
                                                return;
                                            }
                                            else
                                            {
                                                Info("Será iniciada a migração do banco de dados. Este processo pode demorar vários minutos.");
                                                string result;
                                                int dbExitCode;
                                                // sqldiff compares the template copy with the old
                                                // data and prints the SQL that would turn the former
                                                // into the latter. The limit is 3,600,000 ms, one
                                                // hour.
                                                CaptureConsoleAppOutput(sqldiffPath, " \"" + newDataBaseDestAux + "\" \"" + newDataBaseName + "\"", 3600000, out dbExitCode, out result);
                                                // Each match runs from "DROP TABLE" or "CREATE
                                                // TABLE" to the end of that line. Removing them
                                                // keeps the template's schema and applies only the
                                                // data statements.
                                                result = System.Text.RegularExpressions.Regex.Replace(result, "DROP TABLE(.*?)\\r?\\n", String.Empty);
                                                result = System.Text.RegularExpressions.Regex.Replace(result, "CREATE TABLE(.*?)\\r?\\n", String.Empty);
                                                result = "PRAGMA synchronous = OFF;\r\nPRAGMA page_size = 4096;\r\nPRAGMA cache_size = 16384;\r\nPRAGMA temp_store = MEMORY;\r\nPRAGMA journal_mode = OFF;\r\nPRAGMA locking_mode = EXCLUSIVE;\r\nBEGIN TRANSACTION;\r\n" + result + "\r\nEND TRANSACTION;";
                                                File.WriteAllText(@"c:\lorrevio\nmdbchanges.sql", result);
                                                // sqlite3 opens the template copy and runs the
                                                // script with .read. The script path uses forward
                                                // slashes because the shell treats backslashes
                                                // inside double-quoted arguments as escapes. The
                                                // limit is 7,200,000 ms, two hours.
                                                CaptureConsoleAppOutput(sqlite3Path, "\"" + newDataBaseDestAux + "\" \".read c:/lorrevio/nmdbchanges.sql\"", 7200000, out dbExitCode, out result);
                                                if (dbExitCode == 0)
                                                {
                                                    // On success the original is renamed to
                                                    // "<db>_<timestamp>.dbb" and the migrated copy takes
                                                    // its name, so the service config still points at
                                                    // the right file.
                                                    File.Move(txbDBName.Text, newDataBaseName + "b");
                                                    File.Move(newDataBaseDestAux, txbDBName.Text);
                                                }
                                                else
                                                {
                                                    // On failure the original is set aside the same way,
                                                    // and a fresh template is copied into its place.
                                                    File.Move(txbDBName.Text, newDataBaseName + "b");
                                                    File.Copy(txbServerInstallPath.Text.TrimEnd('\\') + @"\netmanager.db", txbDBName.Text, true);
                                                    Error("Houve um erro na migração do banco de dados. \nO banco de dados anterior foi renomeado para: " + newDataBaseName + " e um novo banco foi criado.\n");
                                                }
                                            }
                                        }
                                        else if (columnCount != 150)
                                        {
                                            throw (new Exception(""));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Reached for an unknown column count, an unreadable file,
                                        // or any error in the migration branch. The database is
                                        // renamed with a timestamp and replaced by a fresh
                                        // template copy, so the install can still continue.
                                        string newDataBaseName = txbDBName.Text + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".db";
                                        File.Move(txbDBName.Text, newDataBaseName);
                                        File.Copy(txbServerInstallPath.Text.TrimEnd('\\') + @"\netmanager.db", txbDBName.Text, false);
                                        Error("A versão do banco de dados encontrada não é conhecida ou ele estava corrompido. \nO banco foi renomeado para: " + newDataBaseName + " e um novo banco foi criado.\n", ex.Message);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Error("Houve um erro no processo de configuração do banco de dados. A instalação não pode continuar.", ex.Message);
                            return;
                        }


                        // modifica arquivo de configuração do servidor
                        string configPath = txbServerInstallPath.Text.TrimEnd('\\') + @"\NMServer.exe.config";
                        // Both files come from the archive. Their absence means the package is
                        // incomplete, and the service cannot be registered.
                        string appPath = txbServerInstallPath.Text.TrimEnd('\\') + @"\NMServer.exe";
                        if (!File.Exists(configPath))
                        {
                            Error("O arquivo de configuração não foi encontrado" + configPath);
                            return;
                        }
                        if (!File.Exists(appPath))
                        {
                            Error("O arquivo binário do servidor não foi encontrado" + appPath);
                            return;
                        }
                        var tx = File.ReadAllText(configPath);
                        // Placeholder text from the template is replaced by the service name, the
                        // display name, the database folder and the file name. The folder goes
                        // first. For example, the database D:\Data\site.db turns the
                        // defaultDirectory text into "D:\Data\" and then "netmanager.db" into
                        // "site.db".
                        tx = tx.Replace("NM Name Instance 1", "NManager" + txbServiceName.Text);
                        tx = tx.Replace("NM Display Instance 1", txbDisplayName.Text);
                        tx = tx.Replace(defaultDirectory, Path.GetDirectoryName(txbDBName.Text).TrimEnd('\\') + @"\");
                        tx = tx.Replace("netmanager.db", Path.GetFileName(txbDBName.Text));
                        File.WriteAllText(configPath, tx);

                        // instala serviço no sistema operacional
                        Diagnostics.Process installProc = Diagnostics.Process.Start(appPath, "--install");
                        installProc.WaitForExit();
                        int exitCode = installProc.ExitCode;

                        // verifica o resultado do comando de instalação
                        if (exitCode != 0)
                        {
                            Error("Houve um erro na instalação do serviço: " + appPath + "\r\nCódigo: " + exitCode);
                            return;
                        }
                        // The name must match the one written into the config above, "NManager"
                        // plus the entered name.
                        configServiceRestart("NManager" + txbServiceName.Text);
                        Mouse.OverrideCursor = null;
                    }
                    else
                    {
                        Error("O arquivo de instalação não foi encontrado");
                        return;
                    }
                }
                catch (Exception exc)
                {
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Erro extraindo arquivos: \n" + exc.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // An early return after the wait cursor was set still clears it and refreshes.
                    if (Mouse.OverrideCursor != null)
                    {
                        Mouse.OverrideCursor = null;
                        RefreshAllInfo(RefreshSources.server);
                    }
                }
                // Reached after success or after the outer catch, but not after the early returns
                // above.
                RefreshAllInfo(RefreshSources.server);

            }


        }

        /// <summary>
        /// The detail text goes on its own line; with the default empty detail only the message
        /// shows.
        /// </summary>
        private void Error(string msg, string ex = "")
        {
            MessageBox.Show(msg + "\r\n" + ex, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        private void Info(string msg)
        {
            MessageBox.Show(msg, "Informação", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Returns the clicked button so callers using OKCancel can stop on Cancel.
        /// </summary>
        private MessageBoxResult Warning(string msg, MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageBox.Show(msg, "Alerta", button, MessageBoxImage.Warning);
        }

        private void btnClientSelectFolderClick_Click(object sender, RoutedEventArgs e)
        {
            SelectFolder("NetManagerClient",txbClientInstallPath);
        }

        private void btnServerSelectFolderClick_Click(object sender, RoutedEventArgs e)
        {
            SelectFolder("NetManagerServer", txbServerInstallPath);
        }
        /// <summary>
        /// The chosen folder gets folderName appended. For example, picking "D:\Apps" yields
        /// "D:\Apps\NetManagerServer". Setting the text fires the path validation handlers.
        /// </summary>
        private void SelectFolder(string folderName, TextBox textBox)
        {
            var fd = new System.Windows.Forms.FolderBrowserDialog();
            fd.RootFolder = Environment.SpecialFolder.ProgramFilesX86;
            fd.SelectedPath = programFilesFolderX86;
            fd.ShowNewFolderButton = true;
            fd.Description = "Escolha o diretório para a instalação:";
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBox.Text = fd.SelectedPath + "\\" + folderName;

            }
        }

        /// <summary>
        /// Selects which side RefreshAllInfo reloads.
        /// </summary>
        enum RefreshSources {client, server, both }
        private void RefreshAllInfo(RefreshSources from)
        {
            if(from == RefreshSources.client || from == RefreshSources.both)
            {
                GetInstallations(dtgClients, "AlarmeMesh.exe");
                // The TextChanged handlers are called directly to recheck the "folder not empty"
                // label after files have been added or removed.
                txbClientInstallPath_TextChanged(null, null);
            }
            if (from == RefreshSources.server || from == RefreshSources.both)
            {
                GetServices();
                GetInstallations(dtgServers, "NMServer.exe");
                // For the server this also recomputes txbDBName from the install path, replacing
                // any name the user typed.
                txbServerInstallPath_TextChanged(null, null);
            }
        }

        private void txbClientInstallPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            FolderErrorCheck(txbClientInstallPath, lblClientFolderError);
        }

        /// <summary>
        /// Validates the server path and derives a default database file from it.
        /// </summary>
        private void txbServerInstallPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                FolderErrorCheck(txbServerInstallPath, lblServerFolderError);
                // Appending a backslash before GetDirectoryName makes it return the install folder
                // itself, whether or not the text already ended in a separator.
                var installPath = Path.GetDirectoryName(txbServerInstallPath.Text.TrimEnd(Path.DirectorySeparatorChar) + "\\");
                // The database goes into the fixed folder on the install path's drive and takes
                // the install folder's name. For example, "C:\Program Files
                // (x86)\Apps\NetManagerServer" gives "NetManagerServer.db" there on C:.
                var newDBFile = Path.GetPathRoot(installPath).TrimEnd('\\').TrimEnd(':') + @":\Lorrevio\Net Manager\" + Path.GetFileName(installPath) + ".db";
                if (IsValidFileName(newDBFile))
                {
                    txbDBName.Text = newDBFile;
                }
                else
                {
                    txbDBName.Text = "";
                }

            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// An existing file is only a notice: the install then follows the update or replace radio
        /// buttons instead of refusing.
        /// </summary>
        private void txbDBName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsValidFileName(txbDBName.Text))
                if(File.Exists(txbDBName.Text))
                    lblDBNameError.Content = "Já existe um arquivo com este nome.";
                else
                    lblDBNameError.Content = "";
            else
                lblDBNameError.Content = "Erro: Nome de arquivo inválido!";

        }

        /// <summary>
        /// Accepts a path only if it starts with an existing logical drive (checked
        /// case-insensitively) and has a non-empty remainder. No part may contain a character that
        /// is invalid in file names, apart from the slashes. The last segment must be non-empty
        /// too. Examples: "C:\" fails because nothing follows the drive, "C:\Apps\" fails because
        /// its last segment is empty, "Q:\x" fails when there is no Q drive, and "C:\Apps\Srv"
        /// passes.
        /// </summary>
        private bool IsValidFileName(string filePath)
        {
            // obtém os drives do sistema
            string[] allDrives = Environment.GetLogicalDrives();

            // limpa invalidos
            string invalidChars = Regex.Replace(new string(Path.GetInvalidFileNameChars()), @"[\\/]", "");

            // encontra uma base para o drive
            string driveroot = allDrives.FirstOrDefault(d => filePath.ToLower().StartsWith(d.ToLower()));
            if (driveroot != null)
            {
                // Pegar o resto do caminho após o drive
                string main = filePath.Substring(driveroot.Length);

                // checa se o caminho está vazio e se não possui caracteres inválidos
                if (0 < main.Length && main.IndexOfAny(invalidChars.ToCharArray()) == -1)
                {
                    // evita a concatenação errada do caminho do arquivo
                    if (Path.Combine(driveroot, main) != driveroot)
                    {
                        // checa se o nome do arquivo não está vazio e se não possui caracteres inválidos
                        string file = Path.GetFileName(filePath);
                        if (file.Length != 0 && file.IndexOfAny(invalidChars.ToCharArray()) == -1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the label under an install path box: invalid name, non-empty existing folder, or
        /// nothing.
        /// </summary>
        private void FolderErrorCheck(TextBox txtBox, Label label)
        {
            // Typing exactly "EnableDBMigrationTab" into either install path box reveals the
            // collapsed database tab.
            if (txtBox.Text == "EnableDBMigrationTab")
                TabDB.Visibility = Visibility.Visible;

            try
            {
                if (label != null)
                {
                    if (!IsValidFileName(txtBox.Text))
                    {
                        label.Content = "O nome da pasta é inválido.";
                    }
                    else if (Directory.Exists(txtBox.Text) && Directory.EnumerateFiles(txtBox.Text).Count() > 0)
                    {
                        label.Content = "A pasta não está vazia, os arquivos serão substituídos.";
                    }
                    else
                    {
                        label.Content = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while checking, such as a folder that cannot be listed, just clear the
                // message.
                label.Content = "";
            }
        }

        /// <summary>
        /// Registers an up/down editor for double properties; the same CustomEditor instance is
        /// added to both grids. Then everything is refreshed before the window is shown. The
        /// refresh runs on the UI thread, so the loading window stays up for the whole first scan.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CustomEditor itemEditor = new CustomEditor
            {
                HasPropertyType = true,
                PropertyType = typeof(double),
                Editor = new UpDownEditor()
            };

            pgrClientConfig1.CustomEditorCollection.Add(itemEditor);
            pgrClientConfig1.RefreshPropertygrid();

            pgrServerConfig1.CustomEditorCollection.Add(itemEditor);
            pgrServerConfig1.RefreshPropertygrid();
            RefreshAllInfo(RefreshSources.both);
            Visibility = Visibility.Visible;
            loadingWindow.Close();

        }



        /// <summary>
        /// Rebuilds the settings' server list from the editable grid and saves it to
        /// clientConfigFile.
        /// </summary>
        private void btnSaveClientSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                clientSystemSettings.ServerInfoCollection.Clear();
                foreach (var server in dtgClientVisibleServers.ItemsSource)
                {
                    var servers = dtgClientVisibleServers.ItemsSource as ObservableCollection<ServerInfo>;
                    // A name found more than once gets "_" appended until no other row has it.
                    // For three rows named "A", the first becomes "A_", the second "A__" (since
                    // "A_" is then taken) and the third stays "A".
                    while (servers.Count(x => x.Name == (server as ServerInfo).Name) > 1) (server as ServerInfo).Name = (server as ServerInfo).Name + "_";
                    clientSystemSettings.ServerInfoCollection.Add(server as ServerInfo);
                }
                // Refresh shows any renamed entries in the grid.
                dtgClientVisibleServers.Items.Refresh();
                clientSystemSettings.Save(clientConfigFile);
                MessageBox.Show("Configurações salvas com sucesso", "Informação", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Erro salvando arquivo de configuração\r\n" + exc.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves to the config of the last selected server; without a loaded selection the save
        /// throws and the error box is shown.
        /// </summary>
        private void btnSaveServerConfig_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                serverSystemSettings.Save(serverConfigFile);
                MessageBox.Show("Configurações salvas com sucesso", "Informação", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Erro salvando arquivo de configuração\r\n" + exc.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Start sends the request without waiting, so the refreshed list may still show the
        /// service as starting.
        /// </summary>
        private void btnServiceRun_Click(object sender, RoutedEventArgs e)
        {
            if (dtgServices.SelectedIndex != -1)
            {
                try
                {
                    (dtgServices.SelectedItem as ServiceProp).Service.Start();
                    string serviceName = (dtgServices.SelectedItem as ServiceProp).Service.ServiceName;
                    Info("O Serviço \"" + serviceName + "\" será iniciado");
                    GetServices();
                }
                catch (Exception ex)
                {
                    Error("Não foi possível iniciar o serviço", ex.Message);
                }
            }
        }

        /// <summary>
        /// Like Start, Stop only sends the request; the refreshed grid may still show the service
        /// as stopping.
        /// </summary>
        private void btnServiceStop_Click(object sender, RoutedEventArgs e)
        {
            if (dtgServices.SelectedIndex != -1)
            {
                try
                {
                    (dtgServices.SelectedItem as ServiceProp).Service.Stop();
                    string serviceName = (dtgServices.SelectedItem as ServiceProp).Service.ServiceName;
                    Info("O Serviço \"" + serviceName + "\" será parado");
                    GetServices();
                }
                catch (Exception ex)
                {
                    Error("Não foi possível parar o serviço", ex.Message);
                }
            }
        }

        /// <summary>
        /// Unregisters the selected service by running its executable with --uninstall. The quotes
        /// around the WMI path are removed first. The service must be stopped. A null sender marks
        /// a call from btnServerUninstall_Click, which does its own refresh.
        /// </summary>
        private void btnServiceUninstall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dtgServices.SelectedIndex != -1)
                {
                    string serviceName = (dtgServices.SelectedItem as ServiceProp).Name;
                    string message = "";
                    if (!isServiceStopped(serviceName, out message))
                    {
                        Error(message);
                        return;
                    }
                    string appPath = (dtgServices.SelectedItem as ServiceProp).Path.Trim('"');
                    Diagnostics.Process uninstallProc = Diagnostics.Process.Start(appPath, "--uninstall");
                    uninstallProc.WaitForExit();
                    int exitCode = uninstallProc.ExitCode;
                    if (exitCode != 0)
                    {
                        Error("Houve um erro na desinstalação do serviço: " + appPath + "\r\nCódigo: " + exitCode);
                        return;
                    }
                    if (sender != null)
                        RefreshAllInfo(RefreshSources.server);
                }
                else if (dtgServices.Items.Count == 0)
                    Error("Não existem serviços a serem desinstalados");
                else
                    Error("Selecione o serviço a ser desinstalado");
            }
            catch (Exception ex)
            {
                Error("Houve um erro ao tentar remover o serviço: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true only if a service with that exact name exists and its status is Stopped;
        /// otherwise message holds the reason to show.
        /// </summary>
        private bool isServiceStopped(string name, out string message)
        {
            var service = ServiceController.GetServices().Where(x => x.ServiceName == name).FirstOrDefault();
            if (service == null)
            {
                message = "Não foi possível localizar o serviço.";
                return false;
            }
            using (ManagementObject obj = new ManagementObject("Win32_Service.Name='" + name + "'"))
            {
                obj.Get();
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    message = "O serviço precisa ser parado antes de ser removido.";
                    return false;
                }
            }
            message = "";
            return true;
        }

        /// <summary>
        /// Removes a server installation folder. A selected service must be stopped, and it is
        /// unregistered first. The service list is then reloaded, and the folder is kept if any
        /// listed service still runs from it. The finally block refreshes in every case.
        /// </summary>
        private void btnServerUninstall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dtgServers.SelectedIndex != -1)
                {
                    string installPath = Path.GetDirectoryName(((KeyValuePair<string, string>)dtgServers.SelectedItem).Value);
                    if (dtgServices.SelectedIndex != -1)
                    {
                        string serviceName = (dtgServices.SelectedItem as ServiceProp).Name;
                        string message = "";
                        if (!isServiceStopped(serviceName, out message))
                        {
                            Error(message);
                            return;
                        }
                        Info("O serviço correspondente será desinstalado");
                        btnServiceUninstall_Click(null, null);
                    }
                    try
                    {
                        GetServices();
                        // Registration can linger after --uninstall returns. Any service whose
                        // binary sits in this folder stops the deletion, even one that was not
                        // selected.
                        foreach (var item in dtgServices.Items)
                        {
                            if (Path.GetDirectoryName((item as ServiceProp).Path.Trim('"')) == installPath)
                            {
                                Error("Houve um erro ao desinstalar o serviço. Talvez o sistema operacional ainda esteja trabalhando no registro do seviço. Aguarde e tente novamente.");
                                return;
                            }
                        }
                        // Deselecting first clears the panels and the loaded config before the
                        // files disappear.
                        dtgServers.SelectedIndex = -1;
                        Directory.Delete(installPath, true);
                    }
                    catch (Exception ex)
                    {
                        Error("Houve um erro ao remover a pasta", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Error("Houve um erro ao desintalar o servidor: ", ex.Message);
            }
            finally
            {
                RefreshAllInfo(RefreshSources.server);
            }
        }

        private void btnCallServices_Click(object sender, RoutedEventArgs e)
        {
            Diagnostics.Process p = new Diagnostics.Process();
            p.StartInfo.FileName = "services.msc";
            // Opens the Services console through the shell, which handles the .msc file.
            p.Start();
        }

        /// <summary>
        /// Deletes the selected client folder, then any shortcuts that point at its executable.
        /// Shortcuts are only removed if the folder delete succeeded. The shared config in
        /// defaultDirectory is not touched.
        /// </summary>
        private void btnClientUninstall_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            if (dtgClients.SelectedIndex != -1)
            {
                string binaryPath = ((KeyValuePair<string, string>)dtgClients.SelectedItem).Value;
                string installPath = Path.GetDirectoryName(binaryPath);
                try
                {
                    Directory.Delete(installPath, true);
                    RemoveShortCut(binaryPath);
                }
                catch (Exception ex)
                {
                    Error("Houve um erro ao remover a pasta", ex.Message);
                }
            }
            Mouse.OverrideCursor = null;
            RefreshAllInfo(RefreshSources.client);
        }

        /// <summary>
        /// Only the top level of the current user's Desktop and Start Menu is searched. A shortcut
        /// is deleted when its target equals targetFile exactly, as a case-sensitive string.
        /// </summary>
        private void RemoveShortCut(string targetFile)
        {
            var desktopFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            var startMenuFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu);
            foreach (var f in Directory.GetFiles(desktopFolder, "*.lnk"))
            {
                if (GetShortcutTargetFile(f) == targetFile)
                {
                    File.Delete(f);
                }
            }
            foreach (var f in Directory.GetFiles(startMenuFolder, "*.lnk"))
            {
                if (GetShortcutTargetFile(f) == targetFile)
                {
                    File.Delete(f);
                }
            }

        }
        /// <summary>
        /// The WSH CreateShortcut call opens an existing .lnk to read its target; for a missing
        /// file an empty string is returned, which never equals a real path.
        /// </summary>
        public string GetShortcutTargetFile(string linkPathName)
        {
            if (File.Exists(linkPathName))
            {
                var shell = new IWshRuntimeLibrary.WshShell();
                var link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(linkPathName);
                return link.TargetPath;
            }
            else
                return "";
        }

        /// <summary>
        /// Selecting the tab redraws the grid so hidden and shown properties are up to date.
        /// </summary>
        private void RefreshServerPGR(object sender, RoutedEventArgs e)
        {
            pgrServerConfig1.RefreshPropertygrid();
        }
        private void RefreshClientPGR(object sender, RoutedEventArgs e)
        {
            pgrClientConfig1.RefreshPropertygrid();
        }

        private void btnSelectDBOriginFolder_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".db";
            dlg.Filter = "Arquivos de banco de dados (.db)|*.db";
            dlg.Title = "Escolha o diretório do banco de dados de origem:";
            // With CheckFileExists false, a file name that does not exist yet can be entered.
            dlg.CheckFileExists = false;
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == true)
                txbDBOrigin.Text = dlg.FileName;
        }

        private void btnSelectDBDestinyFolder_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".db";
            dlg.Filter = "Arquivos de banco de dados (.db)|*.db";
            dlg.Title = "Escolha o diretório do banco de dados de origem:";
            dlg.CheckFileExists = false;
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == true)
                txbDBDestiny.Text = dlg.FileName;
        }

        /// <summary>
        /// Runs the same diff, strip and wrap steps as the server migration, on the two chosen
        /// files. The diff turns the destination into the origin and is applied to the destination.
        /// The exit codes and output are not checked, and no message is shown.
        /// </summary>
        private void btnDBConvert_Click(object sender, RoutedEventArgs e)
        {
            var rootFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).TrimEnd('\\');
            var sqldiffPath = rootFolder + @"\utils\sqldiff.exe";
            string result;
            int exitCode;
            // The limit is 600,000 ms (ten minutes). The destination is passed first, so the
            // generated SQL adds the origin's data to it.
            CaptureConsoleAppOutput(sqldiffPath, " \"" + txbDBDestiny.Text + "\" \"" + txbDBOrigin.Text + "\"", 600000, out exitCode, out result);

            result = System.Text.RegularExpressions.Regex.Replace(result, "DROP TABLE(.*?)\\r?\\n", string.Empty);
            result = System.Text.RegularExpressions.Regex.Replace(result, "CREATE TABLE(.*?)\\r?\\n", string.Empty);
            result = "PRAGMA synchronous = OFF;\r\nPRAGMA page_size = 4096;\r\nPRAGMA cache_size = 16384;\r\nPRAGMA temp_store = MEMORY;\r\nPRAGMA journal_mode = OFF;\r\nPRAGMA locking_mode = EXCLUSIVE;\r\nBEGIN TRANSACTION;\r\n" + result + "\r\nEND TRANSACTION;";
            // The script is written next to the setup executable, and the .read argument below
            // points at it.
            File.WriteAllText(rootFolder + @"\nmdbchanges.sql", result);

            var sqlite3Path = rootFolder + @"\utils\sqlite3.exe";
            // The limit is 3,600,000 ms (one hour). Any quotes are stripped from the destination
            // path, and the script path uses forward slashes inside the quoted .read command.
            CaptureConsoleAppOutput(sqlite3Path, "\"" + txbDBDestiny.Text.Replace("\"", "") + "\" \".read " + rootFolder.Replace('\\', '/') + "/nmdbchanges.sql\"", 3600000, out exitCode, out result);
        }


        /// <summary>
        /// Runs a console program without a window and returns its whole standard output and its
        /// exit code. The exit code is -1 if the process has not ended within timeoutMilliseconds.
        /// </summary>
        private void CaptureConsoleAppOutput(string exeName, string arguments, int timeoutMilliseconds, out int exitCode, out string output)
        {
            using (Diagnostics.Process p = new Diagnostics.Process())
            {
                p.StartInfo.FileName = exeName;
                p.StartInfo.Arguments = arguments;
                // Redirecting output requires UseShellExecute to be false.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();

                // ReadToEnd returns only once the program closes its output, so the output is
                // complete before the timed wait starts.
                output = p.StandardOutput.ReadToEnd();

                bool exited = p.WaitForExit(timeoutMilliseconds);

                if (exited)
                {
                    exitCode = p.ExitCode;
                }
                else
                {
                    exitCode = -1;
                    
                }
            }
        }
    }

}
