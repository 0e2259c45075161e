// Stand-in for the Unity engine: the transform hierarchy, with world values through the parents.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        [field: SerializeField] public Vector3 localPosition { get; set; }

        [field: SerializeField] public Quaternion localRotation { get; set; } = Quaternion.identity;

        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return Quaternion.Rotate(rotation, Vector3.forward); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return Quaternion.Rotate(rotation, Vector3.up); }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right
        {
            get { return Quaternion.Rotate(rotation, Vector3.right); }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        internal Transform root => m_Parent == null ? this : m_Parent.root;

        internal Vector3 lossyScale =>
            m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        // Keeps the world position, rotation and scale, as the engine does.
        public void SetParent(Transform p)
        {
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            Attach(p);
            position = pos;
            rotation = rot;
            var ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
        }

        static float Divide(float a, float b) => b == 0 ? a : a / b;

        // Reparents keeping the local values.
        internal void Attach(Transform p)
        {
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (p != null && p.gameObject.InScene) Engine.Wake(gameObject);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var local = localPosition + Quaternion.Rotate(localRotation, Vector3.Scale(localScale, position));
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            var v = Quaternion.Rotate(Quaternion.Inverse(localRotation), p - localPosition);
            return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
        }

        public void LookAt(Transform target) => LookAt(target, Vector3.up);

        public void LookAt(Transform target, Vector3 worldUp)
        {
            if (target) rotation = Quaternion.LookRotation(target.position - position, worldUp);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(xAngle, yAngle, zAngle, Space.Self);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            var euler = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self) localRotation = localRotation * euler;
            else rotation = euler * rotation;
        }

        public void Translate(Vector3 translation) => position += Quaternion.Rotate(rotation, translation);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.name == part);
            }
            return t;
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, where
        /// Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        internal IEnumerable<Transform> Tree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }
}
