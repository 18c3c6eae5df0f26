// Stand-in for NoesisGUI: collections (strings boxed), item and child collections, resource dictionaries.
using System;
using System.Collections.Generic;

namespace Noesis
{
    public class Collection : BaseComponent
    {
        internal List<BaseComponent> m_Items = new List<BaseComponent>();

        /// <summary>
        /// The collection that owns the items (itself, or the items source that a list shows) and tells of changes.
        /// </summary>
        internal Collection m_Store;
        internal event Action m_Changed;

        public Collection()
        {
            m_Store = this;
        }

        internal Collection(Collection source)
        {
            m_Items = source.m_Items;
            m_Store = source.m_Store;
        }

        public int Add(object item)
        {
            Insert((uint)m_Items.Count, item);
            return m_Items.Count - 1;
        }

        public BaseComponent Get(uint index)
        {
            return m_Items[(int)index];
        }

        public int Count()
        {
            return m_Items.Count;
        }

        public void Insert(uint index, object item)
        {
            BaseComponent component = Box(item);
            m_Items.Insert((int)index, component);
            OnAttach(component, true);
            OnChanged();
        }

        public void RemoveAt(uint index)
        {
            BaseComponent component = m_Items[(int)index];
            m_Items.RemoveAt((int)index);
            OnAttach(component, false);
            OnChanged();
        }

        public void Remove(object item)
        {
            int index = m_Items.IndexOf((BaseComponent)item);
            if (index >= 0)
                RemoveAt((uint)index);
        }

        public void Clear()
        {
            foreach (BaseComponent component in m_Items)
                OnAttach(component, false);
            m_Items.Clear();
            OnChanged();
        }

        internal virtual void OnAttach(BaseComponent item, bool attached)
        {
        }

        private void OnChanged()
        {
            if (m_Store.m_Changed != null)
                m_Store.m_Changed();
        }
    }

    public class ItemCollection : Collection
    {
        public ItemCollection()
        {
        }

        internal ItemCollection(Collection source) : base(source)
        {
        }
    }

    /// <summary>
    /// The children of a panel: the panel is the parent of each.
    /// </summary>
    public class UIElementCollection : Collection
    {
        private Panel m_Owner;

        internal UIElementCollection(Panel owner)
        {
            m_Owner = owner;
        }

        internal override void OnAttach(BaseComponent item, bool attached)
        {
            ((UIElement)item).m_Parent = attached ? m_Owner : null;
        }
    }

    public class ResourceDictionary : BaseComponent
    {
        internal Dictionary<string, object> m_Entries = new Dictionary<string, object>();

        public T FindName<T>(string key) where T : class
        {
            object value;
            m_Entries.TryGetValue(key, out value);
            return value as T;
        }
    }
}
