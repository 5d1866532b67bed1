// Stand-in for UnityEngine.Transform (Unity engine): the hierarchy and the pose. Each transform
// keeps its local position, rotation and scale; world values are composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here, whereas
            // Unity throws its own UnityException for a child out of bounds.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Walks a snapshot of the children, so children added, removed or moved during a
            // foreach do not change what it visits; Unity's enumerator walks the live child list
            // by index.
            return children.ToArray().GetEnumerator();
        }

        public Vector3 position
        {
            get { return parentValue is null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue is null ? localRotation : Quaternion.Multiply(parentValue.rotation, localRotation); }
            set { localRotation = parentValue is null ? value : Quaternion.Multiply(Quaternion.Inverse(parentValue.rotation), value); }
        }

        // As Unity, the product of the scales up the chain (exact without skew).
        public Vector3 lossyScale
        {
            get { return parentValue is null ? localScale : Vector3.ScaleBy(parentValue.lossyScale, localScale); }
        }

        public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }

        public Vector3 up { get { return Quaternion.Rotate(rotation, Vector3.up); } }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + Quaternion.Rotate(localRotation, Vector3.ScaleBy(localScale, point));
            return parentValue is null ? p : parentValue.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentValue is not null)
                point = parentValue.InverseTransformPoint(point);
            Vector3 p = Quaternion.Rotate(Quaternion.Inverse(localRotation), point - localPosition);
            return Divide(p, localScale);
        }

        private static Vector3 Divide(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x != 0 ? v.x / scale.x : 0, scale.y != 0 ? v.y / scale.y : 0, scale.z != 0 ? v.z / scale.z : 0);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentValue))
                return;
            for (Transform t = parent; t is not null; t = t.parentValue)
                if (ReferenceEquals(t, this))
                    return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Reparent(parent);
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                localScale = parent is null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            Player.RefreshTree(gameObject);
        }

        // Moves this transform to the end of the new parent's children; no pose change, no messages.
        internal void Reparent(Transform parent)
        {
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = Quaternion.Multiply(localRotation, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + Quaternion.Rotate(turn, position - point);
            rotation = Quaternion.Multiply(turn, rotation);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0)
                rotation = Quaternion.LookRotation(direction);
        }
    }
}
