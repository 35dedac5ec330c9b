/*
 * Maps UserAccount entities to the UserAccount table with NHibernate's by-code mapping; name,
 * password and type each go to a same-named column.
 */
using NHibernate.Mapping.ByCode.Conformist;
using System;
using NHibernate.Mapping.ByCode;
using Common.MeshDB;

namespace Common.Mappings
{
    public class UserAccountMap : ClassMapping<UserAccount>
    {
        public UserAccountMap()
        {
            Table("UserAccount");

            Id(x => x.Id, m =>
            {
                m.Column("Id");
                m.Generator(Generators.HighLow);
            });

            Version(x => x.Version, m =>
            {
                m.Column("Version");
            });

            // Column names are given explicitly, so renaming one of these properties leaves the
            // table schema unchanged.
            Property(x => x.Name, m =>
            {
                m.Column("Name");
            });

            Property(x => x.Password, m =>
            {
                m.Column("Password");
            });

            Property(x => x.Type, m =>
            {
                m.Column("Type");
            });
        }
    }
}
