/*
 * Calls SceneManager.LoadingCallback once, on this scene's first Update.
 */
using UnityEngine;

public class LoadingMenu : MonoBehaviour
{
    private bool hasUpdated = false;
    private void Update()
    {
        if (!hasUpdated)
        {
            hasUpdated = true;
            SceneManager.LoadingCallback();
        }
    }
}
