/*
 * Keeps the first instance alive across scene loads. Any other instance that wakes later destroys
 * its own GameObject immediately.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PermanentContainer : MonoBehaviour
{
    public static PermanentContainer instance;

    public void Awake()
    {
        if (instance != null && instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(this.gameObject);
    }
}
