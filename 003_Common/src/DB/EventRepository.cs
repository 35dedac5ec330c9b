/*
 * Repository of Event entities, built with or without a name for its base repository.
 */
using Common.DBSupport;
using Common.MeshDB;
using System;

namespace Common.DB
{
    public class EventRepository : GenericRepository<Event>
    {
        public EventRepository(String name) : base(name) { }
        public EventRepository() { }
    }
}
