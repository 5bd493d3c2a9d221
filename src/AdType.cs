/// <summary>
/// Ad kinds; several can be asked for at once, e.g. Banner | Interstitial.
/// </summary>
[System.Flags]
public enum AdType
{
    Banner = 1,
    Interstitial = 2,
}
