// Stands in for Unity's engine: UnityEngine.Transform (the hierarchy, with local and world
// position, rotation and scale) and RectTransform (a plain size model, pivot at the centre).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPositionV = Vector3.zero;
        internal Quaternion localRotationQ = Quaternion.identity;
        internal Vector3 localScaleV = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        internal Transform root { get { return parentT == null ? this : parentT.root; } }

        public Vector3 localPosition { get { return localPositionV; } set { localPositionV = value; } }
        public Vector3 localScale { get { return localScaleV; } set { localScaleV = value; } }

        public Vector3 position
        {
            get { return parentT == null ? localPositionV : parentT.TransformPoint(localPositionV); }
            set { localPositionV = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotationQ : parentT.rotation * localRotationQ; }
            set { localRotationQ = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationQ.eulerAngles; }
            set { localRotationQ = Quaternion.Euler(value); }
        }

        // The product of the scales up the hierarchy (exact without rotation, as in Unity).
        internal Vector3 WorldScale
        {
            get { return parentT == null ? localScaleV : Vector3.Scale(parentT.WorldScale, localScaleV); }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPositionV + localRotationQ * Vector3.Scale(localScaleV, position);
            return parentT == null ? p : parentT.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentT == null ? position : parentT.InverseTransformPoint(position);
            p = Quaternion.Inverse(localRotationQ) * (p - localPositionV);
            return new Vector3(Divide(p.x, localScaleV.x), Divide(p.y, localScaleV.y), Divide(p.z, localScaleV.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotationQ = localRotationQ * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        // worldPositionStays keeps the world position, rotation and scale; else the local ones.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t != null; t = t.parentT)
            {
                if (t == this) return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = WorldScale;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p == null ? Vector3.one : p.WorldScale;
                localScaleV = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Lifecycle.SyncTree(gameObject);
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // A root counts as the first of its siblings.
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        /// <summary>
        /// On a root object this and SetAsLastSibling do nothing, and GetSiblingIndex always gives
        /// 0 for a root. In Unity a scene's root objects keep an order, and these calls move a root
        /// within it.
        /// </summary>
        public void SetAsFirstSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        // This object and its descendants, depth first, parents before children.
        internal List<GameObject> Subtree()
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(list);
            return list;
        }

        void AddSubtree(List<GameObject> list)
        {
            list.Add(gameObject);
            foreach (Transform child in children.ToArray()) child.AddSubtree(list);
        }

        // Self first, depth first, only objects that are active.
        internal T FindInChildren<T>()
        {
            if (!gameObject.ActiveChain) return default(T);
            T found = gameObject.GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in children)
            {
                found = child.FindInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // AddComponent<RectTransform> swaps the object's Transform for a RectTransform in place.
        internal void ReplaceWith(RectTransform replacement)
        {
            replacement.localPositionV = localPositionV;
            replacement.localRotationQ = localRotationQ;
            replacement.localScaleV = localScaleV;
            replacement.parentT = parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = replacement;
            replacement.children = children;
            foreach (Transform child in children) child.parentT = replacement;
            children = new List<Transform>();
            parentT = null;
            gameObject.Attach(replacement);
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField] private Vector2 m_Size = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The rect is always centred on the object and sized only by the stored size. Anchors and
        /// pivot, which Unity's rect and SetSizeWithCurrentAnchors take into account, play no part
        /// here, and anchorMin is only stored.
        /// </summary>
        public Rect rect { get { return new Rect(-m_Size.x / 2f, -m_Size.y / 2f, m_Size.x, m_Size.y); } }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_Size.x = size;
            else m_Size.y = size;
        }
    }
}
