/*
 * On Awake, additively loads the named scene unless a PermanentContainer instance already exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PermanentLoader : MonoBehaviour
{
    public string sceneName = "permanent";

    public void Awake()
    {
        if (PermanentContainer.instance == null)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }
}
