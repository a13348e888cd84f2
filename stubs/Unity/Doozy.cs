// Stand-in for the Doozy UI Manager package: UIView containers and their database, UIButton behaviours,
// signals, and the Doozy namespaces named only in using lines.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Runtime.UIManager.Containers
{
    /// <summary>
    /// The (Category, Name) the scripts look a view up by.
    /// </summary>
    public class UIViewId
    {
        public string Category;
        public string Name;

        public UIViewId()
        {
        }

        public UIViewId(string category, string name)
        {
            Category = category;
            Name = name;
        }
    }

    /// <summary>
    /// A container that is hidden until shown. Showing and hiding are instant and leave the GameObject as it
    /// is; OnShowCallback is raised when the container goes from hidden to visible.
    /// </summary>
    public class UIContainer : MonoBehaviour
    {
        public UnityEvent OnShowCallback = new UnityEvent();

        public bool isVisible { get; private set; }

        public void Show() => InstantShow();

        public void Hide() => InstantHide();

        public void Hide(bool instant) => InstantHide();

        public void InstantShow()
        {
            if (isVisible)
            {
                return;
            }
            isVisible = true;
            OnShowCallback.Invoke();
        }

        public void InstantHide()
        {
            isVisible = false;
        }
    }

    public class UIView : Internal.UIContainerComponent<UIView>
    {
        public UIViewId Id = new UIViewId();
    }
}

namespace Doozy.Runtime.UIManager.Containers.Internal
{
    /// <summary>
    /// database holds every live container of type T, from the moment it is added (before its Awake) until
    /// it is destroyed.
    /// </summary>
    public class UIContainerComponent<T> : UIContainer where T : UIContainer
    {
        public static readonly List<T> database = new List<T>();

        internal override void HostAdded() => database.Add(this as T);

        internal override void HostDestroyed() => database.Remove(this as T);
    }
}

namespace Doozy.Runtime.UIManager
{
    /// <summary>
    /// One reaction of a button; a tap on the button invokes the PointerClick behaviour's Event.
    /// </summary>
    public class UIBehaviour
    {
        public enum Name
        {
            PointerClick,
        }

        public UIBehaviour(Name behaviourName)
        {
            this.behaviourName = behaviourName;
        }

        public Name behaviourName { get; }

        public UnityEvent Event { get; } = new UnityEvent();
    }

    public class UIBehaviours
    {
        private readonly List<UIBehaviour> _behaviours = new List<UIBehaviour>();

        /// <summary>
        /// The behaviour of that name, added when missing.
        /// </summary>
        public UIBehaviour AddBehaviour(UIBehaviour.Name behaviourName)
        {
            var behaviour = GetBehaviour(behaviourName);
            if (behaviour == null)
            {
                behaviour = new UIBehaviour(behaviourName);
                _behaviours.Add(behaviour);
            }
            return behaviour;
        }

        /// <summary>
        /// The behaviour of that name, or null.
        /// </summary>
        private UIBehaviour GetBehaviour(UIBehaviour.Name behaviourName) =>
            _behaviours.Find(behaviour => behaviour.behaviourName == behaviourName);
    }
}

namespace Doozy.Runtime.UIManager.Components
{
    public class UIButton : MonoBehaviour
    {
        public UIBehaviours behaviours { get; } = new UIBehaviours();
    }
}

namespace Doozy.Runtime.Signals
{
    public class Signal
    {
        internal Signal(SignalStream stream, string message)
        {
            this.stream = stream;
            this.message = message;
        }

        public SignalStream stream { get; }

        public string message { get; }

        /// <summary>
        /// Reaches the receivers connected to the (category, name) stream at the time of sending.
        /// </summary>
        public static bool Send(string streamCategory, string streamName, string message = "")
        {
            var stream = SignalStream.Get(streamCategory, streamName);
            stream.Send(new Signal(stream, message));
            return true;
        }
    }

    public class SignalStream
    {
        private static readonly Dictionary<(string, string), SignalStream> Streams = new Dictionary<(string, string), SignalStream>();
        private readonly List<SignalReceiver> _receivers = new List<SignalReceiver>();

        private SignalStream(string category, string name)
        {
            this.category = category;
            this.name = name;
        }

        public string category { get; }

        public string name { get; }

        /// <summary>
        /// The one stream of that (category, name), made on first use.
        /// </summary>
        public static SignalStream Get(string category, string name)
        {
            if (!Streams.TryGetValue((category, name), out var stream))
            {
                stream = new SignalStream(category, name);
                Streams[(category, name)] = stream;
            }
            return stream;
        }

        public void ConnectReceiver(SignalReceiver receiver)
        {
            if (!_receivers.Contains(receiver))
            {
                _receivers.Add(receiver);
            }
        }

        public void DisconnectReceiver(SignalReceiver receiver) => _receivers.Remove(receiver);

        internal void Send(Signal signal)
        {
            foreach (var receiver in _receivers.ToArray())
            {
                receiver.Receive(signal);
            }
        }

        internal static void Clear() => Streams.Clear();
    }

    public class SignalReceiver
    {
        private UnityAction<Signal> _onSignal;

        public SignalReceiver SetOnSignalCallback(UnityAction<Signal> callback)
        {
            _onSignal = callback;
            return this;
        }

        internal void Receive(Signal signal) => _onSignal?.Invoke(signal);
    }
}

namespace Doozy.Runtime.Mody
{
    /// <summary>
    /// Named only in using lines.
    /// </summary>
    public class ModyAction
    {
    }
}

namespace Doozy.Runtime.UIManager.Triggers
{
    /// <summary>
    /// Named only in using lines.
    /// </summary>
    public class UITrigger
    {
    }
}

namespace Doozy.Runtime.UIManager.Triggers.Events
{
    /// <summary>
    /// Named only in using lines.
    /// </summary>
    public class TriggerEvent
    {
    }
}

namespace Doozy.Runtime.UIElements.Extensions
{
    /// <summary>
    /// Named only in using lines.
    /// </summary>
    public static class VisualElementExtensions
    {
    }
}
