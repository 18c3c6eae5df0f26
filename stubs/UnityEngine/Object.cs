// Stand-in for the UnityEngine API: objects, game objects, components, behaviours and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static void Destroy(Object obj)
        {
            obj.Release();
        }

        internal virtual void Release()
        {
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_GameObject = this;
            m_Components.Add(component);
            PlayerLoop.m_Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public T GetComponent<T>()
        {
            return m_GameObject.m_Components.OfType<T>().FirstOrDefault();
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.Run(routine);
        }
    }

    /// <summary>
    /// Resumes the waiting coroutine on the next frame (nothing is drawn between frames here).
    /// </summary>
    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        private IEnumerator m_Routine;
        private bool m_bDone;

        internal Coroutine(IEnumerator routine)
        {
            m_Routine = routine;
        }

        internal bool IsDone()
        {
            return m_bDone;
        }

        /// <summary>
        /// True while the routine waits on a nested coroutine that has not ended.
        /// </summary>
        internal bool IsWaiting()
        {
            Coroutine nested = m_Routine.Current as Coroutine;
            return nested != null && !nested.m_bDone;
        }

        internal void Step()
        {
            m_bDone = true;     // a routine that throws ends here
            m_bDone = !m_Routine.MoveNext();
        }
    }
}
