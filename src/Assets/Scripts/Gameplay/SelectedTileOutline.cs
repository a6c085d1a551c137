/*
 * Makes the selected-tile outline pulse by moving its alpha back and forth between 0 and 1 each
 * frame. The visibility and base colour are taken from OptionsMenu's static settings whenever its
 * settings-changed callback fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class SelectedTileOutline : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer selectedTileOutlineRenderer = null;
	private Vector4 outlineColour = Vector4.one;
	/// <summary>
	/// Starts at 1 with fadeIn false, so the first pulse fades out.
	/// </summary>
	private float outlineTransparencyTimer = 1f;
	private bool fadeIn = false;
	private OptionsMenu optionsMenu = null;

	private void Start()
	{
		optionsMenu = FindFirstObjectByType<OptionsMenu>(FindObjectsInactive.Include);
		optionsMenu.RegisterCallbackWithSettingsChangedEvent(UpdateSetting);
	}

	private void Update()
	{
		Flash();
	}

	private void UpdateSetting()
	{
		selectedTileOutlineRenderer.enabled = OptionsMenu.SelectedTileOutlineEnabled;
		outlineColour = OptionsMenu.SelectedTileOutlineColour;
	}

	private void Flash()
	{
		if (fadeIn)
		{
			outlineTransparencyTimer += Time.deltaTime;

			// This tests the alpha set on the previous frame, so the direction flips one frame
			// after the alpha reaches a bound.
			if (outlineColour.w >= 1f)
			{
				fadeIn = false;
				outlineTransparencyTimer = 1f;
			}
		}
		else
		{
			outlineTransparencyTimer -= Time.deltaTime;

			if (outlineColour.w <= 0f)
			{
				fadeIn = true;
				outlineTransparencyTimer = 0f;
			}
		}

		// Lerp clamps its input, so the timer running past 0 or 1 still gives an alpha inside 0 to
		// 1.
		outlineColour.w = Mathf.Lerp(0f, 1f, outlineTransparencyTimer);
		selectedTileOutlineRenderer.color = outlineColour;
	}
}
