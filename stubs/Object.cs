// Stand-in for the Unity engine: objects, the scene's hierarchy, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        /// <summary>False for null and for destroyed objects; a component dies with its GameObject.</summary>
        public static implicit operator bool(Object o) =>
            o != null && !(o is Component c ? c.gameObject : o).destroyed;

        /// <summary>The GameObject is gone at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.toDestroy.Add((GameObject)obj);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject clone = ((GameObject)(Object)original).Clone(null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return (T)(Object)clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A root of the loaded scene, or a child of parent.</summary>
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            transform = new Transform { gameObject = this, parent = parent?.transform };
            (parent == null ? Engine.roots : parent.transform.children).Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Active objects of the loaded scene only.</summary>
        public static GameObject Find(string name) =>
            Engine.Active(Engine.roots).FirstOrDefault(o => o.name == name);

        internal GameObject Clone(GameObject parent)
        {
            GameObject copy = new GameObject(name, parent) { activeSelf = activeSelf };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (Component component in components)
            {
                component.CopyTo(copy);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(copy);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>Itself first, then its active children, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null && child.gameObject.activeSelf)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        internal void CopyTo(GameObject target)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            if (copy is MonoBehaviour behaviour)
            {
                behaviour.started = false;
            }
            target.components.Add(copy);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Each transform keeps its own world position here, so moving a parent does not move its
        /// children, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;

        public Quaternion localRotation
        {
            // The same value as rotation here, whatever the parent, while Unity's localRotation is
            // relative to the parent.
            get => rotation;
            set => rotation = value;
        }

        public Transform Find(string name) => children.Find(child => child.gameObject.name == name);

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Calls the method by name after time seconds of game time, then every repeatRate.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            void Schedule(double due) => Engine.schedule.Add((this, due, () =>
            {
                Engine.Send(this, methodName);
                Schedule(due + repeatRate);
            }));
            Schedule(Time.time + time);
        }

        /// <summary>Runs the named coroutine to its first yield; each WaitForSeconds resumes it in game time.</summary>
        public void StartCoroutine(string methodName) =>
            Step((IEnumerator)GetType().GetMethod(methodName, Engine.Flags).Invoke(this, null));

        void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Every yielded value is cast to WaitForSeconds here, so a yield return null
                // fails, whereas Unity resumes it in the next frame.
                Engine.schedule.Add((this, Time.time + ((WaitForSeconds)routine.Current).seconds, () => Step(routine)));
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
