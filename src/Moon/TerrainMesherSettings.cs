/*
 * Serializable set of tuning numbers for terrain meshing that covers adaptive subdivision limits
 * and two angle caps, so Unity can store it inside components.
 */
using System;
using UnityEngine;

namespace Moon
{
    [Serializable]
    public struct TerrainMesherSettings
    {
        public int AdaptiveSubdivisionSampleCount;

        public int AdaptiveSubdivisionMaxDepth;

        public float AdaptiveSubdivisionThreshold;

        public float AdaptiveSubidivisionMinEdgeSize;

        public float MaxRotateAngle;

        public float MaxPerpendicularAngle;
    }
}
