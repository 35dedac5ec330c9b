/*
 * Int-backed PGM output states; NotReaded and NotRead both equal zero.
 */
namespace Common.MeshDB
{
    public enum PGMStatus : int
    {
        NotReaded = 0,
        NotRead = 0,
        On = 1,
        Off = 2
    }
}
