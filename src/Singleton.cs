using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;
    public static T Instance
    {
        get
        {
            if (Singleton<T>.instance == null)
            {
                Singleton<T>.instance = (T)FindObjectOfType (typeof(T));

                if (Singleton<T>.instance == null)
                {
                    Debug.LogError ("An instance of " + typeof(T) +
                    " is needed in the scene, but there is none.");
                }
            }

            return Singleton<T>.instance;
        }
    }
}
