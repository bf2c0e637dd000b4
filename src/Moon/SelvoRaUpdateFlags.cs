/*
 * Each member is a distinct power of two, so members combine freely as bits.
 */
using System;

namespace Moon
{
    [Flags]
    public enum SelvoRaUpdateFlags
    {
        Enabled = 1,
        Simulate = 2,
        UpdateMesh = 4,
        AllowParallelSimulation = 8,
        UseSecondaryTarget = 16
    }
}
