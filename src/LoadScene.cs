/*
 * Stores SceneToLoad as the next scene, then tells the front end to exit.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour
{
    public string SceneToLoad;

    public void LoadIt()
    {
        Global.SetNextScene( SceneToLoad );
        FrontEnd.GetInstance().ExitFE();
    }
}
