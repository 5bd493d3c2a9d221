/// <summary>
/// Names of the game-wide pause and resume events sent through Messenger.
/// </summary>
public static class Director
{
    public const string EVENT_PAUSE = "EVENT_PAUSE";
    public const string EVENT_RESUME = "EVENT_RESUME";
}
