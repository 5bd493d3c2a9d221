// Stand-in for the PlayerPrefsX helper script (global namespace): Vector3 values over UnityEngine.PlayerPrefs.
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>Stores the vector under the key as "x|y|z" (round-trip, invariant culture).</summary>
    public static bool SetVector3(string key, Vector3 vector)
    {
        PlayerPrefs.SetString(key, F(vector.x) + "|" + F(vector.y) + "|" + F(vector.z));
        return true;
    }

    /// <summary>The stored vector, or defaultValue when the key is missing or does not hold one.</summary>
    public static Vector3 GetVector3(string key, Vector3 defaultValue)
    {
        if (!PlayerPrefs.HasKey(key)) return defaultValue;
        string[] parts = PlayerPrefs.GetString(key, "").Split('|');
        float x, y, z;
        if (parts.Length != 3 || !P(parts[0], out x) || !P(parts[1], out y) || !P(parts[2], out z)) return defaultValue;
        return new Vector3(x, y, z);
    }

    private static string F(float v) { return v.ToString("R", CultureInfo.InvariantCulture); }

    private static bool P(string s, out float v)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }
}
