/*
 * Repository for UserAccount entities; the parameterless constructor uses the default empty
 * session name.
 */
using Common.DBSupport;
using Common.MeshDB;
using System;

namespace Common.DB
{
    public class UserAccountRepository : GenericRepository<UserAccount>
    {
        public UserAccountRepository(String name) : base(name) {}
        public UserAccountRepository() { }
    }
}
