namespace Common
{
    /// <summary>
    /// The client's access rules: the operations that AuthProvider checks, the operations each user
    /// type (Definitions.UserTypes) is granted, and the stored form of a password.
    /// </summary>
    public static class ACL
    {
        /// <summary>User accounts (the users panel).</summary>
        public const string CAN_MASTER = "CAN_MASTER";
        /// <summary>Changes to the network, such as moving a radio.</summary>
        public const string CAN_SUPERVISOR = "CAN_SUPERVISOR";

        /// <summary>
        /// The operations granted to a user type, for AuthProvider.Initialize: Master has all,
        /// Supervisor the network changes, Operador none; any other value (no user) none.
        /// </summary>
        public static object[] GetPermissions(int userType)
        {
            switch (userType)
            {
                case 0: // Master
                    return new object[] { CAN_MASTER, CAN_SUPERVISOR };
                case 1: // Supervisor
                    return new object[] { CAN_SUPERVISOR };
                default:
                    return new object[0];
            }
        }

        /// <summary>
        /// The password as UserAccount.Password stores it and as the login sends it (MD5, hex). The
        /// type is not part of the hash, so a user logs in with name and password alone.
        /// </summary>
        public static string GetMd5HashPassword(int userType, string password)
        {
            return Utils.GetAuthenticationHash(password);
        }
    }
}
