/*
 * Moves a target object up and down to follow the Scrollbar on the same GameObject. Start records
 * the target's resting height as the top of its range and derives the bottom from its child count.
 * While ToggleScrollState has set the cursor flag, the mouse wheel changes the scrollbar value in
 * Update, and OnScroll maps that value linearly onto the recorded range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollZone : MonoBehaviour
{
	private Scrollbar scrollbar = null;
	[SerializeField, Range(0.01f, 1f), Tooltip("Affects how quickly the scrollable zone is read through. 0.5 = default value. 1 = max speed.")]
	private float scrollSensitivity = 0.5f;
	[SerializeField]
	private GameObject targetScollable = null;
	/// <summary>
	/// Filled by SetScrollPoints in Start; a scrollbar value of 0 maps to the minimum and 1 to the
	/// maximum.
	/// </summary>
	private float minimumScrollYPosition = 0f;
	private float maximumScrollYPosition = 0f;
	[SerializeField]
	private float rowHeight = 0f;
	private bool cursorOverScrollZone = false;

	public void ToggleScrollState(bool enabled)
	{
		cursorOverScrollZone = enabled;
	}

	public void OnScroll()
	{
		targetScollable.transform.localPosition = new Vector3(targetScollable.transform.localPosition.x,
															  Mathf.Lerp(minimumScrollYPosition, maximumScrollYPosition, scrollbar.value),
															  targetScollable.transform.localPosition.z);
	}

	private void Awake()
	{
		scrollbar = GetComponent<Scrollbar>();
	}

	private void Start()
	{
		SetScrollPoints();
	}

	private void Update()
	{
		HandleScrolling();
	}

	private void HandleScrolling()
	{
		if (!cursorOverScrollZone || Input.mouseScrollDelta == Vector2.zero)
		{
			return;
		}

		// Wheel up lowers the value. For example, value 0.5 with a delta of 1 and sensitivity 0.5
		// gives 0. The clamp keeps the value in 0 to 1.
		scrollbar.value = Mathf.Clamp01(scrollbar.value - (Input.mouseScrollDelta.y * scrollSensitivity));
	}

	private void SetScrollPoints()
	{
		minimumScrollYPosition = targetScollable.transform.localPosition.y;
		float numberOfChildrenInScrollable = targetScollable.transform.childCount;
		// Treats five rows as visible. For example, 12 children with rowHeight 30 give a maximum
		// 210 above the minimum.
		maximumScrollYPosition = minimumScrollYPosition + rowHeight * (numberOfChildrenInScrollable - 5);
		// The handle shows the visible share of rows, 5/12 in that case.
		scrollbar.size = 5f / numberOfChildrenInScrollable;
	}
}
