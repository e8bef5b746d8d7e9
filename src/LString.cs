/*
 * Looks up the game's texts in English or Slovak, picking the language from the code saved in
 * PlayerPrefs under "language". Each lookup indexes a key's pair, or the instructions pair, with
 * LanguageIndex at the moment of reading. ChangeLangueage only saves the new code, so a text
 * already shown changes only when it is read again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LString : MonoBehaviour {

    [Header("Mode Button Text")]
    public Text modeText;

    //LANGUAGES
    public const string EN = "EN";
    /// <summary>
    /// These codes are also the values saved under "language".
    /// </summary>
    public const string SK = "SK";

    //KEYS
    public const string MODE = "MODE";
    public const string TIME = "TIME";
    public const string ARCADE = "ARCADE";
    public const string BUZZER_BEATER = "BUZZER_BEATER";
    public const string HIGH_SHOT = "HIGH_SHOT";
    public const string OFF_THE_BOARD = "OFF_THE_BOARD";
    public const string CLEAN_SHOT = "CLEAN_SHOT";
    public const string COMBO = "COMBO";
    public const string ON_FIRE = "ON_FIRE";
    public const string LANGUAGES = "LANGUAGES";
    public const string INSTUCTION_WORD = "INSTUCTION_WORD";
    public const string PAUSE = "PAUSE";
    public const string OPTIONS = "OPTIONS";

    // Each key holds its English text first and its Slovak text second.
    private static readonly Dictionary<string, string[]> strings = new Dictionary<string, string[]>
    {
        { MODE, new[] { "MODE", "MÓD" } },
        { TIME, new[] { "TIME", "ČAS" } },
        { ARCADE, new[] { "ARCADE", "ARKÁDA" } },
        { BUZZER_BEATER, new[] { "BUZZER BEATER", "KÔŠ SO SIRÉNOU" } },
        { HIGH_SHOT, new[] { "HIGH SHOT", "VYSOKÁ STRELA" } },
        { OFF_THE_BOARD, new[] { "OFF THE BOARD", "OD DOSKY" } },
        { CLEAN_SHOT, new[] { "CLEAN SHOT", "ČISTÝ KÔŠ" } },
        { COMBO, new[] { "COMBO", "KOMBO" } },
        { ON_FIRE, new[] { "ON FIRE", "V OHNI" } },
        { LANGUAGES, new[] { "LANGUAGES", "JAZYKY" } },
        { INSTUCTION_WORD, new[] { "INSTRUCTIONS", "NÁVOD" } },
        { PAUSE, new[] { "PAUSE", "PAUZA" } },
        { OPTIONS, new[] { "OPTIONS", "NASTAVENIA" } },
    };

    /// <summary>
    /// Same order as each pair in strings: English first, Slovak second.
    /// </summary>
    private static readonly string[] instructions =
    {
        "Tap the screen to throw the ball up and toward the basket. Score before the time runs out: " +
        "every basket shortens the countdown. A shot that touches no rim keeps your combo going, " +
        "and each basket of a combo is worth more. Pick up coins to buy new courts.",
        "Ťukni na obrazovku a lopta vyletí hore smerom ku košu. Skóruj skôr, ako vyprší čas: " +
        "každý kôš skracuje odpočet. Strela, ktorá sa nedotkne obruče, drží kombo a každý ďalší kôš " +
        "kombá má vyššiu hodnotu. Zbieraj mince a kupuj nové ihriská.",
    };

    // The language is saved, so it is the one of the last run; English on the first run.
    private static int LanguageIndex
    {
        // Any saved value other than "SK", including an unknown code, gives index 0, which is
        // English.
        get { return PlayerPrefs.GetString("language", EN) == SK ? 1 : 0; }
    }

    public static string INSTRUCTION_TEXT
    {
        get { return instructions[LanguageIndex]; }
    }

    public static string GetString(string key)
    {
        // A key missing from strings makes the dictionary throw KeyNotFoundException.
        return strings[key][LanguageIndex];
    }

    public void ChangeLangueage(string lang)
    {
        // The code is saved as given, so any value other than "SK" reads back as English.
        PlayerPrefs.SetString("language", lang);
    }
}
