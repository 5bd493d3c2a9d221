/// <summary>
/// Only its touch event type is named by the game.
/// </summary>
public class SpriteLayerInputManager
{
    public class TouchEvent
    {
    }
}
