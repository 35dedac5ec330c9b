/*
 * Repository for MeshNetwork records that adds a lookup for the single network with no name.
 */
using System.Linq;
using Common.DBSupport;
using Common.MeshDB;
using NHibernate.Linq;

namespace Common.DB {
	public class MeshNetworkRepository : GenericRepository<MeshNetwork> {
		public MeshNetworkRepository(string name) : base(name) {
		}
		public MeshNetworkRepository() {
		}

		public MeshNetwork FindNet() {
			// Picks the network whose Name is null or empty and eager-loads its master radios and
			// each one's radios in the same query; returns null when none match.
			return Session.Query<MeshNetwork>().Where(x =>x.Name == null || x.Name == "").FetchMany(y => y.MasterRadios).ThenFetchMany(z => z.Radios).SingleOrDefault();
		}
	}
}
