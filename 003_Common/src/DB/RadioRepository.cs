/*
 * Repository for Radio entities, using a named session or the default unnamed one.
 */
using Common.DBSupport;
using Common.MeshDB;
using System;

namespace Common.DB
{
    public class RadioRepository : GenericRepository<Radio>
    {
        public RadioRepository(String name) : base(name) { }
        public RadioRepository() { }
    }
}
