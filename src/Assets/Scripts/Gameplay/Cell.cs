using UnityEngine;

public class Cell : MonoBehaviour
{
	public enum CellID
	{
		UpLeft,
		Up,
		UpRight,
		Left,
		Right,
		DownLeft,
		Down,
		DownRight
	}

	public struct AdjacentCell
	{
		public Cell cell;
		public CellID id;
		public int index;
	}

	/* ---------- VARIABLES ---------- */
	private SpriteRenderer tileRenderer = null;
	private Color tileColour = Color.white;
	private GameManager gameManager = null;

	public int Index { get; set; } = 0;
	public Counter Counter { get; set; } = null;
	/// <summary>The eight neighbouring cells, indexed by (int)CellID; cell is null past the board's edge.</summary>
	public AdjacentCell[] AdjacentCells { get; } = new AdjacentCell[8];
	public AdjacentCell UpLeft { get { return AdjacentCells[(int)CellID.UpLeft]; } }
	public AdjacentCell Up { get { return AdjacentCells[(int)CellID.Up]; } }
	public AdjacentCell UpRight { get { return AdjacentCells[(int)CellID.UpRight]; } }
	public AdjacentCell Left { get { return AdjacentCells[(int)CellID.Left]; } }
	public AdjacentCell Right { get { return AdjacentCells[(int)CellID.Right]; } }
	public AdjacentCell DownLeft { get { return AdjacentCells[(int)CellID.DownLeft]; } }
	public AdjacentCell Down { get { return AdjacentCells[(int)CellID.Down]; } }
	public AdjacentCell DownRight { get { return AdjacentCells[(int)CellID.DownRight]; } }

	/* ---------- METHODS ---------- */
	/// <summary>
	/// Highlights the tile in the given colour, or returns it to its own colour.
	/// </summary>
	/// <param name="highlighted">Whether the tile is highlighted.</param>
	/// <param name="colour">The highlight's colour.</param>
	public void ToggleTile(bool highlighted, Color colour)
	{
		tileRenderer.color = highlighted ? colour : tileColour;
	}

	private void Awake()
	{
		tileRenderer = GetComponent<SpriteRenderer>();
		tileColour = tileRenderer.color;
	}

	private void Start()
	{
		gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
	}

	private void OnMouseDown()
	{
		gameManager.OnTilePressed(Index);
	}
}
