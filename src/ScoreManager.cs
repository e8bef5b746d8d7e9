/*
 * Keeps the running game's score and coin count, the saved best scores and coin total, and
 * lifetime statistics. Persistent values live in PlayerPrefs, and a missing key reads as 0. The
 * static counters mirror their saved values so other code can read them directly. Each method that
 * changes a shown value rewrites its label at once. Confetti plays at most once for each time
 * confettiesEnabled is set true.
 */
using UnityEngine;
using TMPro;

public class ScoreManager : MonoBehaviour {

    [Header("Score Texts")]
    public TextMeshProUGUI scoreText;

    [Header("Coin Texts")]
    public TextMeshProUGUI playerCoinsText;
    public TextMeshProUGUI inGameCoinsText;

    [Header("Confetti")]
    public ParticleSystem confetti;

    [Header("Statistics Texts")]
    public TextMeshProUGUI totalGamesText;
    public TextMeshProUGUI totalBasketsText;
    public TextMeshProUGUI buzzerBeatersText;
    public TextMeshProUGUI highShotsText;
    public TextMeshProUGUI offTheBoardText;
    public TextMeshProUGUI cleanShotsText;
    public TextMeshProUGUI bestComboText;
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI bestScoreTimeModeText;

    [HideInInspector]
    public int score;
    [HideInInspector]
    public bool confettiesEnabled;

    private int inGameCoins;

    //STATISTICS
    public static int totalGames;
    public static int totalBaskets;
    public static int buzzerBeaters;
    public static int highShots;
    public static int offTheBoard;
    public static int cleanShots;
    public static int bestCombo;

    //ACTUAL SCORE-------------------------------------------------

    public void UpdateActualScore(int addedScore)
    {
        // A negative amount lowers the score; the label is rewritten either way.
        score += addedScore;
        scoreText.text = score.ToString();
    }

    public void ClearActualScore()
    {
        score = 0;
        scoreText.text = score.ToString();
    }

    //BEST SCORE---------------------------------------------------

    public void AddBestScore(int newScore)
    {
        // Only a strictly higher score is saved, so a tie neither replaces the best nor plays
        // confetti; with no best saved, any score above 0 becomes the best.
        if (newScore > GetBestScore())
        {
            PlayerPrefs.SetInt("bestScore", newScore);
            PlayConfetties();
        }
    }

    /// <summary>
    /// The time mode's best is kept under its own key, so the two bests never overwrite each other.
    /// </summary>
    public void AddBestScoreInTimeMode(int newScore)
    {
        if (newScore > GetBestScoreInTimeMode())
        {
            PlayerPrefs.SetInt("bestScoreTimeMode", newScore);
            PlayConfetties();
        }
    }

    public int GetBestScore()
    {
        return PlayerPrefs.GetInt("bestScore");
    }

    public int GetBestScoreInTimeMode()
    {
        return PlayerPrefs.GetInt("bestScoreTimeMode");
    }

    // Only the first new best of a game plays the confetti.
    private void PlayConfetties()
    {
        if (confettiesEnabled)
        {
            confetti.Play();
            confettiesEnabled = false;
        }
    }

    //COINS--------------------------------------------------------

    public int GetPlayerMoney()
    {
        return PlayerPrefs.GetInt("coins");
    }

    public void BuySomething(int price)
    {
        // The price comes off the saved total and the coins label is rewritten; for example 50
        // coins and a price of 30 leave 20.
        PlayerPrefs.SetInt("coins", GetPlayerMoney() - price);
        SetPLayerCoinsText();
    }

    public void SetPLayerCoinsText()
    {
        playerCoinsText.text = GetPlayerMoney().ToString();
    }

    public void ClearInGameCoin()
    {
        inGameCoins = 0;
        inGameCoinsText.text = inGameCoins.ToString();
    }

    public void AddInGameCoin()
    {
        inGameCoins++;
        inGameCoinsText.text = inGameCoins.ToString();
        // Each pickup is added to the saved total at once, so it is kept however the game ends;
        // only the in-game label is rewritten here, and the player's total label waits for
        // SetPLayerCoinsText.
        PlayerPrefs.SetInt("coins", GetPlayerMoney() + 1);
    }

    //STATISTICS---------------------------------------------------

    public static void LoadScore()
    {
        // Overwrites every static counter with its saved value.
        totalGames = PlayerPrefs.GetInt("totalGames");
        totalBaskets = PlayerPrefs.GetInt("totalBaskets");
        buzzerBeaters = PlayerPrefs.GetInt("buzzerBeaters");
        highShots = PlayerPrefs.GetInt("highShots");
        offTheBoard = PlayerPrefs.GetInt("offTheBoard");
        cleanShots = PlayerPrefs.GetInt("cleanShots");
        bestCombo = PlayerPrefs.GetInt("bestCombo");
    }

    // Each counter is read from PlayerPrefs before it is raised, so it is right even before
    // LoadScore.
    private static int AddOne(string key)
    {
        // For example, with 4 saved it saves and returns 5.
        int value = PlayerPrefs.GetInt(key) + 1;
        PlayerPrefs.SetInt(key, value);
        return value;
    }

    public static void AddTotalGames() { totalGames = AddOne("totalGames"); }
    public static void AddTotalBaskets() { totalBaskets = AddOne("totalBaskets"); }
    public static void AddBuzzerBeaters() { buzzerBeaters = AddOne("buzzerBeaters"); }
    public static void AddHighShots() { highShots = AddOne("highShots"); }
    public static void AddOfTheBoard() { offTheBoard = AddOne("offTheBoard"); }
    public static void AddCleanShots() { cleanShots = AddOne("cleanShots"); }

    public static void AddBestCombo(int combo)
    {
        // Only a strictly higher combo replaces the saved best and its static copy.
        if (combo > PlayerPrefs.GetInt("bestCombo"))
        {
            PlayerPrefs.SetInt("bestCombo", combo);
            bestCombo = combo;
        }
    }

    public void SetStatistics()
    {
        // Reloads first so the labels show the saved values.
        LoadScore();

        totalGamesText.text = totalGames.ToString();
        totalBasketsText.text = totalBaskets.ToString();
        buzzerBeatersText.text = buzzerBeaters.ToString();
        highShotsText.text = highShots.ToString();
        offTheBoardText.text = offTheBoard.ToString();
        cleanShotsText.text = cleanShots.ToString();
        bestComboText.text = bestCombo.ToString();
        bestScoreText.text = GetBestScore().ToString();
        bestScoreTimeModeText.text = GetBestScoreInTimeMode().ToString();
    }
}
