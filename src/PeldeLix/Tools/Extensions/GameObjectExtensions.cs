/*
 * Helpers for Unity game objects: one collects a game object's direct children into an array in
 * child-index order, the other caps a 2D rigidbody's speed by means of the Vector2 ClampMagnitude
 * extension.
 */
namespace PeldeLix.Tools.Extensions {
    using UnityEngine;

    public static class GameObjectExtensions {
        public static GameObject[] GetChildren (this GameObject go) {
            Transform objectTransform = go.transform;
            int count = objectTransform.childCount;

            GameObject[] children = new GameObject[count];
            for (int i = 0; i < count; i++) {
                children[i] = go.transform.GetChild (i).gameObject;
            }

            return children;
        }

        public static void ClampVelocity (this Rigidbody2D rigidbody, float value) {
            var clampedVelocity = rigidbody.velocity.ClampMagnitude (value);
            // A NaN in either component means the clamp produced no usable vector, so the current
            // velocity is kept as it is.
            if (float.IsNaN (clampedVelocity.x) || float.IsNaN (clampedVelocity.y)) {
                return;
            }
            rigidbody.velocity = clampedVelocity;
        }
    }
}
