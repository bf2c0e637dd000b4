/*
 * Property attribute that carries a height offset; the sole constructor always replaces the 0.5
 * default.
 */
using UnityEngine;

namespace Moon
{
    public class TransformForBoneSelection : PropertyAttribute
    {
        public float HeightOffset = 0.5f;

        public TransformForBoneSelection(float heightOffset)
        {
            HeightOffset = heightOffset;
        }
    }
}
