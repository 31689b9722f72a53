// Stand-in for the PreciseLocale plugin: the device region comes from env LANG (de_DE -> "DE").
using System;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        string lang = Environment.GetEnvironmentVariable("LANG");
        if (lang == null)
        {
            return null;
        }
        string[] parts = lang.Split('.', '@')[0].Split('_');
        return parts.Length > 1 && parts[1].Length > 0 ? parts[1].ToUpperInvariant() : null;
    }
}
