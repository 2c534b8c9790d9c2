// Stand-in for the Unity engine: Transform, RectTransform and RectTransformUtility (plain stored values).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A node of the hierarchy. position is the parent's position plus localPosition (no rotation or
    /// scale is applied to children); rotation is stored as given.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_rotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 position
        {
            get { return parentT == null ? m_localPosition : parentT.position + m_localPosition; }
            set { m_localPosition = parentT == null ? value : value - parentT.position; }
        }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Quaternion rotation { get { return m_rotation; } set { m_rotation = value; } }
        public Vector3 eulerAngles { get { return m_rotation.eulerAngles; } set { m_rotation = Quaternion.Euler(value); } }
        public Vector3 up { get { return m_rotation * Vector3.up; } }
        public void Rotate(float xAngle, float yAngle, float zAngle) { m_rotation = m_rotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (IsDead(parent)) parent = null;
            for (var p = parent; p != null; p = p.parentT)
                if (p == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (parentT != null) parentT.children.Remove(this);
            parentT = parent;
            if (parent != null) parent.children.Add(this);
            if (worldPositionStays) position = world;
            PlayerLoop.HierarchyActiveChanged(go, was);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A root transform reports 0 here, and SetAsFirstSibling or SetAsLastSibling leave it
        /// where it is, while Unity orders root objects among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
        public void SetAsFirstSibling() { MoveTo(0); }
        public void SetAsLastSibling() { if (parentT != null) MoveTo(parentT.children.Count - 1); }
        void MoveTo(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(index, this);
        }
    }

    /// <summary>
    /// anchoredPosition is localPosition's x and y. The rect's size is sizeDelta plus the parent's
    /// size times (anchorMax - anchorMin), as in Unity.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        Vector2 Size
        {
            get
            {
                var p = parentT as RectTransform;
                Vector2 ps = p == null ? Vector2.zero : p.Size;
                return new Vector2(ps.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x, ps.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y);
            }
        }
        public Rect rect
        {
            get { Vector2 s = Size; return new Rect(-m_pivot.x * s.x, -m_pivot.y * s.y, s.x, s.y); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(m_sizeDelta.x * m_pivot.x, m_sizeDelta.y * m_pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                m_sizeDelta = m_sizeDelta - d;
                anchoredPosition += new Vector2(d.x * (1f - m_pivot.x), d.y * (1f - m_pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(m_sizeDelta.x * (1f - m_pivot.x), m_sizeDelta.y * (1f - m_pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                m_sizeDelta = m_sizeDelta + d;
                anchoredPosition += new Vector2(d.x * m_pivot.x, d.y * m_pivot.y);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, around position (no rotation or scale).</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = p + new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = p + new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = p + new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = p + new Vector3(r.x + r.width, r.y, 0f);
        }

        internal bool Contains(Vector3 worldPoint)
        {
            Rect r = rect;
            Vector3 p = worldPoint - position;
            return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
        }
    }

    /// <summary>Screen space is world space here (Camera.WorldToScreenPoint is the identity).</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Both methods ignore cam and always return true, while Unity projects through the camera
        /// and returns false when the point does not meet the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
