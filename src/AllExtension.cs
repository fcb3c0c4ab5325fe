using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers the UI code calls as extensions.
/// </summary>
public static class AllExtension
{
    /// <summary>
    /// "#RRGGBB" or "#RRGGBBAA" to a colour; the alpha is 1 when it is left out.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        float Part(int i) => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
        return new Color(Part(0), Part(2), Part(4), hex.Length >= 8 ? Part(6) : 1f);
    }

    /// <summary>
    /// The same vector with another x.
    /// </summary>
    public static Vector3 With(this Vector3 v, float x)
    {
        return new Vector3(x, v.y, v.z);
    }

    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }
}
