/*
 * Math helpers on floats and vectors: angle-to-direction conversion, tolerance comparison, 2D
 * rotation and magnitude capping for 2D and 3D vectors.
 */
namespace PeldeLix.Tools.Extensions {
    using System;
    using UnityEngine;

    public static class ValueExtension {
        /// <summary>
        /// Gives the unit vector at that angle from the +x axis, e.g. 90 gives about (0, 1).
        /// </summary>
        public static Vector2 DegreeToVector2 (this float degree) {
            return (degree * Mathf.Deg2Rad).RadianToVector2 ();
        }

        public static Vector2 RadianToVector2 (this float radian) {
            return new Vector2 (Mathf.Cos (radian), Mathf.Sin (radian));
        }

        /// <summary>
        /// Determines if a float value is within a certain range of another value.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="epsilon">How far away the two floats can be to return true.</param>
        /// <returns>True if a is within epsilon of b; else false.</returns>
        public static bool AlmostEqual (this float a, float b, float epsilon) {
            // The comparison is strict, so a difference exactly equal to epsilon returns false.
            return Math.Abs (a - b) < epsilon;
        }

        /// <summary>
        /// Rotates counterclockwise for positive degrees, e.g. (1, 0) by 90 gives about (0, 1).
        /// </summary>
        public static Vector2 Rotate (this Vector2 v, float degrees) {
            float sin = Mathf.Sin (degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos (degrees * Mathf.Deg2Rad);

            // The originals are saved because v.x is overwritten before v.y is computed from it.
            float tx = v.x;
            float ty = v.y;

            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }
        /// <summary>
        /// Scales all components by the same ratio so the direction is kept, e.g. (3, 4, 0) with
        /// value 2 has magnitude 5 and becomes (1.2, 1.6, 0); a vector already shorter than value
        /// is scaled by 1.
        /// </summary>
        public static Vector3 ClampMagnitude (this Vector3 vector, float value) {
            var originalMagnitude = vector.magnitude;
            // A zero vector is returned at once, which avoids dividing by zero below.
            if (originalMagnitude == 0) {
                return vector;
            }
            var clampedMagnitude = Mathf.Clamp (originalMagnitude, 0, value);
            vector.x *= clampedMagnitude / originalMagnitude;
            vector.y *= clampedMagnitude / originalMagnitude;
            vector.z *= clampedMagnitude / originalMagnitude;
            return vector;
        }

        /// <summary>
        /// Same as the Vector3 version without z, e.g. (3, 4) with value 2 becomes (1.2, 1.6).
        /// </summary>
        public static Vector2 ClampMagnitude (this Vector2 vector, float value) {
            var originalMagnitude = vector.magnitude;
            if (originalMagnitude == 0) {
                return vector;
            }

            var clampedMagnitude = Mathf.Clamp (originalMagnitude, 0, value);
            vector.x *= clampedMagnitude / originalMagnitude;
            vector.y *= clampedMagnitude / originalMagnitude;
            return vector;
        }
    }
}
