/*
 * Same int values as Common.MeshDB.PGMStatus; only NotReaded names zero.
 */
namespace Common.MeshDTO
{
    public enum PGMStatus : int
    {
        NotReaded = 0,
        On = 1,
        Off = 2
    }
}
