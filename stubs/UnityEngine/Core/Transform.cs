// Stand-in for Unity's Transform and RectTransform (headless): local values, parent hierarchy, world values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value.Normalized(); } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
            set { localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale { get { return parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            p = localRot * Vector3.Scale(localScl, p) + localPos;
            return parentRef == null ? p : parentRef.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentRef != null) p = parentRef.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        #region Hierarchy

        public Transform parent { get { return parentRef; } set { SetParent(value, true); } }

        public Transform root { get { return parentRef == null ? this : parentRef.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (worldPositionStays)
            {
                var pos = position;
                var rot = rotation;
                var scale = lossyScale;
                SetParentRaw(p);
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            else SetParentRaw(p);
            gameObjectRef.Refresh();
        }

        internal void SetParentRaw(Transform p)
        {
            if (parentRef == p) return;
            for (var a = p; a != null; a = a.parentRef) if (a == (object)this) return;
            parentRef?.children.Remove(this);
            parentRef = p;
            p?.children.Add(this);
            gameObjectRef.scene = p == null ? SceneManagement.SceneManager.GetActiveScene() : default(SceneManagement.Scene);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        // AddComponent<RectTransform>() on a plain Transform: the new one takes its place.
        internal void ReplaceWith(Transform t)
        {
            t.localPos = localPos; t.localRot = localRot; t.localScl = localScl;
            t.parentRef = parentRef; t.children = children;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(this)] = t;
            foreach (var c in children) c.parentRef = t;
            var go = gameObjectRef;
            go.components[go.components.IndexOf(this)] = t;
            go.transformRef = t;
            t.gameObjectRef = go;
            destroyed = true;
        }

        #endregion

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public void GetWorldCorners(Vector3[] corners)
        {
            var s = lossyScale;
            var half = new Vector3(sizeDelta.x * 0.5f * s.x, sizeDelta.y * 0.5f * s.y, 0f);
            var p = position;
            var r = rotation;
            corners[0] = p + r * new Vector3(-half.x, -half.y);
            corners[1] = p + r * new Vector3(-half.x, half.y);
            corners[2] = p + r * new Vector3(half.x, half.y);
            corners[3] = p + r * new Vector3(half.x, -half.y);
        }
    }
}
