using UnityEngine;

namespace GALROREN.Singleton
{
    /// <summary>
    /// One object of type T for the whole game: the first keeps itself across scene loads, later
    /// ones destroy themselves.
    /// </summary>
    public class GALRORENMonoBehaviourSingleton<T> : MonoBehaviour where T : GALRORENMonoBehaviourSingleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = (T)this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
