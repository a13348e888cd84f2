// Stand-in for Unity's UnityEngine core objects: Object, GameObject, Component, Behaviour, MonoBehaviour,
// CanvasGroup, TextAsset and the inspector attributes. The lifecycle itself is run by Lifecycle/Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        private string _name = "";

        internal bool destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Immediate: OnDisable (if enabled), then OnDestroy, then the object compares equal to null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyAll();
            }
            else if (obj is Component component)
            {
                component.gameObject.DestroyComponent(component);
            }
            else if (obj != null)
            {
                obj.destroyed = true;
            }
        }

        /// <summary>
        /// There is one scene and nothing is unloaded, so this does nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    /// <summary>
    /// A named object holding components; active by default. There is no hierarchy.
    /// </summary>
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Host.Objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public GameObject gameObject => this;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the components named by [RequireComponent] first, then this one; a MonoBehaviour gets Awake
        /// and OnEnable when the GameObject is active (else when it is first activated), and Start before its first frame.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.requiredType) == null)
                {
                    AddComponent(require.requiredType);
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            _components.Add(component);
            component.HostAdded();
            if (component is MonoBehaviour behaviour)
            {
                Host.Behaviours.Add(behaviour);
                if (activeSelf)
                {
                    behaviour.Wake();
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in _components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// false: OnDisable on every enabled MonoBehaviour and their coroutines stop; true: OnEnable.
        /// </summary>
        public void SetActive(bool value)
        {
            if (destroyed || activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            foreach (var component in _components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    if (value)
                    {
                        behaviour.Wake();
                    }
                    else
                    {
                        behaviour.Disable();
                    }
                }
            }
        }

        internal void DestroyAll()
        {
            if (destroyed)
            {
                return;
            }
            foreach (var component in _components.ToArray())
            {
                DestroyComponent(component);
            }
            destroyed = true;
            Host.Objects.Remove(this);
        }

        internal void DestroyComponent(Component component)
        {
            if (component.destroyed)
            {
                return;
            }
            if (component is MonoBehaviour behaviour)
            {
                behaviour.Disable();
                Host.SendMessage(behaviour, "OnDestroy");
                Host.Behaviours.Remove(behaviour);
            }
            component.HostDestroyed();
            component.destroyed = true;
            _components.Remove(component);
        }
    }

    /// <summary>
    /// Something attached to a GameObject; its name is the GameObject's.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// Called right after the component is attached, before Awake (the stand-ins' own bookkeeping).
        /// </summary>
        internal virtual void HostAdded()
        {
        }

        /// <summary>
        /// Called after OnDestroy (the stand-ins' own bookkeeping).
        /// </summary>
        internal virtual void HostDestroyed()
        {
        }
    }

    public class Behaviour : Component
    {
    }

    /// <summary>
    /// Base of the scripts. The script messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy,
    /// OnApplicationPause) are the scripts' own methods, found by name; this class declares none of them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool isEnabled;
        internal bool started;

        /// <summary>
        /// Runs the first step now; the rest runs in the frames (see Host).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (destroyed || !gameObject.activeSelf)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Host.Coroutines.Add(coroutine);
            Host.Advance(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Awake once, when the GameObject is first active (so a scene can set fields on an inactive
        /// object first), then OnEnable.
        /// </summary>
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Host.SendMessage(this, "Awake");
            }
            if (!destroyed && gameObject.activeSelf)
            {
                Enable();
            }
        }

        internal void Enable()
        {
            if (!isEnabled)
            {
                isEnabled = true;
                Host.SendMessage(this, "OnEnable");
            }
        }

        internal void Disable()
        {
            if (isEnabled)
            {
                isEnabled = false;
                Host.SendMessage(this, "OnDisable");
            }
            Host.StopCoroutines(this);
        }
    }

    /// <summary>
    /// Only its alpha, which DOTween's DOFade tweens.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>
    /// A text asset, as Addressables loads it.
    /// </summary>
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// AddComponent adds the required component first when the GameObject lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            requiredType = requiredComponent;
        }

        internal Type requiredType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
