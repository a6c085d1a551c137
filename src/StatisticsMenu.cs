/// <summary>
/// Menu that adds nothing to the base open, close and positioning behaviour.
/// </summary>
public class StatisticsMenu : Menu
{
}
