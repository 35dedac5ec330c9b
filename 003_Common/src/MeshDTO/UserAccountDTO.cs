/*
 * Serializable copy of a user account with a name, a password and a numeric type, without
 * UserAccount's ID, version or type label.
 */
using System;
using Common.Communication;

namespace Common.MeshDTO
{
    [Serializable]
    public class UserAccountDTO
    {
        public UserAccountDTO() { }

        public UserAccountDTO(string name, string password, int type)
        {
            Name = name;
            Password = password;
            Type = type;
        }

        public virtual string Name { get; set; }
        public virtual string Password { get; set; }
        public virtual int Type { get; set; }
    }
}
