/*
 * Repository that saves, merges, removes and evicts RSSIInfo entities through a named session.
 */
using Common.DBSupport;
using Common.MeshDB;
using System;

namespace Common.DB
{
    public class RSSIRepository : GenericRepository<RSSIInfo>
    {
        public RSSIRepository(String name) : base(name) { }
        public RSSIRepository() { }
    }
}
