/// <summary>
/// Columns of the message CSV, in order.
/// </summary>
public enum NewMessageData
{
    RoleIndex,
    Audio,
    Message,
}
