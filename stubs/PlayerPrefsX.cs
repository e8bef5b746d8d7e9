// Stand-in for the PlayerPrefsX helper script: bools and int arrays saved on top of PlayerPrefs.
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string name, bool value) => PlayerPrefs.SetInt(name, value ? 1 : 0);

    public static bool GetBool(string name) => PlayerPrefs.GetInt(name) == 1;

    public static void SetIntArray(string key, int[] intArray) => PlayerPrefs.SetString(key, string.Join(",", intArray));

    public static int[] GetIntArray(string key)
    {
        string saved = PlayerPrefs.GetString(key);
        return saved.Length == 0 ? new int[0] : saved.Split(',').Select(int.Parse).ToArray();
    }
}
