namespace Unit.Player
{
    /// <summary>
    /// Marks the player's unit; all behaviour comes from BaseUnit.
    /// </summary>
    public class Player : BaseUnit
    {
    }
}
