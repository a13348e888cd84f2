// Stand-in for the Peppermint DataBinding package: bindable view models, commands, the observable list, the
// binding source registry, DataContext and ActiveStateModifier.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peppermint.DataBinding
{
    /// <summary>
    /// A view model on a GameObject; SetProperty stores and notifies only on change.
    /// </summary>
    public abstract class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            return Property.Set(this, PropertyChanged, ref field, value, propertyName);
        }
    }

    /// <summary>
    /// A plain view model (a list row); SetProperty stores and notifies only on change.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            return Property.Set(this, PropertyChanged, ref field, value, propertyName);
        }
    }

    internal static class Property
    {
        internal static bool Set<T>(object sender, PropertyChangedEventHandler changed, ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            changed?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    public interface ICommand
    {
        bool CanExecute();

        void Execute();
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute() => true;

        public void Execute() => _execute();
    }

    /// <summary>
    /// A list that raises CollectionChanged on Add, Insert, Remove, RemoveAt, Clear and item replacement.
    /// </summary>
    public class ObservableList<T> : IList<T>, INotifyCollectionChanged
    {
        private readonly List<T> _items = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                var old = _items[index];
                _items[index] = value;
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public void Add(T item) => Insert(_items.Count, item);

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = _items[index];
            _items.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            _items.Clear();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item) => _items.Contains(item);

        public int IndexOf(T item) => _items.IndexOf(item);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Raise(NotifyCollectionChangedEventArgs args) => CollectionChanged?.Invoke(this, args);
    }

    /// <summary>
    /// The binding sources by name.
    /// </summary>
    public class BindingManager
    {
        private readonly Dictionary<string, object> _sources = new Dictionary<string, object>();

        public static BindingManager Instance { get; } = new BindingManager();

        /// <summary>
        /// Registers the source under the name, replacing any source of that name.
        /// </summary>
        public void AddSource(object source, string name)
        {
            _sources[name] = source;
        }

        /// <summary>
        /// Removes every registration of the source.
        /// </summary>
        public void RemoveSource(object source)
        {
            foreach (var pair in new List<KeyValuePair<string, object>>(_sources))
            {
                if (ReferenceEquals(pair.Value, source))
                {
                    _sources.Remove(pair.Key);
                }
            }
        }

        /// <summary>
        /// The source registered under the name, or null.
        /// </summary>
        public object GetSource(string name) => _sources.TryGetValue(name, out var source) ? source : null;

        internal void Clear() => _sources.Clear();
    }

    /// <summary>
    /// The object a bound GameObject (e.g. a list row) shows.
    /// </summary>
    public class DataContext : MonoBehaviour
    {
        public object Source { get; set; }
    }

    /// <summary>
    /// Records a wanted active state per GameObject and applies them together.
    /// </summary>
    public class ActiveStateModifier
    {
        private readonly List<GameObject> _objects = new List<GameObject>();
        private readonly Dictionary<GameObject, bool> _wanted = new Dictionary<GameObject, bool>();

        public void AddRange(GameObject[] objects)
        {
            foreach (var gameObject in objects)
            {
                if (!_wanted.ContainsKey(gameObject))
                {
                    _objects.Add(gameObject);
                    _wanted[gameObject] = gameObject.activeSelf;
                }
            }
        }

        /// <summary>
        /// Takes each object's current state as its wanted state.
        /// </summary>
        public void Init()
        {
            foreach (var gameObject in _objects)
            {
                _wanted[gameObject] = gameObject.activeSelf;
            }
        }

        public void SetAll(bool active)
        {
            foreach (var gameObject in _objects)
            {
                _wanted[gameObject] = active;
            }
        }

        public void SetRange(GameObject[] objects, bool active)
        {
            AddRange(objects);
            foreach (var gameObject in objects)
            {
                _wanted[gameObject] = active;
            }
        }

        /// <summary>
        /// SetActive on each object whose state differs from the wanted one.
        /// </summary>
        public void Apply()
        {
            foreach (var gameObject in _objects)
            {
                if (gameObject != null && gameObject.activeSelf != _wanted[gameObject])
                {
                    gameObject.SetActive(_wanted[gameObject]);
                }
            }
        }
    }

    /// <summary>
    /// Shows a string field as a choice among the names of the enum named by another field (inspector only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumNamePopupAttribute : Attribute
    {
        public EnumNamePopupAttribute(string enumTypeFieldName)
        {
            this.enumTypeFieldName = enumTypeFieldName;
        }

        public string enumTypeFieldName { get; }
    }

    /// <summary>
    /// One view template a list can choose for an item (see SelectViewTemplateDelegate).
    /// </summary>
    public class ViewTemplateConfig
    {
        public string typeName;
        public GameObject viewTemplate;
    }
}

namespace Peppermint.DataBinding.Extensions
{
    /// <summary>
    /// Named only in using lines.
    /// </summary>
    public static class BindingExtensions
    {
    }
}
