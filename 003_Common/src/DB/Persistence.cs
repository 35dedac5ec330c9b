/*
 * Loads and saves a mesh network object graph and its user accounts through NHibernate
 * repositories, and prunes stored event, RSSI and noise records. Every database step takes the
 * shared Utils._locker lock, opens an NHibernateSessionContext, and then opens a new ReadCommitted
 * TransactionScope that commits only if Complete is reached. SaveNetwork and Backup hand their
 * work to a new thread and return at once. The save thread first trims in-memory collections at
 * most once per six hours, then writes the network, then syncs the users. Cleanup deletes aged
 * rows from the database but keeps at least five RSSI and noise rows per radio, and Backup copies
 * the database file named in the connection string and deletes the oldest copies beyond a
 * configured count.
 */
using Common.DB;
using Common.DBSupport;
using Common.Logs;
using Common.MeshDB;
using NHibernate.Tool.hbm2ddl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Common.DB
{
    public static class Persistence
    {
        /// <summary>
        /// Exceptions from the query are not caught here, so a missing named network surfaces to
        /// the caller as the InvalidOperationException thrown by First.
        /// </summary>
        public static MeshNetwork LoadNetwork(string name)
        {
            AppEventSource.Log.LoadingMeshNetwork(name);

            MeshNetwork network;
            MeshNetworkRepository networkRepository = new MeshNetworkRepository();
            System.Transactions.TransactionOptions transactionOptions;
            lock (Utils._locker)
            {
                using (new NHibernateSessionContext())
                {
                    transactionOptions = new System.Transactions.TransactionOptions();
                    transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                    using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                    {

                        // Each Find() call builds and runs the query again, so the count and the
                        // later selection are separate reads inside the same transaction.
                        if (networkRepository.Find().Count() == 0)
                            network = new MeshNetwork();
                        else if (name == null || name == "")
                        {
                            // Because the name here is null or empty, this matches a network whose
                            // Name is null or equal to the argument, so an empty-string Name is
                            // matched only when the argument is "" and not when it is null.
                            network = networkRepository.Find().First(x => x.Name == null || x.Name == name);
                        }
                        else
                        {
                            // First throws if no stored network has exactly this name; there is no
                            // fallback to a new network in this case.
                            network = networkRepository.Find().Where(x => x.Name == name).First();
                        }
                        trans.Complete();
                    }
                }
            }

            // Flags each partition whose PartitionID equals its radio's RadioPartition; partitions
            // that do not match are left unchanged rather than reset to false.
            lock (Utils._locker)
            {
                foreach (MasterRadio master in network.MasterRadios)
                {
                    foreach (Radio r in master.Radios)
                    {
                        foreach (ClientCodePartition partition in r.ClientCodePartitions)
                        {
                            if (partition.PartitionID == r.RadioPartition)
                                partition.EventsRadio = true;
                        }
                    }
                }
            }

            return network;
        }

        /// <summary>
        /// The three arguments are packed into one Tuple because the thread entry point accepts a
        /// single object, and the caller gets no handle to wait on, so the save finishes some time
        /// after this method returns.
        /// </summary>
        public static void SaveNetwork(MeshNetwork mesh, SystemConfigSection systemSettings, List<UserAccount> newList)
        {
            Tuple<MeshNetwork, SystemConfigSection, List<UserAccount>> param = new Tuple<MeshNetwork, SystemConfigSection, List<UserAccount>>(mesh, systemSettings, newList);

            Thread thread = new Thread(SaveNetworkTask);
            thread.Start(param);
        }

        /// <summary>
        /// Concurrent calls each get their own thread, but the lock in the trimming step, SaveNet
        /// and SaveUsers runs them one at a time.
        /// </summary>
        private static void SaveNetworkTask(Object param)
        {
            MeshNetwork mesh = ((Tuple<MeshNetwork, SystemConfigSection, List<UserAccount>>)param).Item1;
            SystemConfigSection systemSettings = ((Tuple<MeshNetwork, SystemConfigSection, List<UserAccount>>)param).Item2;
            List<UserAccount> newList = ((Tuple<MeshNetwork, SystemConfigSection, List<UserAccount>>)param).Item3;

            // A null network ends the thread before anything is logged or written, including the
            // user list.
            if (mesh == null) return;

            AppEventSource.Log.SavingMeshNetwork(mesh.Name);

            // Trimming runs only when the last trim is more than six hours old; for example, with
            // LastCleanup at 08:00 a save at 13:59 skips it and one at 14:01 runs it.
            if (mesh.LastCleanup < DateTime.Now - new TimeSpan(6, 00, 0))
            {
                // A failure anywhere in trimming is logged, and the save below still runs with
                // whatever was removed before the failure.
                try
                {
                    AppEventSource.Log.SavingMeshNetwork(mesh.Name + " - Cleanup memory start");

                    //clean memory objects to avoid growing memory and causing errors.
                    lock (Utils._locker)
                    {
                        // Only the first master radio's events are trimmed, and First throws if
                        // there are no master radios, which the catch below logs; the age limit is
                        // whole days taken from the settings.
                        var oldEvents = mesh.MasterRadios.First().Events.Where(x => x.Received < DateTime.Now - new TimeSpan(systemSettings.DBCleanup.Event, 0, 0, 0)).ToList();
                        // The old items are copied into a list before removal so the collection is
                        // not changed while it is being enumerated.
                        foreach (Event e in oldEvents)
                            mesh.MasterRadios.First().Events.Remove(e);

                        // The master's own RSSI and noise samples are trimmed with the same day
                        // limits that apply to each child radio below.
                        MasterRadio m = mesh.MasterRadios.First();
                        foreach (RSSIInfo rssi in m.RSSI.Where(x => x.Received < DateTime.Now - new TimeSpan(systemSettings.DBCleanup.RSSI, 0, 0, 0)).ToList())
                            m.RSSI.Remove(rssi);
                        foreach (NoiseInfo noi in m.Noise.Where(x => x.Received < DateTime.Now - new TimeSpan(systemSettings.DBCleanup.Noise, 0, 0, 0)).ToList())
                            m.Noise.Remove(noi);

                        foreach (Radio r in mesh.MasterRadios.First().Radios)
                        {
                            List<RSSIInfo> oldRSSI = r.RSSI.Where(x => x.Received < DateTime.Now - new TimeSpan(systemSettings.DBCleanup.RSSI, 0, 0, 0)).ToList();
                            foreach (RSSIInfo rssi in oldRSSI)
                                r.RSSI.Remove(rssi);

                            List<NoiseInfo> oldNoise = r.Noise.Where(x => x.Received < DateTime.Now - new TimeSpan(systemSettings.DBCleanup.Noise, 0, 0, 0)).ToList();
                            foreach (NoiseInfo noi in oldNoise)
                                r.Noise.Remove(noi);
                            // keep only the last 5 routes.
                            if (r.Routes != null)
                            {
                                // Keeps the five most recently received routes and replaces the
                                // collection with a new list; for example, eight routes become the
                                // five newest, and three routes stay as they are.
                                r.Routes = r.Routes.OrderByDescending(x => x.Received).Take(Math.Min(5, r.Routes.Count())).ToList();
                            }
                        }

                        // Set only when every removal succeeded, so after an exception the next
                        // save tries the trim again.
                        mesh.LastCleanup = DateTime.Now;
                    }

                    AppEventSource.Log.SavingMeshNetwork(mesh.Name + " - Cleanup memory end");
                }
                catch (Exception e)
                {
                    AppEventSource.Log.CleanupDB("SaveNetwork, mesh object cleanup" + e.Message);
                }
            }

            SaveNet(mesh, systemSettings);

            SaveUsers(newList);
        }

        /// <summary>
        /// Items whose Id is still zero are collected and saved explicitly before the network
        /// itself, all inside one transaction; any exception is logged and not rethrown, and the
        /// uncompleted scope is then not committed.
        /// </summary>
        private static void SaveNet(MeshNetwork mesh, SystemConfigSection systemSettings)
        {
            try
            {
                lock (Utils._locker)
                {
                    MeshNetworkRepository networkRepository = new MeshNetworkRepository();
                    EventRepository eventRepository = new EventRepository();
                    RSSIRepository rssiRepository = new RSSIRepository();
                    NoiseRepository noiseRepository = new NoiseRepository();
                    AppEventSource.Log.SavingMeshNetwork(mesh.Name + " -> SaveNet Start");
                    using (new NHibernateSessionContext())
                    {
                        System.Transactions.TransactionOptions transactionOptions = new System.Transactions.TransactionOptions();
                        transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                        using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                        {
                            List<RSSIInfo> newRSSI = new List<RSSIInfo>();
                            List<NoiseInfo> newNoise = new List<NoiseInfo>();

                            foreach (MasterRadio master in mesh.MasterRadios)
                            {
                                // Events are saved per master radio, while RSSI and noise samples
                                // are gathered across all masters and radios and saved in one call
                                // each.
                                eventRepository.Save(master.Events.Where(x => x.Id == 0).ToList());

                                newRSSI.AddRange(master.RSSI.Where(x => x.Id == 0).ToList());
                                newNoise.AddRange(master.Noise.Where(x => x.Id == 0).ToList());

                                foreach (Radio r in master.Radios)
                                {
                                    newRSSI.AddRange(r.RSSI.Where(x => x.Id == 0).ToList());
                                    newNoise.AddRange(r.Noise.Where(x => x.Id == 0).ToList());
                                }
                            }
                            rssiRepository.Save(newRSSI);
                            noiseRepository.Save(newNoise);

                            // The network graph is saved last, after its new child samples and
                            // events, in the same transaction.
                            networkRepository.Save(mesh);
                            trans.Complete();
                        }
                    }
                }
                AppEventSource.Log.SavingMeshNetwork(mesh.Name + " -> SaveNet End");
            }
            catch (System.Exception e)
            {
                AppEventSource.Log.ErrorOpeningDB("SaveNet " + e.Message + " - " + e.InnerException?.Message);
            }
        }

        /// <summary>
        /// Runs three separate transactions, for events, RSSI and noise in that order; each commits
        /// on its own, so a failure in a later one leaves the earlier deletions in place and skips
        /// the rest, with the error only logged.
        /// </summary>
        public static void Cleanup(int eventDays, int RSSIDays, int noiseDays)
        {
            AppEventSource.Log.CleanupDB("Cleaning DB");
            RSSIRepository rssiRepository = new RSSIRepository();
            NoiseRepository noiseRepository = new NoiseRepository();
            EventRepository eventRepository = new EventRepository();
            try
            {
                lock (Utils._locker)
                {
                    using (new NHibernateSessionContext())
                    {
                        System.Transactions.TransactionOptions transactionOptions = new System.Transactions.TransactionOptions();
                        transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                        using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                        {
                            // Every stored event older than eventDays days is loaded and then
                            // removed, with no minimum kept.
                            var oldevents = eventRepository.Find().Where(x => x.Received < DateTime.Now - new TimeSpan(eventDays, 0, 0, 0)).ToList();
                            eventRepository.Remove(oldevents);
                            trans.Complete();
                        }
                        using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                        {
                            List<RSSIInfo> allRSSIToClean = new List<RSSIInfo>();

                            // RSSI rows with no radio are removed whatever their age.
                            allRSSIToClean.AddRange(rssiRepository.Find().Where(x => x.Radio == null).ToList());

                            var allRSSI = rssiRepository.Find().Where(x => !allRSSIToClean.Contains(x) && x.Radio != null).ToList();

                            // The distinct radio IDs that still have RSSI rows set which radios
                            // get the per-radio age and keep-five rule below.
                            List<UInt32> allRadiosIDs = (from rssii in allRSSI
                                                         select rssii.Radio.RadioID).Distinct().ToList();

                            // Radio ID 0 is processed first with the same rule that is applied to
                            // every ID in the loop below.
                            List<RSSIInfo> rssisMasterToCleanDays = rssiRepository.Find().Where(x => x.Radio.RadioID == 0 && x.Received < DateTime.Now - new TimeSpan(RSSIDays, 0, 0, 0)).ToList();
                            var totalRSSItoCleanMaster = rssiRepository.Find().Where(x => x.Radio.RadioID == 0).Count();
                            var remaining = totalRSSItoCleanMaster - rssisMasterToCleanDays.Count();
                            // Keeps at least five rows for the radio by sparing the newest of the
                            // aged rows; for example, with 7 rows of which 4 are aged, remaining
                            // is 3, so 4 - min(2, 4) = 2 oldest are removed and 5 rows remain, and
                            // with 3 rows all aged none are removed.
                            if (remaining < 5)
                                rssisMasterToCleanDays = rssisMasterToCleanDays.OrderBy(p => p.Received).Take(rssisMasterToCleanDays.Count() - Math.Min(5 - remaining, rssisMasterToCleanDays.Count())).ToList();

                            allRSSIToClean.AddRange(rssisMasterToCleanDays);

                            // Each radio's aged rows are found and capped exactly as for ID 0, and
                            // the results are added to one list that is deleted in a single Remove
                            // call.
                            foreach (UInt32 id in allRadiosIDs)
                            {
                                rssisMasterToCleanDays = rssiRepository.Find().Where(x => x.Radio.RadioID == id && x.Received < DateTime.Now - new TimeSpan(RSSIDays, 0, 0, 0)).ToList();
                                totalRSSItoCleanMaster = rssiRepository.Find().Where(x => x.Radio.RadioID == id).Count();
                                remaining = totalRSSItoCleanMaster - rssisMasterToCleanDays.Count();
                                if (remaining < 5)
                                    rssisMasterToCleanDays = rssisMasterToCleanDays.OrderBy(p => p.Received).Take(rssisMasterToCleanDays.Count() - Math.Min(5 - remaining, rssisMasterToCleanDays.Count())).ToList();
                                allRSSIToClean.AddRange(rssisMasterToCleanDays);
                            }
                            rssiRepository.Remove(allRSSIToClean);
                            trans.Complete();
                        }
                        using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                        {
                            List<NoiseInfo> allNoiseToClean = new List<NoiseInfo>();

                            // Unlike RSSI, a noise row counts as orphaned only when it has neither
                            // a radio nor a master radio.
                            allNoiseToClean.AddRange(noiseRepository.Find().Where(x => x.Radio == null && x.MasterRadio == null).ToList());

                            var allNoise = noiseRepository.Find().Where(x => !allNoiseToClean.Contains(x) && x.Radio != null).ToList();

                            List<UInt32> allRadiosIDs = (from noise in allNoise
                                                         select noise.Radio.RadioID).Distinct().ToList();

                            List<NoiseInfo> noisesMasterToCleanDays = noiseRepository.Find().Where(x => x.Radio.RadioID == 0 && x.Received < DateTime.Now - new TimeSpan(noiseDays, 0, 0, 0)).ToList();
                            var totalNoiseToCleanMaster = noiseRepository.Find().Where(x => x.Radio.RadioID == 0).Count();
                            var remaining = totalNoiseToCleanMaster - noisesMasterToCleanDays.Count();
                            // Same keep-five rule as for RSSI; for example, with 10 rows of which
                            // 8 are aged, remaining is 2, so 8 - min(3, 8) = 5 oldest aged rows
                            // are removed and 5 rows remain.
                            if (remaining < 5)
                                noisesMasterToCleanDays = noisesMasterToCleanDays.OrderBy(p => p.Received).Take(noisesMasterToCleanDays.Count() - Math.Min(5 - remaining, noisesMasterToCleanDays.Count())).ToList();

                            allNoiseToClean.AddRange(noisesMasterToCleanDays);

                            foreach (UInt32 id in allRadiosIDs)
                            {
                                noisesMasterToCleanDays = noiseRepository.Find().Where(x => x.Radio.RadioID == id && x.Received < DateTime.Now - new TimeSpan(noiseDays, 0, 0, 0)).ToList();
                                totalNoiseToCleanMaster = noiseRepository.Find().Where(x => x.Radio.RadioID == id).Count();
                                remaining = totalNoiseToCleanMaster - noisesMasterToCleanDays.Count();
                                if (remaining < 5)
                                    noisesMasterToCleanDays = noisesMasterToCleanDays.OrderBy(p => p.Received).Take(noisesMasterToCleanDays.Count() - Math.Min(5 - remaining, noisesMasterToCleanDays.Count())).ToList();
                                allNoiseToClean.AddRange(noisesMasterToCleanDays);
                            }
                            noiseRepository.Remove(allNoiseToClean);
                            trans.Complete();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                AppEventSource.Log.ErrorOpeningDB("SaveNetwork Cleanup " + e.Message + " - " + e.InnerException?.Message);
            }
        }

        /// <summary>
        /// An empty bkpDirectory means the backup is written next to the database file; the copy
        /// runs on a new thread and this method returns at once.
        /// </summary>
        public static void Backup(SystemConfigSection systemSettings, string bkpDirectory = "")
        {
            Tuple<string, SystemConfigSection> param = new Tuple<string, SystemConfigSection>(bkpDirectory, systemSettings);

            Thread thread = new Thread(BackupTask);
            thread.Start(param);
        }

        public static void BackupTask(Object param)
        {
            string bkpDirectory = ((Tuple<string, SystemConfigSection>)param).Item1;
            SystemConfigSection systemSettings = ((Tuple<string, SystemConfigSection>)param).Item2;

            // The lock keeps the file copy from overlapping with a save or cleanup that holds the
            // same lock.
            lock (Utils._locker)
            {
                try
                {
                    // Uses the current persistence configuration context if one exists, otherwise
                    // builds one from the named configuration node, and reads the raw connection
                    // string from it.
                    NHibernate.Cfg.Configuration configuration = PersistenceConfigurationContext.Current?.GetConfiguration("") ?? new SessionConfiguration("").ConfigureFromNamedNode();
                    var connectionString = configuration.GetProperty("connection.connection_string");
                    //example "data source=MESHNetworkSQLite.db;Version=3;New=True;";
                    string databaseDir = connectionString.Split('=')[1];
                    databaseDir = databaseDir.Split(';')[0];
                    // If the file is not found, or the backup directory below does not exist,
                    // nothing is copied or deleted and nothing is logged.
                    if (File.Exists(databaseDir))
                    {
                        var bkpDir = (bkpDirectory == "") ? Path.GetDirectoryName(databaseDir) : bkpDirectory;

                        if (Directory.Exists(bkpDir))
                        {
                            // The name holds the time to the minute plus the database file's
                            // extension, so a second backup in the same minute finds the file
                            // already there and skips the copy.
                            var newFile = bkpDir + "\\bkp" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture) + Path.GetExtension(databaseDir);
                            if (!File.Exists(newFile))
                            {
                                //only if is a different date
                                File.Copy(databaseDir, newFile);
                            }

                            //delete old files
                            var oldBKPs = Directory.GetFiles(bkpDir, "bkp*" + Path.GetExtension(databaseDir)).OrderByDescending(d => new FileInfo(d).CreationTime);

                            //keep at most the configured number of backups
                            var maxNumOfBackups = systemSettings.AutomaticBackup.KeepLastFiles;
                            // Files past the first KeepLastFiles entries are deleted; for example,
                            // with a limit of 3 and 5 files the fourth and fifth newest go, and a
                            // limit of 0 deletes them all.
                            if (oldBKPs.Count() > maxNumOfBackups)
                            {
                                int i = 0;
                                foreach (string fileBKPtoBeRemoved in oldBKPs)
                                {
                                    i++;
                                    if (i > maxNumOfBackups)
                                        File.Delete(fileBKPtoBeRemoved);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are only logged together with the requested directory, which is empty
                    // when the default location was used.
                    AppEventSource.Log.ErrorInBackupProcess(e.Message + " Backup directory: " + bkpDirectory);
                }
            }
        }

        /// <summary>
        /// Returns every stored account; exceptions are not caught here and reach the caller.
        /// </summary>
        public static List<UserAccount> LoadUsers()
        {
            AppEventSource.Log.LoadingUsers("");
            List<UserAccount> userFromRep = new List<UserAccount>();
            UserAccountRepository userRepository = new UserAccountRepository();
            lock (Utils._locker)
            {
                using (new NHibernateSessionContext())
                {
                    System.Transactions.TransactionOptions transactionOptions = new System.Transactions.TransactionOptions();
                    transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                    using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                    {
                        userFromRep = userRepository.Find().ToList();
                        trans.Complete();
                    }
                }
            }
            return userFromRep;
        }

        /// <summary>
        /// Makes the stored accounts match newList: stored accounts not found in newList are
        /// removed, accounts in newList not yet stored are added, and the whole resulting list is
        /// saved, all in one transaction; membership uses List.Contains and so UserAccount's
        /// Equals.
        /// </summary>
        public static void SaveUsers(List<UserAccount> newList)
        {
            try
            {
                lock (Utils._locker)
                {
                    AppEventSource.Log.SavingUsers("");
                    List<UserAccount> userFromRep = new List<UserAccount>();
                    UserAccountRepository userRepository = new UserAccountRepository();
                    AppEventSource.Log.SavingMeshNetwork("SaveUsers start");
                    using (new NHibernateSessionContext())
                    {
                        System.Transactions.TransactionOptions transactionOptions = new System.Transactions.TransactionOptions();
                        transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                        using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                        {
                            userFromRep = userRepository.Find().ToList();
                            // The delete list is worked out against the rows just read, before any
                            // additions, so an account is never both removed and added in the same
                            // call.
                            var listToDelete = userFromRep.Where(x => !newList.Contains(x)).ToList();
                            if (listToDelete != null && listToDelete.Count() > 0)
                            {
                                userRepository.Remove(listToDelete);
                                userFromRep = userFromRep.Except(listToDelete).ToList();
                            }
                            // This query is lazy and runs again at Count and at AddRange, both
                            // after the deletions have been taken out of userFromRep.
                            var users = newList.Where(x => !userFromRep.Contains(x));
                            if (users != null && users.Count() > 0)
                                userFromRep.AddRange(users);

                            // Saves the existing accounts as well as the new ones, so changes made
                            // to already stored accounts are written too.
                            userRepository.Save(userFromRep);
                            trans.Complete();
                        }
                    }
                }
                AppEventSource.Log.SavingMeshNetwork("SaveUsers end");
            }
            catch (System.Exception e)
            {
                // Failures are logged and not rethrown, and because Complete was not reached the
                // scope does not commit the removals.
                AppEventSource.Log.ErrorOpeningDB("SaveUsers " + e.Message + " - " + e.InnerException?.Message);
            }
        }
        /// <summary>
        /// Not wrapped in a try, so errors reach the caller; user.Name is read before the lock is
        /// taken, so a null user throws before any database work starts.
        /// </summary>
        public static void RemoveUser(UserAccount user)
        {
            AppEventSource.Log.RemovingUsers(user.Name);
            lock (Utils._locker)
            {
                UserAccountRepository userRepository = new UserAccountRepository();

                using (new NHibernateSessionContext())
                {
                    System.Transactions.TransactionOptions transactionOptions = new System.Transactions.TransactionOptions();
                    transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                    using (System.Transactions.TransactionScope trans = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, transactionOptions))
                    {                     
                        userRepository.Remove(user);
                        trans.Complete();
                    }
                }
            }
        }
    }
}
