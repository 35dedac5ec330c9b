/*
 * Repository for MasterRadio records, with all data access inherited from the generic base
 * repository.
 */
using Common.DBSupport;
using Common.MeshDB;
using NHibernate.Linq;

namespace Common.DB {
	public class MasterRadioRepository : GenericRepository<MasterRadio> {
		public MasterRadioRepository(string name) : base(name) {
		}
		public MasterRadioRepository() {
		}
	}
}
