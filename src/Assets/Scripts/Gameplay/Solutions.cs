/*
 * Finds and scores lines of four or more matching counters that pass through a just-placed
 * counter. Scoring runs only offline or on the host, and VFX reach clients through a ClientRpc.
 * For each of four axes, GetScoringLine uses LastIndexInLine to reach one end of the run and then
 * walks back through the placed cell with AggregateCounters. OnScore awards the points. While
 * counters are moving, the counter is queued instead, and CheckUncheckedCounters later replays the
 * queue in tile order as one batch. allRegisteredScoringIndexes stops a line scoring twice within
 * a batch. delayBeforeExitingEarly counts active power-ups and floating VFX, and WaitForDelay
 * waits on it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

public class Solutions : NetworkBehaviour
{
	public enum ScoringMoveType
	{
		ScoringLine,
		BlockedLine,
		NoScore
	}

	/// <summary>
	/// Goes false when a counter is deferred and true again once the queue is replayed or the match
	/// resets.
	/// </summary>
	public bool ScoresCalculated { get; private set; } = true;
	private const int scoreThreshold = 4;
	private const string crossTag = "Cross";
	private const string circleTag = "Circle";
	[SerializeField]
	private Sprite circleHighlighted = null;
	[SerializeField]
	private Sprite crossHighlighted = null;
	private List<Counter> uncheckedCounters = new List<Counter>();
	/// <summary>
	/// Raised by power-up use and by each spawned FloatingGraphic, and lowered when they resolve or
	/// are destroyed.
	/// </summary>
	private int delayBeforeExitingEarly = 0;
	[SerializeField, Tooltip("The VFX to play next to a counter when points are scored.")]
	protected GameObject pointsVFX = null;
	[SerializeField, Tooltip("The VFX to play next to a counter that has blocked a potential scoring line.")]
	protected GameObject blockedScoringLineVFX = null;
	private GameManager gameManager = null;
	protected Canvas gameplayCanvas = null;
	private bool pointsScored = false;
	private bool lineScored = false;
	/// <summary>
	/// The index arrays of lines accepted in the current batch, cleared when the batch finishes.
	/// </summary>
	private List<int[]> allRegisteredScoringIndexes = new List<int[]>();

	public void CalculateScores(Cell tile, bool registerBlocking)
	{
		if (MatchmakingSystem.IsJoiningClient)
		{
			return;
		}

		if (!tile || !tile.Counter || !tile.Counter.IsActive.Value || (!tile.Counter.CompareTag(crossTag) && !tile.Counter.CompareTag(circleTag)))
		{
			return;
		}

		// A counter arriving while counters move, or while others are already queued, is queued
		// once and left for CheckUncheckedCounters. During the replay, each counter is already in
		// the queue, so it passes unless counters are moving again.
		if (Counter.AreAnyCountersMoving || (uncheckedCounters.Count > 0 && !uncheckedCounters.Contains(tile.Counter)))
		{
			if (!uncheckedCounters.Contains(tile.Counter))
			{
				uncheckedCounters.Add(tile.Counter);
				ScoresCalculated = false;
			}
			return;
		}

		// Only one half of each axis is listed, because GetScoringLine also walks the opposite
		// way, so these four cover all eight neighbours.
		Cell.AdjacentCell[] searchDirections = new Cell.AdjacentCell[4]
		{
			tile.UpLeft,
			tile.Up,
			tile.UpRight,
			tile.Left
		};
		List<int> newScoringIndexes = new List<int>();
		ScoringMoveType scoreType = ScoringMoveType.NoScore;
		// Starting at -1 means the first accepted line brings a streak to 0, and lastScorer gets a
		// bonus only from the second line in the same call onward.
		int positiveScoreStreak = -1;
		int negativeScoreStreak = -1;

		foreach (Cell.AdjacentCell adjacentCell in searchDirections)
		{
			// The first pass looks for a run of the placed counter's own tag.
			CalculateScoresResolveOutcome(adjacentCell.id, gameManager.Cells[tile.Index].Counter.tag, out scoreType, ref positiveScoreStreak, Player.LastScorer);
			if (scoreType == ScoringMoveType.ScoringLine)
			{
				lineScored = true;
				pointsScored = true;
			}

			if (!registerBlocking)
			{
				continue;
			}

			// The second pass searches for the opponent's tag. A run of opponent counters passing
			// through the placed counter comes back with exactly one different counter, so it
			// counts as a BlockedLine.
			CalculateScoresResolveOutcome(adjacentCell.id, gameManager.Cells[tile.Index].Counter.tag == crossTag ? circleTag : crossTag, out scoreType, ref negativeScoreStreak, Player.LastBlocker);
			if (scoreType == ScoringMoveType.BlockedLine)
			{
				pointsScored = true;
				OnScoreVFX((int)scoreType, tile.Index);
			}

			void CalculateScoresResolveOutcome(Cell.CellID searchDirection, string counterToSearchFor, out ScoringMoveType scoreType, ref int scoreStreakPoints, Player lastScorer)
			{
				List<int> scoringIndexes;
				bool foundDifferentCounter;
				GetScoringLine(tile.Index, searchDirection, out scoringIndexes, out foundDifferentCounter, registerBlocking, counterToSearchFor);
				scoreType = foundDifferentCounter ? ScoringMoveType.BlockedLine : ScoringMoveType.ScoringLine;

				// differences comes from the last registered line compared. For example, a blocked
				// target [5,6,7,8] against a last registered [5,1,2,3] gives 3, which is the
				// target's count minus one, so the target is rejected.
				bool duplicatedScoringIndex = SequenceExistsInMultipleCollections(allRegisteredScoringIndexes.ToArray(), scoringIndexes.ToArray(), out var differences);
				bool equalIndexSequence = scoringIndexes.Count >= scoreThreshold && differences == scoringIndexes.Count - 1 && (scoreType == ScoringMoveType.BlockedLine);
				// Points go to the owner of the placed counter in both passes.
				if (!duplicatedScoringIndex && !equalIndexSequence && OnScore(tile.Counter.Owner.Name.ToString(), scoringIndexes, scoreType))
				{
					newScoringIndexes.AddRange(scoringIndexes);
					allRegisteredScoringIndexes.Add(scoringIndexes.ToArray());
					scoreStreakPoints++;

					if (scoreStreakPoints > 0 && lastScorer)
					{
						// Called with the NoScore type and the streak count. For example, two
						// lines in one call give a streak of 1.
						lastScorer.ScorePoints((int)ScoringMoveType.NoScore, scoreStreakPoints);
					}
				}
				else
				{
					scoreType = ScoringMoveType.NoScore;
				}
			}
		}

		if (lineScored)
		{
			// newScoringIndexes also holds accepted blocked lines, so those counters are
			// highlighted too when any scoring line was found.
			foreach (int index in newScoringIndexes)
			{
				if (!gameManager.Cells[index].Counter)
				{
					continue;
				}

				gameManager.Cells[index].Counter.Scoring(true);
				gameManager.Cells[index].Counter.HighlightCounter(true);
				OnScoreVFX((int)ScoringMoveType.ScoringLine, index);
			}
		}

		// During a replay, cleanup waits for the last queued counter, so earlier counters in the
		// batch still see lines registered before them.
		if (uncheckedCounters.Count > 0 && tile.Counter != uncheckedCounters.Last())
		{
			return;
		}

		if (pointsScored)
		{
			pointsScored = false;
			allRegisteredScoringIndexes.Clear();
		}

		if (lineScored)
		{
			lineScored = false;
			// Only a completed scoring line, not a block, triggers this.
			Counter.DeactivateAllPlayerCounters();
		}
	}

	public void CheckUncheckedCounters()
	{
		if (uncheckedCounters.Count == 0)
		{
			return;
		}

		// Counters are replayed in ascending tile index order, whatever order they were queued in.
		uncheckedCounters = uncheckedCounters.OrderBy(x => x.ParentTile.Index).ToList();

		foreach (Counter counter in uncheckedCounters)
		{
			CalculateScores(counter.ParentTile, true);
		}

		uncheckedCounters.Clear();
		ScoresCalculated = true;
	}


	public async Task WaitForScoresToCalculate()
	{
		int timesWaited = 0;

		// Polls every 2 seconds. Waits while counters move do not count, so it returns once scores
		// are calculated or after ten counted waits, about 20 seconds.
		while (!(ScoresCalculated || timesWaited >= 10) || Counter.AreAnyCountersMoving)
		{
			await Task.Delay(2000);

			if(Counter.AreAnyCountersMoving)
			{
				continue;
			}

			timesWaited++;
		}
	}

	public async Task WaitForDelay()
	{
		// Polls once a second until every power-up and floating graphic has released its hold.
		while (delayBeforeExitingEarly > 0)
		{
			await Task.Delay(1000);
		}
	}

	public void MatchResetCallback()
	{
		pointsScored = false;
		lineScored = false;
		uncheckedCounters.Clear();
		allRegisteredScoringIndexes.Clear();
		ScoresCalculated = true;
	}

	private void Start()
	{
		if (!gameManager)
		{
			gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
		}

		if (!gameplayCanvas)
		{
			gameplayCanvas = GameObject.FindGameObjectWithTag("Gameplay Canvas").GetComponent<Canvas>();
		}

		// Power-up use and resolution bracket the delay count.
		MutatorNamespace.IInteractiveMutator.PowerUpUsedEvent.AddListener(IncreaseDelay);
		MutatorNamespace.IInteractiveMutator.PowerUpResolvedEvent.AddListener(DecreaseDelay);
	}

	private void GetScoringLine(int pressedTileIndex, Cell.CellID searchDirection, out List<int> scoringIndexes, out bool foundDifferentCounter, bool registerBlocking, string counterToSearchFor)
	{
		// Finds one end of the run in the given direction, flips to the opposite direction and
		// finds the other end. It then collects the run between the two ends, which passes through
		// the pressed tile.
		int startIndex = LastIndexInLine(pressedTileIndex, searchDirection, counterToSearchFor);
		if (searchDirection == Cell.CellID.UpLeft)
		{
			searchDirection = Cell.CellID.DownRight;
		}
		else if (searchDirection == Cell.CellID.Up)
		{
			searchDirection = Cell.CellID.Down;
		}
		else if (searchDirection == Cell.CellID.UpRight)
		{
			searchDirection = Cell.CellID.DownLeft;
		}
		else if (searchDirection == Cell.CellID.Left)
		{
			searchDirection = Cell.CellID.Right;
		}
		int endIndex = pressedTileIndex;
		if ((int)searchDirection >= 0 && (int)searchDirection < 8)
		{
			endIndex = LastIndexInLine(pressedTileIndex, searchDirection, counterToSearchFor);
		}

		AggregateCounters(startIndex, endIndex, searchDirection, registerBlocking, out foundDifferentCounter, out scoringIndexes, counterToSearchFor);
	}

	private void AggregateCounters(int startIndex, int endIndex, Cell.CellID searchDirection, bool registerBlocking, out bool foundDifferentCounter, out List<int> scoringIndexes, string counterToSearchFor)
	{
		scoringIndexes = new List<int>();
		Counter lastCounter = gameManager.Cells[startIndex].Counter;
		scoringIndexes.Add(lastCounter.ParentTile.Index);
		Counter iteratingCounter = gameManager.Cells[startIndex].Counter;
		// In the blocking pass, the start can be the placed counter itself, so the line may count
		// as blocked from its first cell.
		foundDifferentCounter = lastCounter.tag != counterToSearchFor;
		Cell.AdjacentCell nextSearchTile = gameManager.Cells[startIndex].AdjacentCells[(int)searchDirection];

		while (iteratingCounter.ParentTile.Index != endIndex)
		{
			if (!nextSearchTile.cell || !nextSearchTile.cell.Counter || !nextSearchTile.cell.Counter.IsActive.Value)
			{
				// This means there is a gap in the scoring line - A gap is neither blocking nor a player's counter.
				return;
			}

			if (nextSearchTile.cell.Counter.tag != counterToSearchFor)
			{
				// A second different counter, or any different counter when blocking is off, ends
				// the walk and returns the partial list collected so far.
				if (!registerBlocking || foundDifferentCounter)
				{
					// This means we have found an alternating counter in the line already, which is not a valid scoring line.
					return;
				}

				foundDifferentCounter = true;
			}

			scoringIndexes.Add(nextSearchTile.cell.Counter.ParentTile.Index);
			iteratingCounter = nextSearchTile.cell.Counter;
			// The next neighbour is read from the board's cell at the stored index, not from the
			// counter.
			nextSearchTile = gameManager.Cells[nextSearchTile.index].AdjacentCells[(int)searchDirection];
		}
	}

	private int LastIndexInLine(int startingIndex, Cell.CellID searchDirection, string counterToSearchFor)
	{
		// Start by assuming the starting tile is the end of the potential scoring line.
		Counter searchingCounter = gameManager.Cells[startingIndex].Counter;
		Cell.AdjacentCell nextSearchTile = searchingCounter.ParentTile.AdjacentCells[(int)searchDirection];

		while (nextSearchTile.cell != null)
		{
			// If the next tile has no counter, we know we have reached the end of the scoring line.
			if (!nextSearchTile.cell || !nextSearchTile.cell.Counter || !nextSearchTile.cell.Counter.IsActive.Value)
			{
				break;
			}

			if (!nextSearchTile.cell.Counter.CompareTag(counterToSearchFor))
			{
				break;
			}

			// If the next counter is also part of the potential scoring line, 
			// we check the counter in the same search direction to the new potential last in line.
			searchingCounter = nextSearchTile.cell.Counter;
			nextSearchTile = gameManager.Cells[nextSearchTile.index].AdjacentCells[(int)searchDirection];
		}

		// Can return the starting index when no neighbour matches.
		return searchingCounter.ParentTile.Index;
	}

	private bool OnScore(string counterOwner, List<int> scoringIndexes, ScoringMoveType scoreType)
	{
		if (scoringIndexes.Count < scoreThreshold)
		{
			return false;
		}

		// A blocked line earns 1 point, and a scoring line earns its length, so five counters give
		// 5.
		int addScorePoints = scoreType == ScoringMoveType.BlockedLine ? 1 : scoringIndexes.Count;

		// The owner's name is compared with the tag strings. Any other name scores nothing, but
		// the method still returns true.
		if (counterOwner == crossTag)
		{
			gameManager.Cross.ScorePoints((int)scoreType, addScorePoints);
		}
		else if (counterOwner == circleTag)
		{
			gameManager.Circle.ScorePoints((int)scoreType, addScorePoints);
		}

		return true;
	}

	private void IncreaseDelay()
	{
		delayBeforeExitingEarly++;
	}

	private void DecreaseDelay()
	{
		delayBeforeExitingEarly--;
	}

	private void OnScoreVFX(int scoreType, int tileIndex)
	{
		if (gameManager.Cells[tileIndex]?.Counter == null)
		{
			return;
		}

		if (MatchmakingSystem.IsHostClient)
		{
			// The ClientRpc handler returns on the host, so the host spawns its VFX only once.
			PointsScoredNonHostClientRpc(scoreType, tileIndex);
		}

		// Places the VFX half a unit up and right of the counter and one unit along negative z.
		Vector3 position = gameManager.Cells[tileIndex].Counter.transform.position + Vector3.back + (Vector3.up + Vector3.right) * 0.5f;

		switch (scoreType)
		{
			case (int)ScoringMoveType.ScoringLine:
				InstantiateFromPrefabAtGameplayCanvas(pointsVFX, position);
				break;
			case (int)ScoringMoveType.BlockedLine:
				InstantiateFromPrefabAtGameplayCanvas(pointsVFX, position);
				InstantiateFromPrefabAtGameplayCanvas(blockedScoringLineVFX, gameManager.Cells[tileIndex].Counter.transform.position + Vector3.back);
				break;
			default:
				InstantiateFromPrefabAtGameplayCanvas(pointsVFX, position);
				break;
		}
	}

	[ClientRpc(Delivery = RpcDelivery.Reliable)]
	private void PointsScoredNonHostClientRpc(int scoreType, int tileIndex)
	{
		if (MatchmakingSystem.IsHostClient)
		{
			return;
		}

		OnScoreVFX(scoreType, tileIndex);
	}

	/// <summary>
	/// Returns true when any registered array matches the target position by position over the
	/// registered array's length. For example, [3,4,5,6] matches the target [3,4,5,6,7], because a
	/// registered array that is a prefix of the target counts. A target shorter than a registered
	/// array never matches that array.
	/// </summary>
	internal static bool SequenceExistsInMultipleCollections(int[][] multipleCollections, int[] targetSequence, out int differences)
	{
		bool foundCollection = true;
		differences = 0;

		foreach (var collection in multipleCollections)
		{
			foundCollection = true;
			differences = 0;

			for (int i = 0; i < collection.Length; i++)
			{
				if (i >= targetSequence.Length)
				{
					foundCollection = false;
					differences++;
					break;
				}
				if (collection[i] != targetSequence[i])
				{
					foundCollection = false;
					differences++;
				}
			}

			if (foundCollection)
			{
				return true;
			}
		}

		return false;
	}

	private void InstantiateFromPrefabAtGameplayCanvas(GameObject vfxToSpawn, Vector3 spawnPosition)
	{
		FloatingGraphic floatingGraphic = Instantiate(vfxToSpawn, spawnPosition, Quaternion.identity, gameplayCanvas.transform).GetComponent<FloatingGraphic>();

		// Only VFX that carry a FloatingGraphic hold the delay, and they release it when
		// destroyed.
		if (floatingGraphic)
		{
			IncreaseDelay();
			floatingGraphic.OnDestroyEvent.AddListener(DecreaseDelay);
		}
	}
}
