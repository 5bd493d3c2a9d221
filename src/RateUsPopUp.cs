/// <summary>
/// Asks the player to rate the game; its close button closes it.
/// </summary>
public class RateUsPopUp : BasePopUp
{
}
