using UnityEngine;

/// <summary>
/// One shared component of type T: the one in the scene, or a new one on its own object when the
/// scene has none.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(T)) as T;
            }

            if (s_instance == null)
            {
                GameObject singleton = new GameObject(typeof(T).Name);
                s_instance = singleton.AddComponent(typeof(T)) as T;
            }

            return s_instance;
        }
    }
}
