// Stand-in for the UnityEngine API: objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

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
        private List<Component> m_Components = new List<Component>();

        public GameObject()
        {
        }

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            m_Components.Add(component);
            PlayerLoop.m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        internal override void Release()
        {
            foreach (Component component in m_Components.ToArray())
                component.Release();
        }

        internal void Remove(Component component)
        {
            m_Components.Remove(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal override void Release()
        {
            gameObject.Remove(this);
            PlayerLoop.m_Components.Remove(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.Run(routine);
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>
    /// Resumes the waiting coroutine on the next frame (nothing is drawn between frames here).
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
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
