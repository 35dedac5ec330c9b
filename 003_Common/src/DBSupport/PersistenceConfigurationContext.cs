namespace Common.DBSupport
{
    /// <summary>
    /// Holds the configurations built in code. While none is built, Providers reads the
    /// session factory from the application config.
    /// </summary>
    public static class PersistenceConfigurationContext
    {
        private static readonly IPersistenceConfigurationData data = new PersistenceConfigurationData();

        /// <summary>
        /// The configurations built in code; null while there is none.
        /// </summary>
        public static IPersistenceConfigurationData Current
        {
            get { return PersistenceConfigurationData.CountConfigurations() > 0 ? data : null; }
        }

        /// <summary>
        /// Where configurations are built in code (SetProperty, AddAssembly).
        /// </summary>
        public static IPersistenceConfigurationData Data
        {
            get { return data; }
        }
    }
}
