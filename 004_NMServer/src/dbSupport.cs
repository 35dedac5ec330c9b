using Common;
using Common.DB;
using Common.DBSupport;
using Common.MeshDB;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NMServer.DB
{
    /// <summary>
    /// Opens NMServer's database (NHibernate's settings from the program's config, the mappings
    /// of Common), removes what is older than DBCleanup's days and loads the network and the users
    /// from it. A missing database file is created with the schema of the mappings; a network without
    /// a master radio gets the configured one, and a database without users the first Master account
    /// (admin, password admin, stored as the Login window hashes it).
    /// </summary>
    public static class dbSupport
    {
        public static void LoadNetworkFromDB(out MeshNetwork mesh, out List<UserAccount> users, SystemConfigSection systemSettings)
        {
            Utils.systemSettings = systemSettings;

            var data = PersistenceConfigurationContext.Data;
            if (PersistenceConfigurationContext.Current == null)
            {
                var configured = new SessionConfiguration("").ConfigureFromNamedNode();
                foreach (var property in configured.Properties)
                    data.SetProperty(property.Key, property.Value);
                data.AddAssembly(typeof(Persistence).Assembly);
            }

            var connectionString = data.GetConfiguration("").GetProperty("connection.connection_string");
            var databaseFile = connectionString.Split('=')[1].Split(';')[0];
            if (!File.Exists(databaseFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(databaseFile)));
                data.SchemaExport(false, true, false);
            }

            var cleanup = systemSettings.DBCleanup;
            Persistence.Cleanup(cleanup.Event, cleanup.RSSI, cleanup.Noise);

            mesh = Persistence.LoadNetwork("");
            users = Persistence.LoadUsers();

            if (mesh.MasterRadios.Count == 0)
            {
                var controller = systemSettings.ControllerSettings;
                mesh.AddMasterRadio(0, "Master", controller.Address + ":" + controller.Port);
            }
            if (users.Count == 0)
            {
                users.Add(new UserAccount("admin", Utils.GetAuthenticationHash("admin"), 0));
                Persistence.SaveUsers(users);
            }
        }
    }
}
