/*
 * Bit flags for a master radio's status; combine with bitwise OR, e.g. 3.
 */
using System;

namespace Common
{
    // Bits of MasterRadio.StatusFlags.
    [Flags]
    public enum FlagsDefinitions : int
    {
        OK = 1,
        NoCommAutomation = 2
    }
}
