// Stand-in for the Unity engine's player loop: the host calls Awake, Start and one Frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static List<Component> m_Components = new List<Component>();
        private static List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Calls Awake() of every component created so far, in creation order.
        /// </summary>
        public static void Awake()
        {
            Call("Awake");
        }

        /// <summary>
        /// Calls Start() of every component created so far, in creation order.
        /// </summary>
        public static void Start()
        {
            Call("Start");
        }

        /// <summary>
        /// Update() on every live behaviour, then one step of every running coroutine
        /// (a coroutine waiting on a nested one resumes once that one has ended).
        /// </summary>
        public static void Frame()
        {
            Call("Update");
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (!coroutine.IsWaiting())
                    coroutine.Step();
            }
            m_Coroutines.RemoveAll(coroutine => coroutine.IsDone());
        }

        public static bool IsIdle()
        {
            return m_Coroutines.Count == 0;
        }

        /// <summary>
        /// Forgets all game objects, coroutines and loaded player prefs, so the program can start again.
        /// </summary>
        public static void Reset()
        {
            m_Components.Clear();
            m_Coroutines.Clear();
            PlayerPrefs.Forget();
        }

        /// <summary>
        /// Runs the routine up to its first yield, as the engine does, and keeps it running if it has not ended.
        /// </summary>
        internal static Coroutine Run(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.Step();
            if (!coroutine.IsDone())
                m_Coroutines.Add(coroutine);
            return coroutine;
        }

        private static void Call(string sMethod)
        {
            foreach (Component component in m_Components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(sMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }
}
