/*
 * Returns the top-level objects of the active scene as an array, through a static call that needs
 * no instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameObjectManager : MonoBehaviour 
{
    public static GameObject[] GetRoots()
    {
        return SceneManager.GetActiveScene().GetRootGameObjects();
    }
}
