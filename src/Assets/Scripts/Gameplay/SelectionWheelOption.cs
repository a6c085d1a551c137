/*
 * Inspector-set data for one wheel button: its name, the option index matched against
 * PowerUpIndex, and its icon and Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionWheelOption : MonoBehaviour
{
	[SerializeField]
	private string optionName = null;
	[SerializeField]
	private int optionIndex = 0;
	[SerializeField]
	private Image icon = null;
	[SerializeField]
	private Button button = null;

	/// <summary>
	/// These setters discard the value, so the name and index come only from serialized data.
	/// </summary>
	public string OptionName { get => optionName; private set { } }
	public int OptionIndex { get => optionIndex; private set { } }
	public Image Icon { get => icon; private set => icon = value; }
	public Button Button { get => button; private set => button = value; }
}
