/*
 * Partition states as ints; 3–5 are On variants and 0 means not read.
 */
namespace Common.MeshDTO
{
    public enum PartitionStatus : int
    {
        NotReaded = 0,
        On = 1,
        Off = 2,
        OnStay = 3,
        OnSleep = 4,
        OnWaitExit = 5
    }
}
