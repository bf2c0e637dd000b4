/*
 * Defines the random source interface used here, plus a helper that builds a random Vector2.
 */
using UnityEngine;

namespace Moon {
    public interface IRng {
        uint GetNext();
        float GetNextFloat();
        uint GetInRange(uint min, uint max);
        float GetFloatInRange(float min, float max);
    }

    public static class IRngExtensions {
        /// <summary>
        /// Each coordinate lies between its min and max.
        /// </summary>
        public static Vector2 Range2D(this IRng rng, Vector2 min, Vector2 max) {
            // Draws x before y, so it advances the generator twice.
            return new Vector2(rng.GetFloatInRange(min.x, max.x), rng.GetFloatInRange(min.y, max.y));
        }
    }
}
