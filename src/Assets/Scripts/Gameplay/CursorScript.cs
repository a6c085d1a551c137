using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The helper icon that follows the cursor and shows the selected power-up.
/// </summary>
public class CursorScript : MonoBehaviour
{
	private Image helperIcon = null;

	/// <summary>
	/// Shows the icon beside the cursor, or hides it when there is none.
	/// </summary>
	/// <param name="icon">The icon to show; null for none.</param>
	public void ChangeHelperIcon(Sprite icon)
	{
		helperIcon.sprite = icon;
		helperIcon.enabled = icon != null;
	}

	private void Awake()
	{
		helperIcon = GetComponent<Image>();
		helperIcon.enabled = false;
	}

	private void Update()
	{
		transform.position = Input.mousePosition;
	}
}
