using UnityEngine;

namespace Base
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// This is a static property that maintains a Singleton Pattern<br/>
        /// Only one instance that should be created on a runtime<br/>
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance != null) return _instance;
                _instance = FindObjectOfType<T>();

                if (_instance != null)
                {
                    return _instance;
                }

                var gameObject = new GameObject(typeof(T).ToString());
                _instance = gameObject.AddComponent<T>();
                // Only the created instance is kept across loads; one found in the scene is not.
                DontDestroyOnLoad(_instance.gameObject);

                return _instance;
            }
        }

        private static T _instance;
    }
}
