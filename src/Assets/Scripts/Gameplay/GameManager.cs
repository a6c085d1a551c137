using MutatorNamespace;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

public class GameManager : NetworkBehaviour
{
	/* ---------- VARIABLES ---------- */
	[SerializeField]
	private TileGrid tileGrid = null;
	[SerializeField]
	private Solutions solutions = null;
	[SerializeField]
	private Player cross = null;
	[SerializeField]
	private Player circle = null;
	[SerializeField]
	private GameObject crossCounterPrefab = null;
	[SerializeField]
	private GameObject circleCounterPrefab = null;
	[SerializeField, Tooltip("The mutators, in the order of their power-up indexes.")]
	private Mutator[] mutators = null;
	private bool turnInProgress = false;
	// The row and column offsets of the adjacent cells, in Cell.CellID order.
	private static readonly int[] adjacentRowOffsets = { -1, -1, -1, 0, 0, 1, 1, 1 };
	private static readonly int[] adjacentColumnOffsets = { -1, 0, 1, -1, 1, -1, 0, 1 };

	public Cell[] Cells { get; private set; } = null;
	public Player Cross { get { return cross; } }
	public Player Circle { get { return circle; } }
	public Player WhoseTurnIsIt { get; private set; } = null;
	/// <summary>This machine's player in an online match.</summary>
	public Player ChosenPlayer { get; private set; } = null;
	public UnityEvent EndTurnEvent { get; } = new UnityEvent();

	/* ---------- METHODS ---------- */
	/// <summary>
	/// Plays the turn of the player whose turn it is on the pressed tile: a selected power-up is used there, otherwise the
	/// player's counter is put there, collecting the power-up of a pickup on it.
	/// </summary>
	/// <param name="tileIndex">The index of the pressed tile.</param>
	public async void OnTilePressed(int tileIndex)
	{
		if (tileGrid.IsAnimating || turnInProgress || (MatchmakingSystem.IsOnline && ChosenPlayer != WhoseTurnIsIt))
		{
			return;
		}

		Cell tile = Cells[tileIndex];
		bool placeCounter = true;
		if (WhoseTurnIsIt.SelectedPowerUp != null)
		{
			if (!WhoseTurnIsIt.SelectedPowerUp.Use(tileIndex, ref placeCounter))
			{
				return;
			}
		}
		else if (tile.Counter)
		{
			if (tile.Counter.PowerUpIndex == -1)
			{
				return;
			}

			WhoseTurnIsIt.CollectPowerUp((IInteractiveMutator)mutators[tile.Counter.PowerUpIndex]);
			Destroy(tile.Counter.gameObject);
		}

		turnInProgress = true;
		if (placeCounter)
		{
			PlaceCounter(WhoseTurnIsIt == cross ? crossCounterPrefab : circleCounterPrefab, tileIndex).Owner = WhoseTurnIsIt;
		}

		solutions.CalculateScores(tile, true);
		await solutions.WaitForScoresToCalculate();
		await solutions.WaitForDelay();
		EndTurn();
	}

	public void ResetGame()
	{
		foreach (Cell cell in Cells)
		{
			if (cell.Counter)
			{
				Destroy(cell.Counter.gameObject);
			}
		}

		cross.ResetScore();
		circle.ResetScore();
		WhoseTurnIsIt = cross;
		solutions.MatchResetCallback();
		foreach (Mutator mutator in mutators)
		{
			mutator.ResetMutator();
		}
	}

	/// <summary>
	/// Spawns a counter, a player's or a pickup, onto a tile.
	/// </summary>
	/// <param name="counterPrefab">The counter to spawn.</param>
	/// <param name="tileIndex">The index of the tile.</param>
	public Counter PlaceCounter(GameObject counterPrefab, int tileIndex)
	{
		Counter counter = Instantiate(counterPrefab, Cells[tileIndex].transform.position + Vector3.back, Quaternion.identity).GetComponent<Counter>();
		if (MatchmakingSystem.IsHostClient)
		{
			counter.GetComponent<NetworkObject>().Spawn(true);
		}
		counter.AssignToTile(tileIndex);
		return counter;
	}

	/* ---------- UTILITY ---------- */
	private void Awake()
	{
		Cells = tileGrid.GetComponentsInChildren<Cell>();
		int boardWidth = (int)Mathf.Sqrt(Cells.Length);
		for (int index = 0; index < Cells.Length; index++)
		{
			Cells[index].Index = index;
			for (int id = 0; id < 8; id++)
			{
				int row = index / boardWidth + adjacentRowOffsets[id];
				int column = index % boardWidth + adjacentColumnOffsets[id];
				bool onBoard = row >= 0 && row < boardWidth && column >= 0 && column < boardWidth;
				int adjacentIndex = onBoard ? row * boardWidth + column : -1;
				Cells[index].AdjacentCells[id] = new Cell.AdjacentCell { cell = onBoard ? Cells[adjacentIndex] : null, id = (Cell.CellID)id, index = adjacentIndex };
			}
		}

		WhoseTurnIsIt = cross;
		ChosenPlayer = MatchmakingSystem.IsJoiningClient ? circle : cross;
	}

	/// <summary>
	/// Hands the turn to the other player, clears the tile highlights and gives each mutator its chance to spawn a pickup.
	/// </summary>
	private void EndTurn()
	{
		turnInProgress = false;
		WhoseTurnIsIt = WhoseTurnIsIt == cross ? circle : cross;
		foreach (Cell cell in Cells)
		{
			cell.ToggleTile(false, Color.white);
		}

		foreach (Mutator mutator in mutators)
		{
			if (System.Array.Exists(Cells, cell => !cell.Counter) && Random.Range(0, 100) < ((IInteractiveMutator)mutator).SpawnChance)
			{
				mutator.GenerateCounters();
			}
		}
		EndTurnEvent.Invoke();
	}
}
