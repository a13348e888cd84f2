// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement):
// a TextAsset is the file in the program's folder whose name without extension is the key.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    /// <summary>
    /// The shared state of a load, which every copy of its handle sees.
    /// </summary>
    internal sealed class AssetOperation
    {
        internal AsyncOperationStatus status;
        internal object result;
        internal bool released;
    }

    /// <summary>
    /// A load; yielding it in a coroutine waits until it is done. Invalid once released.
    /// </summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly AssetOperation _operation;

        internal AsyncOperationHandle(AssetOperation operation)
        {
            _operation = operation;
        }

        public bool IsValid() => _operation != null && !_operation.released;

        public bool IsDone => IsValid() && _operation.status != AsyncOperationStatus.None;

        public AsyncOperationStatus Status => IsValid() ? _operation.status : AsyncOperationStatus.None;

        public TObject Result => IsValid() && _operation.result is TObject result ? result : default;

        internal void Release()
        {
            if (_operation != null)
            {
                _operation.released = true;
            }
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => IsValid() && !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Loads at once: a TextAsset from the file in AppContext.BaseDirectory whose name without extension
        /// is the key; Failed when there is no such file or the asset type is not TextAsset.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var operation = new AssetOperation { status = AsyncOperationStatus.Failed };
            var file = Directory.GetFiles(AppContext.BaseDirectory)
                .OrderBy(path => path, StringComparer.Ordinal)
                .FirstOrDefault(path => Path.GetFileNameWithoutExtension(path) == Convert.ToString(key));
            if (typeof(TObject) == typeof(TextAsset) && file != null)
            {
                operation.result = new TextAsset(File.ReadAllText(file)) { name = Convert.ToString(key) };
                operation.status = AsyncOperationStatus.Succeeded;
            }
            else
            {
                Debug.LogErrorFormat("Addressables: no asset {0} of type {1}", key, typeof(TObject).Name);
            }
            return new AsyncOperationHandle<TObject>(operation);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            handle.Release();
        }
    }
}
