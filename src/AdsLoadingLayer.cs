/// <summary>
/// Loading layer shown by the ads; only its studio setting is used.
/// </summary>
public class AdsLoadingLayer
{
    public enum AdsLoadingStudio
    {
        Default,
    }
}
