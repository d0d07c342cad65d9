// Stand-in for PlayerPrefsX, the community script that keeps arrays in PlayerPrefs: a string array
// is kept as one PlayerPrefs string, its items joined by a line break, which no skin name holds.
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetStringArray(string key, string[] value) => PlayerPrefs.SetString(key, string.Join('\n', value));

    public static string[] GetStringArray(string key)
    {
        string joined = PlayerPrefs.GetString(key);
        return joined == string.Empty ? new string[0] : joined.Split('\n');
    }
}
