/*
 * Maps one custom section of an application's .config file onto typed settings groups: controller,
 * cloud, server, map, new radios, pin status, pin sizes, database cleanup, backup and log files.
 * Open picks the file from a path, creates the section on disk when it is absent, and caches the
 * result in a static field that later calls return. Save reopens the file, copies each settings
 * group from the calling instance into that file's section and writes it back. Many getters and
 * setters enforce limits on read and write, such as floors, caps, fallbacks and masking. The cloud
 * password is stored encrypted and shown only as bullet characters.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Xml;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace Common
{
    /// <summary>
    /// Root configuration section, read and written under the fixed name "SystemConfigSection".
    /// Each public property is one child element stored through the base indexer under its own key.
    /// The same key string is used in Open, Save and the attributes, so renaming one without the
    /// others splits the data.
    /// </summary>
    public class SystemConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Last config file path handed to OpenMappedExeConfiguration by Open or Save. It is only
        /// set on the mapped-file branches, so after an OpenExeConfiguration branch it keeps
        /// whatever path came before.
        /// </summary>
        private static string spath;

        /// <summary>
        /// Opens the configuration that belongs to the entry assembly's own executable. The cache
        /// is not forced to reload, so after the first successful load this returns the cached
        /// section.
        /// </summary>
        public static SystemConfigSection Open()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            return Open(assembly.Location, false);
        }

        /// <summary>
        /// Process-wide cache shared by all Open calls. Once set, it is returned for any path until
        /// forceFullLoad is passed or a load fails.
        /// </summary>
        private static SystemConfigSection instance = null;



        /// <summary>
        /// Loads the section only when nothing is cached or forceFullLoad is true. Otherwise the
        /// path is ignored and the cached instance comes back, so opening a second file needs
        /// forceFullLoad. Returns null on any failure.
        /// </summary>
        public static SystemConfigSection Open(string path, bool forceFullLoad = false)
        {
            try
            {
                if (instance == null || forceFullLoad)
                {
                    System.Configuration.Configuration configuration;
                    // A path containing this executable name is redirected to the client config
                    // file path held in Utils, whatever the rest of the path says.
                    if (path.Contains("AlarmeMesh.exe"))
                    {
                        spath = Utils.clientConfigFile;
                        var configFileMap = new ExeConfigurationFileMap();
                        configFileMap.ExeConfigFilename = spath;
                        configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                    }
                    else
                    {
                        // The extension check is case-sensitive, so a path ending in ".CONFIG"
                        // falls to the OpenExeConfiguration branch. That branch treats the path as
                        // an executable and looks for a config file next to it.
                        if (Path.GetExtension(path) == ".config")
                        {
                            spath = path;
                            var configFileMap = new ExeConfigurationFileMap();
                            configFileMap.ExeConfigFilename = spath;
                            configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                        }
                        else
                        {
                            configuration = ConfigurationManager.OpenExeConfiguration(path);
                        }
                    }
                    // When the file has no such section, a default one is added and saved at once.
                    // The first Open therefore writes to disk, and the file must be writable.
                    if (configuration.Sections["SystemConfigSection"] == null)
                    {
                        instance = new SystemConfigSection();
                        configuration.Sections.Add("SystemConfigSection", instance);
                        configuration.Save();
                    }
                    else
                    {
                        instance = (SystemConfigSection)configuration.Sections["SystemConfigSection"];
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the cache cleared, so callers get null and the next Open
                // tries the load again instead of reusing a stale object.
                Logs.AppEventSource.Log.ConfigFileError("SystemConfigSection Open" + ex.Message);
                instance = null;
            }
            return instance;
        }

        /// <summary>
        /// Deep-copies the section by writing it out as XML in Full mode, so default values are
        /// included, and reading that XML into a new, unattached instance. Changes to the copy do
        /// not touch this section or its file until the copy's Save is called.
        /// </summary>
        public SystemConfigSection Copy()
        {
            var s = new SystemConfigSection();

            string sTXT = SerializeSection(this, "SystemConfigSection", ConfigurationSaveMode.Full);
            XmlReader reader = new XmlTextReader(new StringReader(sTXT));
            s.DeserializeSection(reader);

            return s;
        }

        /// <summary>
        /// Saves to the configuration of the entry assembly's executable. It does not use the path
        /// the section was opened from.
        /// </summary>
        public void Save()
        {
                Assembly assembly = Assembly.GetEntryAssembly();
                Save(assembly.Location);
        }

        /// <summary>
        /// Reopens the file fresh rather than saving the object Open returned, so this works on
        /// copies and on Default too. The file's section is found, or added if missing, each child
        /// group is assigned from this instance, and the whole file is written.
        /// </summary>
        public void Save(string path)
        {
            System.Configuration.Configuration configuration;
            if (Path.GetExtension(path) == ".config")
            {
                spath = path;
                var configFileMap = new ExeConfigurationFileMap();
                configFileMap.ExeConfigFilename = spath;
                configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
            }
            else
            {
                configuration = ConfigurationManager.OpenExeConfiguration(path);
            }
            SystemConfigSection cfg = (SystemConfigSection)configuration.Sections["SystemConfigSection"];
            if (cfg == null)
            {
                cfg = new SystemConfigSection();
                configuration.Sections.Add("SystemConfigSection", cfg);
            }
            // Each group is copied one at a time. A new settings property must also be added to
            // this list, or Save leaves it unchanged in the file.
            cfg.LogFileSettingsCli = this.LogFileSettingsCli;
            cfg.LogFileSettingsSrv = this.LogFileSettingsSrv;
            cfg.MapSettings = this.MapSettings;
            cfg.NewRadioSettings = this.NewRadioSettings;
            cfg.PinStatusConfig = this.PinStatusConfig;
            cfg.PinSizesOffset = this.PinSizesOffset;

            // Clamps the caller's own DBCleanup before copying, so Save also changes this
            // instance. Example: Event 12 becomes 7, and RSSI 120 becomes 90. Values below the
            // caps, including negatives, are kept.
            if (this.DBCleanup.Event > 7)
                this.DBCleanup.Event = 7;
            if (this.DBCleanup.RSSI > 90)
                this.DBCleanup.RSSI = 90;
            if (this.DBCleanup.Noise > 90)
                this.DBCleanup.Noise = 90;

            cfg.DBCleanup = this.DBCleanup;
            cfg.AutomaticBackup = this.AutomaticBackup;
            cfg.ServerSettings = this.ServerSettings;
            cfg.ControllerSettings = this.ControllerSettings;
            cfg.ServerInfoCollection = this.ServerInfoCollection;
            cfg.NetManagerCloudSettings = this.NetManagerCloudSettings;
            // Full mode writes every property, defaults included, not only the ones changed from
            // their default.
            configuration.Save(ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Shared instance built with the parameterless constructor and tied to no file, so its
        /// values are the property defaults. Changes to it are kept only by calling its Save.
        /// </summary>
        public static SystemConfigSection Default
        {
            get
            {
                return defaultInstance;
            }
        }

        private static readonly SystemConfigSection defaultInstance = new SystemConfigSection();

        /// <summary>
        /// Collection of entries handled with add, clear and remove child tags.
        /// </summary>
        [ConfigurationProperty("ServerInfoCollection", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(Common.ServerInfoCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public ServerInfoCollection ServerInfoCollection
        {
            get { return (ServerInfoCollection)base["ServerInfoCollection"]; }
            set { base["ServerInfoCollection"] = value; }
        }

        /// <summary>
        /// Both accessors pin ExceptionList to one fixed string and raise AutomInterMessageInterval
        /// to at least 45000, changing the stored element as a side effect. Even a plain read
        /// leaves the element modified.
        /// </summary>
        [ConfigurationProperty("ControllerSettings")]
        [DisplayName("Configurações da controladora")]
        [Category("Server")]
        [ReadOnly(true)]
        public ControllerSettings ControllerSettings
        {
            get
            {
                ControllerSettings c = ((ControllerSettings)(this["ControllerSettings"]));
                c.ExceptionList = "06:00-12:00,12:01-23:59";
                if (c.AutomInterMessageInterval < 45000)
                    c.AutomInterMessageInterval = 45000;

                return c;
            }
            set
            {
                if (value.AutomInterMessageInterval < 45000)
                    value.AutomInterMessageInterval = 45000;
                value.ExceptionList = "06:00-12:00,12:01-23:59";
                this["ControllerSettings"] = value;
            }
        }

        [ConfigurationProperty("NetManagerCloudSettings")]
        [DisplayName("Configurações do Cloud")]
        [Category("Server")]
        [ReadOnly(true)]
        public NetManagerCloudSettings NetManagerCloudSettings
        {
            get { return ((NetManagerCloudSettings)(this["NetManagerCloudSettings"])); }
            set { this["NetManagerCloudSettings"] = value; }
        }

        [ConfigurationProperty("ServerSettings")]
        [DisplayName("Configurações do servidor")]
        [Category("Server")]
        [ReadOnly(true)]
        public ServerSettings ServerSettings
        {
            get { return ((ServerSettings)(this["ServerSettings"])); }
            set { this["ServerSettings"] = value; }
        }

        [ConfigurationProperty("MapSettings")]
        [DisplayName("Configurações de mapa")]
        [Category("Client")]
        [ReadOnly(true)]
        public MapSettings MapSettings
        {
            get { return ((MapSettings)(this["MapSettings"])); }
            set { this["MapSettings"] = value; }
        }

        [ConfigurationProperty("NewRadioSettings")]
        [DisplayName("Novos rádios")]
        [Category("Server")]
        [ReadOnly(true)]
        public NewRadioSettings NewRadioSettings
        {
            get { return ((NewRadioSettings)(this["NewRadioSettings"])); }
            set { this["NewRadioSettings"] = value; }
        }

        [ConfigurationProperty("PinStatusConfig")]
        [DisplayName("Configurações de status")]
        [Category("Server")]
        [ReadOnly(true)]
        public PinStatusConfig PinStatusConfig
        {
            get { return ((PinStatusConfig)(this["PinStatusConfig"])); }
            set { this["PinStatusConfig"] = value; }
        }

        [ConfigurationProperty("PinSizesOffset")]
        [DisplayName("Configuração dos pins")]
        [Category("Client")]
        [ReadOnly(true)]
        public PinSizesOffset PinSizesOffset
        {
            get { return ((PinSizesOffset)(this["PinSizesOffset"])); }
            set { this["PinSizesOffset"] = value; }
        }

        /// <summary>
        /// Cleanup retention limits are applied on read and on write: Event is capped at 7, and
        /// RSSI and Noise at 90. Example: a file value of Noise 200 reads back as 90 and also
        /// changes the in-memory element, though not the file until Save.
        /// </summary>
        [ConfigurationProperty("DBCleanup")]
        [DisplayName("Limpeza de BD (dias a preservar)")]
        [Category("Server")]
        [ReadOnly(true)]
        public DBCleanup DBCleanup
        {
            get {

                DBCleanup c = (DBCleanup)(this["DBCleanup"]);
                if (c.Event > 7)
                    c.Event = 7;
                if (c.RSSI > 90)
                    c.RSSI = 90;
                if (c.Noise > 90)
                    c.Noise = 90;
                return c;
                
            }
            set {
                if (value.Event > 7)
                    value.Event = 7;
                if (value.RSSI > 90)
                    value.RSSI = 90;
                if (value.Noise > 90)
                    value.Noise = 90;

                this["DBCleanup"] = value; }
        }

        [ConfigurationProperty("AutomaticBackup")]
        [DisplayName("Backup de banco de dados")]
        [Category("Server")]
        [ReadOnly(true)]
        public AutomaticBackup AutomaticBackup
        {
            get { return ((AutomaticBackup)(this["AutomaticBackup"])); }
            set { this["AutomaticBackup"] = value; }
        }

        [ConfigurationProperty("LogFileSettingsCli")]
        [DisplayName("Arquivos de Log")]
        [Category("Client")]
        [ReadOnly(true)]
        public LogFileSettingsCli LogFileSettingsCli
        {
            get { return ((LogFileSettingsCli)(this["LogFileSettingsCli"])); }
            set { this["LogFileSettingsCli"] = value; }
        }

        [ConfigurationProperty("LogFileSettingsSrv")]
        [DisplayName("Arquivos de Log")]
        [Category("Server")]
        [ReadOnly(true)]
        public LogFileSettingsSrv LogFileSettingsSrv
        {
            get { return ((LogFileSettingsSrv)(this["LogFileSettingsSrv"])); }
            set { this["LogFileSettingsSrv"] = value; }
        }
    }
    /// <summary>
    /// Client-side log file names, stored as plain strings with no checks.
    /// </summary>
    public class LogFileSettingsCli : ConfigurationElement
    {
        [ConfigurationProperty("LogFileNameMesh")]
        [DisplayName("Log de Comunicação:")]
        public string LogFileNameMesh
        {
            get { return ((string)(this["LogFileNameMesh"])); }
            set { this["LogFileNameMesh"] = value; }
        }

        [ConfigurationProperty("LogFileNameApp")]
        [DisplayName("Log de Sistema:")]
        public string LogFileNameApp
        {
            get { return ((string)(this["LogFileNameApp"])); }
            set { this["LogFileNameApp"] = value; }
        }
    }

    /// <summary>
    /// Server-side log file names, including one for the master radio.
    /// </summary>
    public class LogFileSettingsSrv : ConfigurationElement
    {
        [ConfigurationProperty("LogFileNameMesh")]
        [DisplayName("Log de Comunicação:")]
        public string LogFileNameMesh
        {
            get { return ((string)(this["LogFileNameMesh"])); }
            set { this["LogFileNameMesh"] = value; }
        }

        [ConfigurationProperty("LogFileNameApp")]
        [DisplayName("Log de Sistema:")]
        public string LogFileNameApp
        {
            get { return ((string)(this["LogFileNameApp"])); }
            set { this["LogFileNameApp"] = value; }
        }

        [ConfigurationProperty("LogFileNameMaster")]
        [DisplayName("Log de Rádio Mestre:")]
        public string LogFileNameMaster
        {
            get { return ((string)(this["LogFileNameMaster"])); }
            set { this["LogFileNameMaster"] = value; }
        }
    }

    /// <summary>
    /// Settings for the controller connection and automation. Flags are stored as "1" or "0"
    /// strings behind private properties, and public bool wrappers convert them.
    /// </summary>
    public class ControllerSettings : ConfigurationElement
    {
        [ConfigurationProperty("Address")]
        [DisplayName("Endereço:")]
        public string Address
        {
            get { return ((string)(this["Address"])); }
            set { this["Address"] = value; }
        }
        /// <summary>
        /// The stored text is returned only if it parses as an int; otherwise "8080" is returned.
        /// Example: "abc" or a missing value gives "8080", while "-5" passes, because the range is
        /// not checked. The setter stores anything as given.
        /// </summary>
        [ConfigurationProperty("Port")]
        [DisplayName("Porta NetManager:")]
        public string Port
        {
            get
            {
                int porta;
                if (int.TryParse((string)this["Port"], out porta))
                    return (string)(this["Port"]);
                else
                    return "8080";
            }
            set { this["Port"] = value; }
        }
        /// <summary>
        /// Same fallback rule as Port: text that does not parse as an int reads as "8080".
        /// </summary>
        [ConfigurationProperty("PortHttp")]
        [DisplayName("Porta Http da controladora:")]
        public string PortHttp
        {
            get
            {
                int porta;
                if (int.TryParse((string)this["PortHttp"], out porta))
                    return (string)(this["PortHttp"]);
                else
                    return "8080";
            }
            set { this["PortHttp"] = value; }
        }
        /// <summary>
        /// Floor of 45000 on both sides: the setter raises smaller values before storing, and the
        /// getter returns 45000 for any stored value not above it. Example: setting 30000 stores
        /// 45000, and a file value of 10000 reads as 45000.
        /// </summary>
        [ConfigurationProperty("AutomInterMessageInterval", DefaultValue = "45000", IsRequired = false)]
        [DisplayName("Intervalo msg automação:")]
        public int AutomInterMessageInterval
        {
            get
            {
                if (((int)(this["AutomInterMessageInterval"])) > 45000)
                    return ((int)(this["AutomInterMessageInterval"]));
                return 45000;
            }
            set
            {
                if (value < 45000)
                    value = 45000;
                this["AutomInterMessageInterval"] = value;
            }
        }
        /// <summary>
        /// Raw string behind AutomRSSI. The same string-to-bool pattern is used for Noise,
        /// Diagnostic, RemoteRead and Enabled.
        /// </summary>
        [ConfigurationProperty("AutomRSSI", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Consulta RSSI:")]
        private string pAutomRSSI
        {
            get { return ((string)(this["AutomRSSI"])); }
            set { this["AutomRSSI"] = value; }
        }
        /// <summary>
        /// True only when the stored text is exactly "1". "true", "01", null or any other text
        /// reads as false. Assigning writes "1" or "0".
        /// </summary>
        public bool AutomRSSI
        {
            get
            {
                if (pAutomRSSI == "1")
                    return true;
                else
                    return false;
            }
            set { pAutomRSSI = value ? "1" : "0"; }
        }
        [ConfigurationProperty("AutomNoise", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Consulta Ruído:")]
        private string pAutomNoise
        {
            get { return ((string)(this["AutomNoise"])); }
            set { this["AutomNoise"] = value; }
        }
        /// <summary>
        /// Same "1"-only rule as AutomRSSI.
        /// </summary>
        public bool AutomNoise
        {
            get
            {
                if (pAutomNoise == "1")
                    return true;
                else
                    return false;
            }
            set { pAutomNoise = value ? "1" : "0"; }
        }
        [ConfigurationProperty("AutomDiagnostic", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Consulta Diagnóstico:")]
        private string pAutomDiagnostic
        {
            get { return ((string)(this["AutomDiagnostic"])); }
            set { this["AutomDiagnostic"] = value; }
        }
        /// <summary>
        /// Same "1"-only rule as AutomRSSI.
        /// </summary>
        public bool AutomDiagnostic
        {
            get
            {
                if (pAutomDiagnostic == "1")
                    return true;
                else
                    return false;
            }
            set { pAutomDiagnostic = value ? "1" : "0"; }
        }
        [ConfigurationProperty("AutomRemoteRead", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Consulta Leitura Remota:")]
        private string pAutomRemoteRead
        {
            get { return ((string)(this["AutomRemoteRead"])); }
            set { this["AutomRemoteRead"] = value; }
        }
        /// <summary>
        /// Same "1"-only rule as AutomRSSI.
        /// </summary>
        public bool AutomRemoteRead
        {
            get
            {
                if (pAutomRemoteRead == "1")
                    return true;
                else
                    return false;
            }
            set { pAutomRemoteRead = value ? "1" : "0"; }
        }
        [ConfigurationProperty("AutomEnabled", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Automação Habilitada:")]
        private string pAutomEnabled
        {
            get { return ((string)(this["AutomEnabled"])); }
            set { this["AutomEnabled"] = value; }
        }
        /// <summary>
        /// Same "1"-only rule as AutomRSSI.
        /// </summary>
        public bool AutomEnabled
        {
            get
            {
                if (pAutomEnabled == "1")
                    return true;
                else
                    return false;
            }
            set { pAutomEnabled = value ? "1" : "0"; }
        }
        /// <summary>
        /// The value is fixed: the setter discards what it is given and stores the constant, and
        /// the getter rewrites the constant into the element before returning it. Whatever the file
        /// holds, callers always see the same string.
        /// </summary>
        [ConfigurationProperty("ExceptionList", DefaultValue = "06:00-12:00,12:01-23:59", IsRequired = false)]
        [DisplayName("Horário desligado:")]
        public string ExceptionList
        {
            get
            {
                this["ExceptionList"] = "06:00-12:00,12:01-23:59";
                return "06:00-12:00,12:01-23:59";
            }
            set
            {
                value = "06:00-12:00,12:01-23:59";
                this["ExceptionList"] = value;
            }
        }
    }
    /// <summary>
    /// Cloud connection settings. The password is kept encrypted in the file and only a bullet mask
    /// is shown through the public property.
    /// </summary>
    public class NetManagerCloudSettings : ConfigurationElement
    {
        [ConfigurationProperty("ConnectCloud", DefaultValue = "0", IsRequired = false)]
        private string pConnectCloud
        {
            get { return ((string)(this["ConnectCloud"])); }
            set { this["ConnectCloud"] = value; }
        }
        /// <summary>
        /// Bool view of the stored "ConnectCloud" text, true only for "1".
        /// </summary>
        [DisplayName("Conectar com o Cloud ")]
        [ReadOnly(true)]
        public bool ConnectCloud
        {
            get
            {
                if (pConnectCloud == "1")
                    return true;
                else
                    return false;
            }
            set { pConnectCloud = value ? "1" : "0"; }
        }
        [ConfigurationProperty("EmailCloud")]
        [DisplayName("Email Cloud:")]
        [ReadOnly(true)]
        public string EmailCloud
        {
            get { return ((string)(this["EmailCloud"])); }
            set { this["EmailCloud"] = value; }
        }
        /// <summary>
        /// Reading gives a mask with one bullet per decrypted character, or "" when nothing is
        /// stored. Writing accepts text edited from that mask: bullets are swapped back for the old
        /// plain characters so the password is not lost, and the result is encrypted.
        /// </summary>
        [ConfigurationProperty("SenhaCloud", DefaultValue = "")]
        [DisplayName("Senha do Cloud:")]
        [ReadOnly(true)]
        public string SenhaCloud
        {
            get
            {
                if (pSenhaCloud.Length > 0)
                {
                    return pSenhaCloud;
                }else
                {
                    return "";
                }
            }
            set
            {
                // The existing stored value is read first. The merge path runs only when both it
                // and the new value are non-empty.
                string pSenha = (string)(this["SenhaCloud"]);
                if (pSenha.Length > 0 && value.Length > 0)
                {
                    string t = UtilsServer.DecryptPlainText(((string)(this["SenhaCloud"])));
                    // Each bullet is replaced in order by the next character of the old password,
                    // using counter k. Example: old "abc" and new "●●●d" gives "abcd". Once k
                    // reaches the old length, further bullets stay as literal characters. A bullet
                    // typed mid-string also takes the next old character.
                    if (value.IndexOf('●') > -1)
                    {
                        int k = 0;
                        this["SenhaCloud"] = UtilsServer.EncryptPlainText(string.Concat(value.Select(c => c == '●' && k < t.Length ? t[k++] : c)));
                    }
                    else
                    {
                        this["SenhaCloud"] = UtilsServer.EncryptPlainText(value);
                    }
                }
                    
                else
                {
                    // With nothing stored, or an empty new value, the value is encrypted directly,
                    // or cleared to "" when empty. An empty assignment therefore deletes the
                    // password.
                    this["SenhaCloud"] = value.Length > 0 ? UtilsServer.EncryptPlainText(value) : "";
                }
            }
        }
        /// <summary>
        /// Builds the display mask from the stored cipher text. It decrypts only to learn the
        /// length and returns that many bullets, so the plain text never leaves this property.
        /// </summary>
        private string pSenhaCloud
        {
            get
            {
                string pSenha = (string)(this["SenhaCloud"]);
                if (pSenha.Length > 0)
                {
                    string t = UtilsServer.DecryptPlainText(pSenha);
                    string a = "";
                    for (int l = 0; l < t.Length; l++)
                    {
                        a += "●";
                    }
                    return a;
                }
                    
                else
                {
                    return ((string)(this["SenhaCloud"]));
                }
            }
            // Stores the value unchanged, with no encryption. Callers wanting encryption go
            // through SenhaCloud.
            set
            {
                this["SenhaCloud"] = value;
            }
        }
        /// <summary>
        /// Required attribute, at most 17 characters, with the listed punctuation and spaces
        /// rejected by the validator when the value is set or loaded.
        /// </summary>
        [ConfigurationProperty("MacControladora", IsRequired = true)]
        [System.Configuration.StringValidator(InvalidCharacters = " ~!@#$%^&*()[]{}/;'\"|\\", MaxLength = 17)]
        [DisplayName("MAC Controladora:")]
        [ReadOnly(true)]
        public string MacControladora
        {
            get { return ((string)(this["MacControladora"])); }
            set {  this["MacControladora"] = value; }
        }
    
        /// <summary>
        /// Exposes the stored encrypted text exactly as it is in the file. It is read-only, with no
        /// setter.
        /// </summary>
        [DisplayName(" ")]
        [ReadOnly(true)]
        public string SenhaCloudCrypto
        {
            get { return ((string)(this["SenhaCloud"])); }
        }
        [ConfigurationProperty("UrlCloud", DefaultValue = "ws://127.0.0.1:3300/AppCentral", IsRequired = false)]
        [DisplayName("Endereço do Cloud:")]
        [ReadOnly(true)]
        public string UrlCloud
        {
            get { return ((string)(this["UrlCloud"])); }
            set { this["UrlCloud"] = value; }
        }
        [ConfigurationProperty("UrlTokenCloud", DefaultValue = "http://127.0.0.1:3300/token", IsRequired = false)]
        [DisplayName("Endereço de login do Cloud:")]
        [ReadOnly(true)]
        public string UrlTokenCloud
        {
            get { return ((string)(this["UrlTokenCloud"])); }
            set { this["UrlTokenCloud"] = value; }
        }
        
    }
    /// <summary>
    /// Listening port for the server. It uses the same rule as the controller ports: anything that
    /// does not parse as an int reads as "8080".
    /// </summary>
    public class ServerSettings : ConfigurationElement
    {
        [ConfigurationProperty("Port")]
        [DisplayName("Porta:")]
        public string Port
        {
            get {
                int porta;
                if (int.TryParse((string)this["Port"], out porta))
                    return (string)(this["Port"]);
                else
                    return "8080";
            }
            set { this["Port"] = value; }
        }
    }

    /// <summary>
    /// Starting map view. Values are cast straight to double, with no range checks on latitude,
    /// longitude or zoom.
    /// </summary>
    public class MapSettings : ConfigurationElement
    {
        [ConfigurationProperty("MapCenterLat")]
        [DisplayName("Latitude Inicial:")]
        public double MapCenterLat
        {
            get { return ((double)(this["MapCenterLat"])); }
            set { this["MapCenterLat"] = value; }
        }

        [ConfigurationProperty("MapCenterLon")]
        [DisplayName("Longitude Inicial:")]
        public double MapCenterLon
        {
            get { return ((double)(this["MapCenterLon"])); }
            set { this["MapCenterLon"] = value; }
        }

        [ConfigurationProperty("MapZoom")]
        [DisplayName("Zoom Inicial:")]
        public double MapZoom
        {
            get { return ((double)(this["MapZoom"])); }
            set { this["MapZoom"] = value; }
        }

        [ConfigurationProperty("MapMode")]
        [DisplayName("Modo do mapa:")]
        public MapMode MapMode
        {
            get { return ((MapMode)(this["MapMode"])); }
            set { this["MapMode"] = value; }
        }
    }

    /// <summary>
    /// Default coordinates for newly added radios, read and written as raw doubles.
    /// </summary>
    public class NewRadioSettings : ConfigurationElement
    {
        [ConfigurationProperty("NewRadioLat")]
        [DisplayName("Latitude inicial:")]
        public double NewRadioLat
        {
            get { return ((double)(this["NewRadioLat"])); }
            set { this["NewRadioLat"] = value; }
        }

        [ConfigurationProperty("NewRadioLon")]
        [DisplayName("Longitude inicial:")]
        public double NewRadioLon
        {
            get { return ((double)(this["NewRadioLon"])); }
            set { this["NewRadioLon"] = value; }
        }
    }

    /// <summary>
    /// Backup retention settings. Each getter logs conversion failures and returns a fallback
    /// instead of throwing.
    /// </summary>
    public class AutomaticBackup : ConfigurationElement
    {
        [ConfigurationProperty("KeepLastFiles", DefaultValue = "10", IsRequired = false)]
        [DisplayName("Cópias a preservar:")]
        public int KeepLastFiles
        {
            // Convert.ToInt32 accepts int or numeric string values. Text that cannot convert is
            // logged and read as 0, so callers see zero files to keep rather than an exception.
            get
            {
                try
                {
                    return Convert.ToInt32(this["KeepLastFiles"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("AutomaticBackup KeepLastFiles   - " + ex.Message);
                    return 0;
                }
            }
            set { this["KeepLastFiles"] = value; }
        }
        [ConfigurationProperty("SaveInFolder", DefaultValue = @"C:\Lorrevio\Net Manager\", IsRequired = false)]
        [DisplayName("Pasta de armazenamento:")]
        public string SaveInFolder
        {
            // A value that is not a string is logged and read as "".
            get
            {
                try
                {
                    return ((string)(this["SaveInFolder"]));
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("SaveInFolder KeepLastFiles   - " + ex.Message);
                    return "";
                }

            }
            set { this["SaveInFolder"] = value; }
        }
    }

    /// <summary>
    /// Days of data to keep per table. On its own this element does not clamp; the caps live in
    /// SystemConfigSection's DBCleanup property and in Save.
    /// </summary>
    public class DBCleanup : ConfigurationElement
    {
        [ConfigurationProperty("Event", DefaultValue = "3", IsRequired = false)]
        [DisplayName("Eventos:")]
        public int Event
        {
            // An unconvertible value is logged and read as 0.
            get {
                try
                {
                    return Convert.ToInt32(this["Event"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("DBCleanup Event   - " + ex.Message);
                    return 0;
                }
            }
            set { this["Event"] = value; }
        }
        [ConfigurationProperty("RSSI", DefaultValue = "30", IsRequired = false)]
        [DisplayName("RSSI:")]
        public int RSSI
        {
            // Same conversion and 0 fallback as Event.
            get
            {
                try
                {
                    return Convert.ToInt32(this["RSSI"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("DBCleanup RSSI   - " + ex.Message);
                    return 0;
                }
            }
            set { this["RSSI"] = value; }
        }
        [ConfigurationProperty("Noise", DefaultValue = "30", IsRequired = false)]
        [DisplayName("Ruído:")]
        public int Noise
        {
            // Same conversion and 0 fallback as Event.
            get
            {
                try
                {
                    return Convert.ToInt32(this["Noise"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("DBCleanup Noise   - " + ex.Message);
                    return 0;
                }
            }
            set { this["Noise"] = value; }
        }

    }

    /// <summary>
    /// Size offsets for map pins in each display mode, plus pin opacity. Every getter logs bad
    /// values and falls back to 0.
    /// </summary>
    public class PinSizesOffset : ConfigurationElement
    {
        [ConfigurationProperty("master", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Pin do rádio mestre")]
        public int master
        {
            get
            {
                try
                {
                    return Convert.ToInt32(this["master"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinSizesOffset master   - " + ex.Message);
                    return 0;
                }
            }
            set { this["master"] = value; }
        }
        [ConfigurationProperty("status", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Pins no modo Status")]
        public int status
        {
            get
            {
                try
                {
                    return Convert.ToInt32(this["status"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinSizesOffset status   - " + ex.Message);
                    return 0;
                }
            }
            set { this["status"] = value; }
        }
        [ConfigurationProperty("rssi", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Pins no modo RSSI")]
        public int rssi
        {
            get
            {
                try
                {
                    return Convert.ToInt32(this["rssi"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinSizesOffset rssi   - " + ex.Message);
                    return 0;
                }
            }
            set { this["rssi"] = value; }
        }
        [ConfigurationProperty("firmware", DefaultValue = "0", IsRequired = false)]
        [DisplayName("Pins no modo Firmware")]
        public int firmware
        {
            get
            {
                try
                {
                    return Convert.ToInt32(this["firmware"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinSizesOffset firmware   - " + ex.Message);
                    return 0;
                }
            }
            set { this["firmware"] = value; }
        }
        /// <summary>
        /// Opacity is stored in tenths and exposed as a fraction. A stored 8 reads as 0.8, and
        /// setting 0.5 stores 5.
        /// </summary>
        [ConfigurationProperty("opacity", DefaultValue = "8", IsRequired = false)]
        [DisplayName("Transparência dos pins (0 a 1)")]
        public double opacity
        {
            get
            {
                try
                {
                    // Stored values below 2 or above 10 read as 0.8. Example: 1 gives 0.1, which
                    // is out of range, so 0.8 is returned; 15 gives 1.5, so 0.8 is returned. A
                    // value that will not convert reads as 0, not 0.8.
                    if ((Convert.ToDouble(this["opacity"]) / 10 < 0.2) || (Convert.ToDouble(this["opacity"]) / 10 > 1))
                        return 0.8;

                    return (Convert.ToDouble(this["opacity"]) / 10); 
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinSizesOffset opacity   - " + ex.Message);
                    return 0;
                }
            }
            // The setter does not check the range, so out-of-range fractions are stored as given
            // and only corrected when read.
            set { this["opacity"] = (value * 10); }
        }
    }

    /// <summary>
    /// Thresholds for pin status, in counts and hours. They have no default values, so a missing
    /// attribute converts from null to 0.
    /// </summary>
    public class PinStatusConfig : ConfigurationElement
    {
        [ConfigurationProperty("TooManyE881TimesMoreThanNormal")]
        [DisplayName("E881 x acima do normal:")]
        public int TooManyE881TimesMoreThanNormal
        {
            // Ratio above normal for E881 counts. Conversion errors are logged and read as 0.
            get
            {
                try
                {
                    return Convert.ToInt32(this["TooManyE881TimesMoreThanNormal"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinStatusConfig TooManyE881TimesMoreThanNormal   - " + ex.Message);
                    return 0;
                }
            }
            set { this["TooManyE881TimesMoreThanNormal"] = value; }
        }

        [ConfigurationProperty("TooManyE881LastIntervalHours")]
        [DisplayName("E881 intervalo de análise (hs):")]
        public int TooManyE881LastIntervalHours
        {
            // Length of the E881 analysis window in hours. Conversion errors are logged and read
            // as 0.
            get
            {
                try
                {
                    return Convert.ToInt32(this["TooManyE881LastIntervalHours"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinStatusConfig TooManyE881LastIntervalHours   - " + ex.Message);
                    return 0;
                }
            }
            set { this["TooManyE881LastIntervalHours"] = value; }
        }

        [ConfigurationProperty("E886InLastHours")]
        [DisplayName("E886 nas últimas (hs):")]
        public int E886InLastHours
        {
            // Hours to look back for E886. Conversion errors are logged and read as 0.
            get
            {
                try
                {
                    return Convert.ToInt32(this["E886InLastHours"]);
                }
                catch (Exception ex)
                {
                    Logs.AppEventSource.Log.ConfigFileError("PinStatusConfig E886InLastHours   - " + ex.Message);
                    return 0;
                }
            }
            set { this["E886InLastHours"] = value; }
        }



    }
}
