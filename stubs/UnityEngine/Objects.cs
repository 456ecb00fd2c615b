// Stand-in for the Unity engine's object model: objects, game objects and their components, as far
// as the plugins and the game's stand-in use them. Not the engine: no scene, frame loop or physics.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool m_destroyed;

        /// <summary>A destroyed object, like a missing one, tests false and equals null.</summary>
        public static implicit operator bool(Object obj) => obj is not null && !obj.m_destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null && !b) || (b is null && !a);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Destroys at once (the engine waits for the frame's end) and runs OnDestroy.</summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            obj.m_destroyed = true;
            if (obj is GameObject gameObject)
                gameObject.m_components.ForEach(Destroy);
            else
                SendMessage(obj, "OnDestroy");
        }

        /// <summary>Runs the most derived method of that name with no parameters, if there is one.</summary>
        internal static void SendMessage(Object obj, string methodName)
        {
            for (Type type = obj.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(obj, null);
                    return;
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public Transform transform { get; }

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        /// <summary>Adds the component and runs its Awake.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            m_components.Add(component);
            SendMessage(component, "Awake");
            return component;
        }

        /// <summary>The first live component that is a T, interfaces included.</summary>
        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
                if (component && component is T found)
                    return found;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>The rotated forward axis (0, 0, 1).</summary>
        public Vector3 forward => new Vector3(
            2f * (rotation.x * rotation.z + rotation.w * rotation.y),
            2f * (rotation.y * rotation.z - rotation.w * rotation.x),
            1f - 2f * (rotation.x * rotation.x + rotation.y * rotation.y));
    }

    public class MonoBehaviour : Component
    {
    }

    public class Rigidbody : Component
    {
        public Quaternion rotation;
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody;
    }
}
