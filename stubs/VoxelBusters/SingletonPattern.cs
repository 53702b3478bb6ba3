// Stand-in for VoxelBusters' SingletonPattern<T> (VoxelBusters.DesignPatterns): one instance of a
// MonoBehaviour that survives scene loads. Instance finds it, or makes an object for it; a second
// copy destroys itself in Awake.
using UnityEngine;

namespace VoxelBusters.DesignPatterns
{
    public class SingletonPattern<T> : MonoBehaviour where T : SingletonPattern<T>
    {
        private static T instance;

        /// <summary>
        /// A destroyed instance compares equal to null, so it is never handed out.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = (T)this;
                DontDestroyOnLoad(transform.root.gameObject);
            }
            else
            {
                // Disabled first, so the copy gets no Start or Update before it is gone.
                enabled = false;
                Destroy(this);
            }
        }
    }
}
