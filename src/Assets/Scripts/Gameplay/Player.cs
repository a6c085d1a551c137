using MutatorNamespace;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Player : NetworkBehaviour
{
	/* ---------- VARIABLES ---------- */
	[SerializeField, Tooltip("The player's name, which is also the tag of its counters.")]
	private string playerName = "Cross";
	[SerializeField]
	private int index = 0;
	[SerializeField]
	private Sprite sprite = null;
	[SerializeField, Tooltip("The text that shows the player's score.")]
	private TextMeshProUGUI scoreText = null;
	private int score = 0;

	public string Name { get { return playerName; } }
	public int Index { get { return index; } }
	public Sprite Sprite { get { return sprite; } }
	public static Player LastScorer { get; private set; } = null;
	public static Player LastBlocker { get; private set; } = null;

	/* ---------- POWER-UP VARIABLES ---------- */
	/// <summary>The held power-ups, indexed by power-up index; null where not held.</summary>
	public IInteractiveMutator[] PowerUps { get; } = new IInteractiveMutator[3];
	public bool CanBomb { get { return PowerUps[1] != null; } }
	public IInteractiveMutator SelectedPowerUp { get; private set; } = null;
	/// <summary>Raised with the player's index, the power-up's index and whether it was collected or taken away.</summary>
	public UnityEvent<int, int, bool> PowerUpStateChanged { get; } = new UnityEvent<int, int, bool>();

	/* ---------- SCORING ---------- */
	/// <summary>
	/// Adds points to the player's score.
	/// </summary>
	/// <param name="scoreType">A Solutions.ScoringMoveType: a scoring line makes this the last scorer, a blocked line the last blocker.</param>
	/// <param name="points">The points to add.</param>
	public void ScorePoints(int scoreType, int points)
	{
		score += points;
		scoreText.text = score.ToString();

		if (scoreType == (int)Solutions.ScoringMoveType.ScoringLine)
		{
			LastScorer = this;
		}
		else if (scoreType == (int)Solutions.ScoringMoveType.BlockedLine)
		{
			LastBlocker = this;
		}
	}

	public void ResetScore()
	{
		score = 0;
		scoreText.text = "0";
		LastScorer = null;
		LastBlocker = null;
	}

	/* ---------- POWER-UPS ---------- */
	public void CollectPowerUp(IInteractiveMutator powerUp)
	{
		PowerUps[powerUp.PowerUpIndex] = powerUp;
		powerUp.PreviousPlayerToGetPowerUp = index;
		PowerUpIcon(powerUp).color = Color.white;
		PowerUpStateChanged.Invoke(index, powerUp.PowerUpIndex, true);
	}

	public void RemovePowerUp(int powerUpIndex)
	{
		IInteractiveMutator powerUp = PowerUps[powerUpIndex];
		if (powerUp == null)
		{
			return;
		}

		PowerUps[powerUpIndex] = null;
		if (SelectedPowerUp == powerUp)
		{
			SelectedPowerUp = null;
		}
		PowerUpIcon(powerUp).color = Color.black;
		PowerUpStateChanged.Invoke(index, powerUpIndex, false);
	}

	/// <summary>
	/// Selects a held power-up for the next tile press.
	/// </summary>
	/// <param name="powerUpIndex">The power-up's index; -1 selects nothing.</param>
	public void SelectPowerUp(int powerUpIndex)
	{
		SelectedPowerUp = powerUpIndex == -1 ? null : PowerUps[powerUpIndex];
		(SelectedPowerUp as BombMutator)?.ToggleTiles();
	}

	[ServerRpc(RequireOwnership = false)]
	public void SelectPowerUpServerRpc(string playerName, int powerUpIndex)
	{
		if (playerName == Name)
		{
			SelectPowerUp(powerUpIndex);
		}
	}

	private Image PowerUpIcon(IInteractiveMutator powerUp)
	{
		return index == 0 ? powerUp.CrossesPowerUpIcon : powerUp.CirclesPowerUpIcon;
	}
}
