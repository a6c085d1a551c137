using UnityEngine;

public class PauseMenu : Menu
{
    private bool isPaused = false;
    /// <summary>
    /// Found including inactive objects; an inactive menu's Awake has not run, so LoadSettings is
    /// called here.
    /// </summary>
    private OptionsMenu optionsMenu = null;


    /* ---------- MENU OPEN AND CLOSE ---------- */
    public override void Open()
    {
        // Not ideal... but no need to refactor the Open method to include an int value as a parameter to call the
        // correct sub menu methods when only going one level deep.
        subMenu.Open();
    }
    /// <summary>
    /// Skips base.Close so this object stays active and can still unpause on Escape.
    /// </summary>
    public override void Close()
    {
        // Not ideal... but no need to refactor the Close method to include an int value as a parameter to call the
        // correct sub menu methods when only going one level deep.
        if (subMenu && subMenu.gameObject.activeInHierarchy)
        {
            subMenu.Close();
        }
    }
        
    public void TogglePause()
    {
        isPaused = !isPaused;

        if (isPaused)
        {
            Open();
            return;
        }
        if (!isPaused)
        {
            Close();
        }
    }
    
    /* ---------- UTILITY ---------- */
    protected override void Start()
    {
        base.Start();

        optionsMenu = FindAnyObjectByType<OptionsMenu>(FindObjectsInactive.Include);
        if (optionsMenu != null)
        {
            optionsMenu.LoadSettings();
        }
    }
    protected override void Update()
    {
        base.Update();

        HandleInput();
    }
    
    /// <summary>
    /// Executes the relevant code when a key is pressed.
    /// </summary>
    private void HandleInput()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePause();
        }
    }
}
