using System;
using UnityEngine;

namespace Moon
{
    /// <summary>
    /// A serializable reference to a component; the default value is unset.
    /// </summary>
    [Serializable]
    public struct MoonReference<T> where T : Component
    {
        [SerializeField]
        private T m_value;

        public MoonReference(T value)
        {
            m_value = value;
        }

        public Transform transform => m_value.transform;

        public Vector3 position => m_value.transform.position;

        public bool IsSet()
        {
            return m_value != null;
        }

        public bool IsNull()
        {
            return m_value == null;
        }
    }
}
