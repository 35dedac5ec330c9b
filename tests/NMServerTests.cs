/*
 * Integration tests for NMServer's persistence and its service host. Each test opens settings in a
 * fresh TestConfig folder and lets dbSupport.LoadNetworkFromDB create or open the SQLite database.
 * The tests then check what Persistence.SaveNetwork, the history cleanup and BackupTask leave in
 * that database. Saves are checked by reloading inside TestConfig.WaitUntil until the written data
 * appears. One test runs the built NMServer.exe under mono-service against a MasterRadioServer
 * device, then reads the radios it stored on stop straight from netmanager.db.
 */
using Common.DB;
using Common.MeshDB;
using MasterRadioDevice;
using System.Data.SQLite;
using System.Diagnostics;
using NMServer.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NetManager.Tests
{
    public class NMServerTests
    {
        /// <summary>
        /// Deleting the database forces the create path: the new file holds one MasterRadio with no
        /// radios and one admin account whose password is GetAuthenticationHash of its name. A
        /// second load must find that same single account. A saved user list then replaces it
        /// rather than being merged with it.
        /// </summary>
        [Fact]
        public void LoadNetworkFromDBCreatesAMissingDatabaseAndLoadsAnExistingOne()
        {
            var settings = TestConfig.Open(TestConfig.NewFolder());
            // Removes any database at TestConfig.Database so the load below has to create one.
            File.Delete(TestConfig.Database);

            dbSupport.LoadNetworkFromDB(out MeshNetwork mesh, out List<UserAccount> users, settings);
            Assert.True(File.Exists(TestConfig.Database));
            var master = mesh.MasterRadios.Single();
            Assert.Empty(master.Radios);
            var first = users.Single();   // the first Master account, saved
            Assert.Equal(("admin", Common.Utils.GetAuthenticationHash("admin"), 0), (first.Name, first.Password, first.Type));
            dbSupport.LoadNetworkFromDB(out mesh, out users, settings);
            Assert.Equal("admin", users.Single().Name);
            master = mesh.MasterRadios.Single();

            master.AddRadio(12, "Portão");
            Persistence.SaveNetwork(mesh, settings, new List<UserAccount> { new UserAccount("operador", "e10adc3949ba59abbe56e057f20f883e", 0) });

            // loaded is assigned inside the lambda, so it is declared first; after the wait it
            // holds the last load, the one that met the condition.
            MeshNetwork loaded = null;
            Assert.True(TestConfig.WaitUntil(() =>
            {
                dbSupport.LoadNetworkFromDB(out loaded, out users, settings);
                return loaded.MasterRadios.Single().Radios.Count == 1 && users.Count == 1;   // the users are saved after the network
            }));
            Assert.Equal("Portão", loaded.MasterRadios.Single().Radios.Single(r => r.RadioID == 12).Name);
            Assert.Equal("operador", users.Single().Name);   // the users there, and no Master account added
        }

        /// <summary>
        /// Runs NMServer.exe as installed. Every file of the test output folder is copied into a
        /// new folder, whose config points at the device's port and a free client port.
        /// mono-service then starts the server in the foreground with a lock file. Once each
        /// announced radio appears in the mesh log, a TERM signal must stop the service within 30
        /// s. The service must leave exactly those radio IDs in its netmanager.db and create all
        /// three log files.
        /// </summary>
        [Fact]
        public void ServiceStartsUnderMonoServiceAndSavesTheAnnouncedRadiosOnStop()
        {
            using (var device = new MasterRadioServer(0))
            {
                device.Start();
                // NMServer as it is installed: its folder with its config, started by mono-service
                var folder = TestConfig.NewFolder();
                foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
                TestConfig.Write(folder, device.Port, TestConfig.FreePort());
                var lockFile = Path.Combine(folder, "nm.lock");
                // --no-daemon keeps the service in the started process, so WaitForExit sees it
                // end; -l names the lock file, whose presence the wait below takes as the started
                // signal and whose content is the process ID.
                var service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " NMServer.exe") { WorkingDirectory = folder, UseShellExecute = false });

                // started, connected, and each radio the stand-in announces added (the mesh log names each)
                var meshLog = Path.Combine(folder, "Logs", "NMServerMesh.log");
                // The 30 s limit covers startup, connecting and the announcements; the count of
                // log lines must equal the device's radio count, not just be non-zero.
                bool added = TestConfig.WaitUntil(() => File.Exists(lockFile) && File.Exists(meshLog)
                    && ReadShared(meshLog).Split('\n').Count(l => l.Contains("UnknowRadio")) == device.State.Radios.Count(), 30);
                // The signal goes to the process ID from the lock file and is sent before the
                // assertion, so a timed-out wait still stops the service.
                Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim()).WaitForExit();
                Assert.True(added);
                Assert.True(service.WaitForExit(30000));

                var saved = new List<uint>();
                using (var db = new SQLiteConnection("data source=" + Path.Combine(folder, "netmanager.db") + ";Version=3;"))
                {
                    db.Open();
                    using (var reader = new SQLiteCommand("select RadioID from Radio order by RadioID", db).ExecuteReader())
                        while (reader.Read())
                            saved.Add(Convert.ToUInt32(reader.GetValue(0)));
                }
                // Both sides are sorted ascending, so the lists match only if the same IDs were
                // saved, each once.
                Assert.Equal(device.State.Radios.Select(r => (uint)r.ID).OrderBy(id => id), saved);
                foreach (var log in new[] { "NMServerApp.log", "NMServerMesh.log", "NMServerMaster.log" })
                    Assert.True(File.Exists(Path.Combine(folder, "Logs", log)), log);
            }
        }

        /// <summary>
        /// Opens with FileShare.ReadWrite | FileShare.Delete so reading does not conflict with the
        /// service, which still has the log open.
        /// </summary>
        private static string ReadShared(string path)
        {
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Validates the netmanager.db shipped beside the tests against the Persistence assembly's
        /// NHibernate mappings, so SchemaValidator throws if a mapped table or column is absent.
        /// Both that template and a database freshly created by LoadNetworkFromDB must then count
        /// 150 columns.
        /// </summary>
        [Fact]
        public void DatabaseTemplateHoldsTheSchemaOfTheMappings()
        {
            TestConfig.Open(TestConfig.NewFolder());
            var template = Path.Combine(TestConfig.NewFolder(), "netmanager.db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "netmanager.db"), template);
            var data = Common.DBSupport.PersistenceConfigurationContext.Data;
            // Copies every property of the default configuration into a new "template" key and
            // overrides only the connection string, so the validator uses the same settings
            // against the copied file.
            foreach (var property in data.GetConfiguration("").Properties)
                data.SetProperty(property.Key, property.Value, "template");
            data.SetProperty("connection.connection_string", "data source=" + template + ";Version=3;", "template");
            data.AddAssembly(typeof(Persistence).Assembly, "template");

            new NHibernate.Tool.hbm2ddl.SchemaValidator(data.GetConfiguration("template")).Validate();

            // Setup's "Atualizar" keeps a database of this version's 150 columns as it is; the template and
            // the database NMServer creates count them
            int Columns(string file)
            {
                // GetSchema("Columns") returns one row per column of every table, so the count is
                // the total across the whole database.
                using (var db = new SQLiteConnection("Data Source=" + file + ";Version=3;"))
                    return db.OpenAndReturn().GetSchema("Columns").Select().Count();
            }
            var settings = TestConfig.Open(TestConfig.NewFolder());
            File.Delete(TestConfig.Database);
            dbSupport.LoadNetworkFromDB(out _, out _, settings);
            Assert.Equal((150, 150), (Columns(template), Columns(TestConfig.Database)));
        }

        /// <summary>
        /// Old history is dropped in two places. SaveNetwork's in-memory cleanup removes an event
        /// older than DBCleanup.Event days before writing. LoadNetworkFromDB deletes an old event
        /// already stored and an RSSIInfo linked to no radio.
        /// </summary>
        [Fact]
        public void HistoryOlderThanTheCleanupDaysIsDroppedOnSaveAndOnLoad()
        {
            var settings = TestConfig.Open(TestConfig.NewFolder());
            File.Delete(TestConfig.Database);
            dbSupport.LoadNetworkFromDB(out MeshNetwork mesh, out List<UserAccount> users, settings);
            var master = mesh.MasterRadios.Single();
            // daysAgo counts back from now: DBCleanup.Event + 1 puts an event one day past the
            // limit, while 0 keeps it well inside.
            Event NewEvent(int daysAgo) => new Event { MasterRd = master, EventCode = "E130", Account = "1001", Received = DateTime.Now.AddDays(-daysAgo) };
            int SavedEvents()
            {
                using (new Common.DBSupport.NHibernateSessionContext())
                    return new EventRepository().Find().Count();
            }

            // the save's memory cleanup (due every 6 h) drops the old event before it is written
            master.Events.Add(NewEvent(settings.DBCleanup.Event + 1));
            master.Events.Add(NewEvent(0));
            // MinValue makes the 6 h cleanup due at once.
            mesh.LastCleanup = DateTime.MinValue;
            Persistence.SaveNetwork(mesh, settings, users);
            Assert.True(TestConfig.WaitUntil(() => SavedEvents() == 1, 10));
            Assert.Single(master.Events);

            // an old event already in the database is removed when the network is loaded
            master.Events.Add(NewEvent(settings.DBCleanup.Event + 1));
            // With the cleanup no longer due after the first save, this old event reaches the
            // database, which then holds two.
            Persistence.SaveNetwork(mesh, settings, users);
            Assert.True(TestConfig.WaitUntil(() => SavedEvents() == 2, 10));
            // so is an RSSI reading that belongs to no radio
            using (new Common.DBSupport.NHibernateSessionContext())
            using (var scope = new System.Transactions.TransactionScope())
            {
                // Saved in its own session and a completed TransactionScope, so the load below
                // finds it in the file.
                new RSSIRepository().Save(new RSSIInfo { Received = DateTime.Now });
                scope.Complete();
            }
            dbSupport.LoadNetworkFromDB(out mesh, out users, settings);
            Assert.Equal(1, SavedEvents());
            using (new Common.DBSupport.NHibernateSessionContext())
                Assert.Equal(0, new RSSIRepository().Find().Count());
        }

        /// <summary>
        /// Fills bkp with KeepLastFiles + 2 empty files, each one minute newer than the previous,
        /// and runs BackupTask once. Exactly KeepLastFiles files must remain, one of them the size
        /// of the live database, and file 00 must be gone. With 3 kept, for example, 5 old files
        /// plus the new backup make 6, so the 3 oldest are removed.
        /// </summary>
        [Fact]
        public void BackupKeepsTheConfiguredNumberOfFiles()
        {
            var folder = TestConfig.NewFolder();
            var settings = TestConfig.Open(folder);
            dbSupport.LoadNetworkFromDB(out MeshNetwork mesh, out List<UserAccount> users, settings);
            var backups = Path.Combine(folder, "bkp");
            Directory.CreateDirectory(backups);
            for (int i = 0; i < settings.AutomaticBackup.KeepLastFiles + 2; i++)
            {
                var old = Path.Combine(backups, "bkp2020-01-01-00-" + i.ToString("00") + ".db");
                File.WriteAllText(old, "");
                // Write times rise with the index just as the names do, so file 00 is the oldest
                // by either order.
                File.SetLastWriteTime(old, new DateTime(2020, 1, 1, 0, i, 0));
            }

            // BackupTask takes its target folder and the settings packed in one Tuple.
            Persistence.BackupTask(Tuple.Create(backups, settings));

            var left = Directory.GetFiles(backups, "bkp*.db");
            Assert.Equal(settings.AutomaticBackup.KeepLastFiles, left.Length);
            Assert.Contains(left, f => new FileInfo(f).Length == new FileInfo(TestConfig.Database).Length);
            Assert.DoesNotContain(left, f => f.EndsWith("bkp2020-01-01-00-00.db"));
        }
    }
}
