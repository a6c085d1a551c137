/*
 * Keeps the sound-effect volume and the selected-tile outline settings in static properties, so
 * other code can read them while this menu is closed. Awake loads saved PlayerPrefs values into
 * them, and Start copies them into the slider, toggle and label controls. The UI callbacks write
 * control changes straight back into the statics, and Close saves everything to PlayerPrefs.
 * Listeners added through RegisterCallbackWithSettingsChangedEvent run after each load and each
 * close.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionsMenu : Menu
{
    /* ---------- AUDIO VARIABLES ---------- */
    [Header("Audio")]
    [SerializeField, Tooltip("The slider that controls the volume for the game's sound effects.")]
    private Slider sfxVolumeSlider = null;
    [SerializeField, Tooltip("The text that shows the value of the SFX slider.")]
    private TextMeshProUGUI sfxVolumeText = null;

    /// <summary>
    /// Stored as a fraction of full volume while the slider works from 0 to 100; the default of 1
    /// stays in place until a saved value is loaded.
    /// </summary>
    public static float SFXVolume
    {
        get;
        set;
    } = 1;

    /* ---------- ACCESSIBILITY VARIABLES ---------- */
    [Header("Accessibility")]
    [SerializeField, Tooltip("The toggle button that turns the selected tile's outline on/off.")]
    private Toggle outlineSelectedTileToggle = null;
    [SerializeField, Tooltip("The example image of the tile outline within the options menu.")]
    private Image outlineExampleImage = null;
    [SerializeField, Tooltip("The slider that sets the outline's red value.")]
    private Slider outlineRedValueSlider = null;
    [SerializeField, Tooltip("The text element that shows the value of the red value slider.")]
    private TextMeshProUGUI outlineRedValueText = null;
    [SerializeField, Tooltip("The slider that sets the outline's green value.")]
    private Slider outlineGreenValueSlider = null;
    [SerializeField, Tooltip("The text element that shows the value of the green value slider.")]
    private TextMeshProUGUI outlineGreenValueText = null;
    [SerializeField, Tooltip("The slider that sets the outline's blue value.")]
    private Slider outlineBlueValueSlider = null;
    [SerializeField, Tooltip("The text element that shows the value of the blue value slider.")]
    private TextMeshProUGUI outlineBlueValueText = null;

    public static bool SelectedTileOutlineEnabled
    {
        get;
        set;
    } = true;
    /// <summary>
    /// Red, green and blue live in x, y and z, and w is the alpha, which stays 1 because nothing
    /// here writes it. The callbacks and LoadSettings set components on this field rather than
    /// through the property, since C# does not let code assign a field of a struct returned by a
    /// property.
    /// </summary>
    private static Vector4 selectedTileOutlineColour = new Vector4(1, 1, 0, 1);
    public static Vector4 SelectedTileOutlineColour
    {
        get
        {
            return selectedTileOutlineColour;
        }
        set
        {
            selectedTileOutlineColour = value;
        }
    }

    /* ---------- PLAYERPREFS KEYS ---------- */
    // Audio
    private const string sfxVolumeKey = "SFX Volume";
    // Accessibility
    private const string outlineSelectedTileKey = "Outline The Selected Tile";
    /// <summary>
    /// Close and LoadSettings share these keys, so renaming one leaves the values saved under the
    /// old name unread.
    /// </summary>
    private const string selectedTileOutlineRedValueKey = "Outline Red Value";
    private const string selectedTileOutlineGreenValueKey = "Outline Green Value";
    private const string selectedTileOutlineBlueValueKey = "Outline Blue Value";

    /// <summary>
    /// Raised only after loading and after closing, not on each slider move, so listeners see
    /// settings changes in batches.
    /// </summary>
    private UnityEvent settingsChangedEvent = new UnityEvent();

    
    public override void Close()
    {
        PlayerPrefs.SetFloat(sfxVolumeKey, SFXVolume);

        // PlayerPrefs has no bool type, so the toggle is saved as 1 or 0.
        PlayerPrefs.SetInt(outlineSelectedTileKey, SelectedTileOutlineEnabled ? 1 : 0);
        PlayerPrefs.SetFloat(selectedTileOutlineRedValueKey, selectedTileOutlineColour.x);
        PlayerPrefs.SetFloat(selectedTileOutlineGreenValueKey, selectedTileOutlineColour.y);
        PlayerPrefs.SetFloat(selectedTileOutlineBlueValueKey, selectedTileOutlineColour.z);

        // Raise the event, if it exists.
        settingsChangedEvent?.Invoke();

        // Runs after saving; the base close shuts an open submenu and hides this menu.
        base.Close();
    }

    /// <summary>
    /// Loads in any PlayerPrefs' settings. Needed for when other menus need to reference 
    /// one of the settings without actually opening this menu.
    /// </summary>
    public void LoadSettings()
    {
        // Load AUDIO settings.
        if (PlayerPrefs.HasKey(sfxVolumeKey))
        {
            // Each value is replaced only when its key exists, so on a first run the defaults
            // stand.
            SFXVolume = PlayerPrefs.GetFloat(sfxVolumeKey);
        }

        // Load ACCESSIBILITY settings.
        if (PlayerPrefs.HasKey(outlineSelectedTileKey))
        {
            // Any non-zero saved int reads as enabled.
            SelectedTileOutlineEnabled = PlayerPrefs.GetInt(outlineSelectedTileKey) == 0 ? false : true;
        }
        if (PlayerPrefs.HasKey(selectedTileOutlineRedValueKey))
        {
            selectedTileOutlineColour.x = PlayerPrefs.GetFloat(selectedTileOutlineRedValueKey);
        }
        if (PlayerPrefs.HasKey(selectedTileOutlineRedValueKey))
        {
            selectedTileOutlineColour.y = PlayerPrefs.GetFloat(selectedTileOutlineGreenValueKey);
        }
        if (PlayerPrefs.HasKey(selectedTileOutlineRedValueKey))
        {
            selectedTileOutlineColour.z = PlayerPrefs.GetFloat(selectedTileOutlineBlueValueKey);
        }

        // Raise the event, if it exists.
        settingsChangedEvent?.Invoke();
    }

    /// <summary>
    /// This event subscription exists specifically for the selected tile outline variables. This is so that the hologram
    /// can be outlined to show the outline changes before it is placed on the board.
    /// </summary>
    /// <param name="callback">The function to add to the event.</param>
    public void RegisterCallbackWithSettingsChangedEvent(UnityAction callback)
    {
        // Listeners accumulate, and the same callback added twice runs twice per raise.
        settingsChangedEvent.AddListener(callback);
    }

    /* ---------- RESPONSIVE TO MOUSE ACTIONS ---------- */
    /* --- AUDIO --- */
    public void SFXVolumeChanged()
    {
        // The slider runs from 0 to 100: a value of 75 gives SFXVolume 0.75, while the label shows
        // 75.
        SFXVolume = 0.01f * sfxVolumeSlider.value;
        sfxVolumeText.text = sfxVolumeSlider.value.ToString();
    }

    /* --- ACCESSIBILITY --- */
    public void OutlineSelectedTileChanged()
    {
        SelectedTileOutlineEnabled = outlineSelectedTileToggle.isOn;
    }
    public void OutlineRedValueChanged()
    {
        selectedTileOutlineColour.x = outlineRedValueSlider.value;
        // F2 keeps two decimals, so 0.5 shows as 0.50; the preview image then takes the whole
        // colour, alpha included.
        outlineRedValueText.text = outlineRedValueSlider.value.ToString("F2");
        outlineExampleImage.color = selectedTileOutlineColour;
    }
    public void OutlineGreenValueChanged()
    {
        selectedTileOutlineColour.y = outlineGreenValueSlider.value;
        outlineGreenValueText.text = outlineGreenValueSlider.value.ToString("F2");
        outlineExampleImage.color = selectedTileOutlineColour;
    }
    public void OutlineBlueValueChanged()
    {
        selectedTileOutlineColour.z = outlineBlueValueSlider.value;
        outlineBlueValueText.text = outlineBlueValueSlider.value.ToString("F2");
        outlineExampleImage.color = selectedTileOutlineColour;
    }

    /* ---------- UTILITY ---------- */
    protected override void Awake()
    {
        // Loads first, so the statics hold saved values before Start copies them into the
        // controls.
        LoadSettings();
    }
    protected override void Start()
    {
        base.Start();

        // Set the element's values based off of the load in values from the static variables.
        // AUDIO
        sfxVolumeSlider.value = 100 * SFXVolume;
        // This is the inverse of SFXVolumeChanged: a stored 0.75 puts the slider and its label at
        // 75.
        sfxVolumeText.text = (100 * SFXVolume).ToString();
        // ACCESSIBILITY
        outlineSelectedTileToggle.isOn = SelectedTileOutlineEnabled;
        // The outline sliders take the raw component values with no scaling, matching the
        // callbacks that write them back.
        outlineRedValueSlider.value = selectedTileOutlineColour.x;
        outlineRedValueText.text = selectedTileOutlineColour.x.ToString("F2");
        outlineGreenValueSlider.value = selectedTileOutlineColour.y;
        outlineGreenValueText.text = selectedTileOutlineColour.y.ToString("F2");
        outlineBlueValueSlider.value = selectedTileOutlineColour.z;
        outlineBlueValueText.text = selectedTileOutlineColour.z.ToString("F2");
        outlineExampleImage.color = selectedTileOutlineColour;
    }
}
