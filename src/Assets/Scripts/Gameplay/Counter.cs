using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;

public class Counter : NetworkBehaviour
{
	/* ---------- VARIABLES ---------- */
	private static readonly List<Counter> movingCounters = new List<Counter>();
	[SerializeField, Tooltip("The power-up this pickup gives; -1 for a player's counter.")]
	private int powerUpIndex = -1;
	[SerializeField]
	private Sprite highlightedSprite = null;
	[SerializeField, Tooltip("The seconds a flung counter takes to reach its new tile.")]
	private float moveTime = 0.5f;
	private SpriteRenderer counterRenderer = null;
	private Sprite defaultSprite = null;
	private bool isScoring = false;
	private GameManager gameManager = null;

	public static bool AreAnyCountersMoving { get { return movingCounters.Exists(counter => counter); } }
	public int PowerUpIndex { get { return powerUpIndex; } }
	public Player Owner { get; set; } = null;
	public Cell ParentTile { get; private set; } = null;
	public NetworkVariable<bool> IsActive { get; } = new NetworkVariable<bool>(false);

	/* ---------- METHODS ---------- */
	/// <summary>
	/// Places the counter on a tile, making it the tile's active counter.
	/// </summary>
	/// <param name="tileIndex">The index of the tile.</param>
	public void AssignToTile(int tileIndex)
	{
		ParentTile = gameManager.Cells[tileIndex];
		ParentTile.Counter = this;
		IsActive.Value = true;
	}

	/// <summary>
	/// Moves the counter across the board to another tile over a few frames.
	/// </summary>
	/// <param name="tileIndex">The index of the tile to move to.</param>
	public IEnumerator MoveToTile(int tileIndex)
	{
		movingCounters.Add(this);
		Vector3 start = transform.position;
		Vector3 end = gameManager.Cells[tileIndex].transform.position + Vector3.back;
		for (float time = 0; time < moveTime; time += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, end, time / moveTime);
			yield return null;
		}
		transform.position = end;
		ParentTile.Counter = null;
		AssignToTile(tileIndex);
		movingCounters.Remove(this);
	}

	public void Scoring(bool scoring)
	{
		isScoring = scoring;
	}

	public void HighlightCounter(bool highlight)
	{
		counterRenderer.sprite = highlight ? highlightedSprite : defaultSprite;
	}

	/// <summary>
	/// Makes every player counter on the board inactive; the counters of a scored line keep their highlight, the rest grey out.
	/// </summary>
	public static void DeactivateAllPlayerCounters()
	{
		foreach (GameObject counterObject in GameObject.FindGameObjectsWithTag("Cross").Concat(GameObject.FindGameObjectsWithTag("Circle")))
		{
			Counter counter = counterObject.GetComponent<Counter>();
			counter.IsActive.Value = false;
			if (!counter.isScoring)
			{
				counter.counterRenderer.color = Color.grey;
			}
		}
	}

	private void Awake()
	{
		counterRenderer = GetComponent<SpriteRenderer>();
		defaultSprite = counterRenderer.sprite;
		gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
	}
}
