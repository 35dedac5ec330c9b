/*
 * Holds a user's name, password and numeric type, and is marked serializable.
 */
using Common.DBSupport;
using Common.Communication;
using System;

namespace Common.MeshDB
{
    [Serializable]
    public class UserAccount : GenericEntity
    {
        public UserAccount() //Explicit constructor
        {
        }
        public UserAccount(string name, string password,int type)//Constructor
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
            // Type is used as the key into Definitions.UserTypes to get the display name.
            get { return Definitions.UserTypes[Type]; }
        }
    }
}
