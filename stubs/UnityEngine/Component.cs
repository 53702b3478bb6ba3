// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component lookups, the enabled
// flag, coroutines and Invoke. World sends the messages (Awake, Start, Update, ...).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(System.Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    World.EnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal int order;
        internal bool awoken;
        internal bool enableCalled;

        /// <summary>
        /// Runs the routine to its first yield at once; on an inactive object it logs an error and
        /// does nothing, as Unity does.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { World.StopCoroutines(this, routine); }

        public void StopAllCoroutines() { World.StopCoroutines(this, null); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        /// <summary>
        /// Only Invoke is offered; Unity's InvokeRepeating, CancelInvoke and IsInvoking are absent
        /// here.
        /// </summary>
        public void Invoke(string methodName, float time) { World.Invoke(this, methodName, time); }

    }
}
