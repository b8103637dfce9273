// Stand-in for Unity's UnityEngine.GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_comps = new List<Component>();
        internal bool m_active = true;
        internal SceneRec m_scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(Host.NewObjectScene, name, typeof(Transform))
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(SceneRec scene, string name, Type transformType)
        {
            m_name = name;
            m_scene = scene;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.gameObject = this;
            m_comps.Add(t);
            Host.s_objects.Add(this);
        }

        public Transform transform => (Transform)m_comps[0];
        /// <summary>
        /// Any int is accepted here; Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.m_parent is null || transform.m_parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(Scn);
        internal SceneRec Scn => transform.m_parent is null ? m_scene : transform.m_parent.gameObject.Scn;
        internal bool InWorld => Scn is { loaded: true };

        public static GameObject Find(string name) =>
            Host.s_objects.FirstOrDefault(g => !g.m_destroyed && g.m_name == name && g.InWorld && g.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// RequireComponent and DisallowMultipleComponent are not honoured here, as they are by
        /// Unity's AddComponent.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type != transform.GetType()) transform.ReplaceBy((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            m_comps.Add(c);
            Host.RefreshComp(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in m_comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => m_comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_comps.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(m_comps.OfType<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(InChildren<T>(false)); }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.m_parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in m_comps.OfType<T>()) yield return c;
            foreach (var ch in transform.m_children)
                foreach (var c in ch.gameObject.InChildren<T>(includeInactive)) yield return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool m_awoken, m_onEnabled, m_started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(results);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; Host.RefreshComp(this); }
        }
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!Host.Live(gameObject))
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!", this);
                return null;
            }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Host.s_coroutines.Add(co);
            Host.Advance(co);
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Host.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) { foreach (var co in Host.s_coroutines.ToArray()) if (co.owner == this && co.stack.Contains(routine)) Host.Stop(co); }
        public void StopAllCoroutines() { foreach (var co in Host.s_coroutines.ToArray()) if (co.owner == this) Host.Stop(co); }
    }
}
