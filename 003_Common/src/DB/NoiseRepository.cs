/*
 * Repository for NoiseInfo records, relying wholly on the generic base repository.
 */
using Common.DBSupport;
using Common.MeshDB;

namespace Common.DB {
	public class NoiseRepository : GenericRepository<NoiseInfo> {
		public NoiseRepository(string name) : base(name) {
		}
		public NoiseRepository() {
		}
	}
}
