// Stand-in for UnityEngine.Transform: parent and children, sibling order, Find by path, and
// positions where world = parent's world + parent's scale times local (no rotation is applied).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// This is a stored value only: setting it rotates nothing, unlike Unity's property, which
        /// converts to and from the rotation.
        /// </summary>
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 scale = lossyScale;
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (!worldPositionStays) return;
            position = world;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = _parent.lossyScale;
                Vector3 offset = value - _parent.position;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        List<Transform> Siblings()
        {
            if (_parent != null) return _parent.children;
            var roots = new List<Transform>();
            foreach (GameObject go in Engine.gameObjects)
                if (go.transform._parent == null) roots.Add(go.transform);
            return roots;
        }

        public int GetSiblingIndex() { return Siblings().IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (_parent != null)
            {
                children.Remove(this);
                _parent.children.Remove(this);
                _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
                return;
            }
            List<Transform> roots = Siblings();
            roots.Remove(this);
            Engine.gameObjects.Remove(gameObject);
            int at = index >= roots.Count ? Engine.gameObjects.Count : Engine.gameObjects.IndexOf(roots[Mathf.Max(index, 0)].gameObject);
            Engine.gameObjects.Insert(at, gameObject);
        }

        /// <summary>Finds a descendant by a path of names such as "View/Image", inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(child => child.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal List<T> GetComponentsInTree<T>() where T : Component
        {
            var found = new List<T>();
            foreach (Component c in gameObject.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in children) found.AddRange(child.GetComponentsInTree<T>());
            return found;
        }
    }
}
