/// <summary>
/// The bomb mutator's pickup: a counter that gives its power-up to the player who puts a counter on its tile.
/// </summary>
public class BombCounter : Counter
{
}
