// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == null)
            {
                // a destroyed parent counts as none
                p = null;
            }
            for (Transform t = p; t != null; t = t.parentT)
            {
                if (t == this)
                {
                    Debug.LogError("Can't make '" + name + "' a child of itself or of its own child.");
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                GameObject.Propagate(gameObject, !wasActive);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        internal void CopyLocal(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
            RectTransform to = this as RectTransform;
            if (to != null && from is RectTransform)
            {
                to.sizeDelta = ((RectTransform)from).sizeDelta;
            }
        }

        // Replaces old in the hierarchy (used when a GameObject's Transform becomes a RectTransform).
        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentT = old.parentT;
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentT = this;
            }
            old.children.Clear();
            old.parentT = null;
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            // A root object always gives 0 here, unlike Unity, where each root object has its own
            // index among the scene's root objects.
            return parentT == null ? 0 : parentT.children.IndexOf(this);
        }

        public void SetAsLastSibling()
        {
            // A root object stays where it is here, unlike Unity, which moves it to the end of the
            // scene's root objects.
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT.children.Add(this);
            }
        }

        public Transform root
        {
            get { return parentT == null ? this : parentT.root; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentT == null ? local : parentT.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return localToWorldMatrix.MultiplyPoint3x4(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return worldToLocalMatrix.MultiplyPoint3x4(point);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }
}
