// Stand-in for Unity's player loop: the frame driver the host (the start program, the tests) calls, and the
// script messages it sends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using Doozy.Runtime.Signals;
using Peppermint.DataBinding;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frames on the caller's thread. Exceptions from a script message, coroutine step or tween
    /// callback are logged as LogType.Exception and the frame goes on.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static double Clock;

        private const BindingFlags MessageFlags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool _inFrame;
        private static bool _atEndOfFrame;

        /// <summary>
        /// One frame: the clock advances by deltaTime (scaled by Time.timeScale) and frameCount by one; then
        /// pending Starts, Update, coroutines whose wait is over, tweens, and end-of-frame waits.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Clock += Time.deltaTime;
            Time.frameCount++;
            _inFrame = true;
            try
            {
                foreach (var behaviour in Behaviours.ToArray())
                {
                    if (behaviour.isEnabled && !behaviour.started)
                    {
                        behaviour.started = true;
                        SendMessage(behaviour, "Start");
                    }
                }
                foreach (var behaviour in Behaviours.ToArray())
                {
                    if (behaviour.isEnabled && behaviour.started)
                    {
                        SendMessage(behaviour, "Update");
                    }
                }
                foreach (var coroutine in Coroutines.ToArray())
                {
                    if (!coroutine.finished && coroutine.IsReady())
                    {
                        Advance(coroutine);
                    }
                }
                TweenManager.Update(Time.deltaTime);
                _atEndOfFrame = true;
                foreach (var coroutine in Coroutines.ToArray())
                {
                    if (!coroutine.finished && coroutine.wait is WaitForEndOfFrame && coroutine.waitFrame <= Time.frameCount)
                    {
                        Advance(coroutine);
                    }
                }
            }
            finally
            {
                _inFrame = false;
                _atEndOfFrame = false;
                Coroutines.RemoveAll(coroutine => coroutine.finished);
            }
        }

        /// <summary>
        /// OnApplicationPause(pause) on every enabled MonoBehaviour.
        /// </summary>
        public static void SendApplicationPause(bool pause)
        {
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (behaviour.isEnabled)
                {
                    SendMessage(behaviour, "OnApplicationPause", pause);
                }
            }
        }

        /// <summary>
        /// Destroys every live object (OnDisable, OnDestroy), drops coroutines and tweens, sets the clock
        /// back to 0, resets the scene name, and forgets the binding sources and signal streams.
        /// </summary>
        public static void Reset()
        {
            foreach (var gameObject in Objects.ToArray())
            {
                gameObject.DestroyAll();
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            TweenManager.Clear();
            Clock = 0;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            SceneManager.ResetScene();
            BindingManager.Instance.Clear();
            SignalStream.Clear();
        }

        internal static void SendMessage(MonoBehaviour behaviour, string message, params object[] args)
        {
            var types = Array.ConvertAll(args, arg => arg.GetType());
            var key = (behaviour.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                method = FindMessage(behaviour.GetType(), message, types);
                Messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// The most derived declaration of the message in the script's classes (invoked virtually).
        /// </summary>
        private static MethodInfo FindMessage(Type type, string message, Type[] parameterTypes)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(message, MessageFlags, null, parameterTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the coroutine until its next wait (or its end): a nested IEnumerator runs first, in place.
        /// </summary>
        internal static void Advance(Coroutine coroutine)
        {
            while (!coroutine.finished)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    coroutine.finished = true;
                    Debug.LogException(e);
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.finished = true;
                        ResumeWaiters(coroutine);
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.finished)
                {
                    continue;
                }
                coroutine.wait = current;
                coroutine.waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    coroutine.resumeTime = Clock + seconds.seconds;
                }
                else if (current is WaitForEndOfFrame && !(_inFrame && !_atEndOfFrame))
                {
                    coroutine.waitFrame = Time.frameCount + 1;
                }
                return;
            }
        }

        /// <summary>
        /// The coroutines that yielded the one that just ended go on at once.
        /// </summary>
        private static void ResumeWaiters(Coroutine ended)
        {
            foreach (var waiter in Coroutines.ToArray())
            {
                if (!waiter.finished && ReferenceEquals(waiter.wait, ended))
                {
                    Advance(waiter);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.finished = true;
                }
            }
        }
    }
}
