/*
 * Exposes whether the grid is still animating; the flag starts true and is cleared once
 * AnimationFinished is called.
 */
using UnityEngine;

public class TileGrid : MonoBehaviour
{
	public bool IsAnimating { get; private set; } = true;

	public void AnimationFinished()
	{
		IsAnimating = false;
	}
}
