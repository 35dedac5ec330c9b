/*
 * Stores an application user with a name, a password and a numeric type, and resolves the type to
 * its label.
 */
using System;
using Common.Communication;

namespace Common.Mesh
{
    [Serializable]
    public class UserAccount
    {
        public virtual long Id { get; set; }
        public virtual int Version { get; set; }

        public UserAccount() { }

        public UserAccount(string name, string password, int type)
		{
            Name = name;
            Password = password;
            Type = type;
        }

        public virtual string Name { get; set; }
        public virtual string Password { get; set; }
        public virtual int Type { get; set; }

        public virtual string TypeString
        {
            get
            {
                // Indexes Definitions.UserTypes with Type, so Type must be a valid key there; each
                // read repeats the lookup.
                return Definitions.UserTypes[Type];
            }
        }
    }
}
