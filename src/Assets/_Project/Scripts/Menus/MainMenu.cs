using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : Menu
{
    [SerializeField] Texture2D defaultCursor = null;

    //Functions.
    #region Unity Functions
    protected override void Start()
    {
        base.Start();

        Scene kinectrisScene = SceneManager.GetSceneByName("Kinectris");
        bool inGame = true;//Variable exists because we don't want to wipe our current scene if a player goes on the main-menu. Kinectris calls this function.

        // A hotspot of Vector2.zero puts the click point at the texture's top-left; ForceSoftware
        // draws the cursor in software.
        if (!inGame) { Cursor.SetCursor(defaultCursor, Vector2.zero, CursorMode.ForceSoftware); }//Reset the cursor to the default all the time but Kinectris.
    }
    #endregion

    #region Interface functions
    public void OnPlay()
    {
        subMenu.Open();
    }

    public void OnQuit()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
    #endregion
}
