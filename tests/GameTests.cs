/*
 * Drives the game end to end through a Scene that takes text commands and answers with lines
 * describing what changed on screen. The constructor wipes PlayerPrefs before each launch, so
 * saved counts start from zero. Tests of persistence launch a second Scene over the same saved
 * values. Play sends commands in order and gathers every line they return, and Basket builds one
 * shot from a tap, the listed contacts and a net hit. Most checks match exact screen lines, and a
 * few read fields of the game, ball or score manager directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share PlayerPrefs and Time, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// This is the Scene launched for the current test; the one-argument Play overloads send
    /// commands to it.
    /// </summary>
    private readonly Scene scene;

    public GameTests()
    {
        // The wipe has to come before Launch, because launching reads saved values; a test that
        // sets coins first and then builds its own Scene sees them shown.
        PlayerPrefs.DeleteAll();
        scene = Launch();
    }

    private static Scene Launch()
    {
        Scene launched = new Scene();
        launched.Launch();
        return launched;
    }

    /// <summary>
    /// The lines from all commands are concatenated in command order, so a check on the result
    /// cannot tell which command produced a line.
    /// </summary>
    private static List<string> Play(Scene on, params string[] commands) => commands.SelectMany(on.Run).ToList();

    private List<string> Play(params string[] commands) => Play(scene, commands);

    /// <summary>
    /// Basket("backboard") sends ScreenTouched, "hit backboard", "hit net". With no contacts the
    /// shot is just the tap and the net.
    /// </summary>
    private List<string> Basket(params string[] contacts) =>
        Play(new[] { "ScreenTouched" }.Concat(contacts.Select(c => "hit " + c)).Append("hit net").ToArray());

    [Fact]
    public void LaunchLaysOutTheCourtAndShowsTheMainMenu()
    {
        PlayerPrefs.SetInt("coins", 40);
        Scene launched = new Scene();
        List<string> screen = launched.Launch();

        Assert.Contains("modeButton: \"MODE: ARCADE\"", screen);
        Assert.Contains("bestScore: \"0\"", screen);
        Assert.Contains("coins: \"40\"", screen);
        Assert.Contains("courtsCount: \"1 / 4\"", screen);
        Assert.Contains("background: court1_background", screen);
        Assert.Contains("left/basket: at -2.53, 1", screen);
        Assert.True(launched.game.rightTrigger.transform.position.x < -2.8125f && launched.game.leftTrigger.transform.position.x > 2.8125f);
    }

    [Fact]
    public void ModeSwitchIsSavedForTheNextLaunch()
    {
        Assert.Contains("modeButton: \"MODE: TIME\"", Play("SwitchBetweenModes"));

        // The static Launch does not wipe PlayerPrefs, so this second Scene starts from the mode
        // saved by the switch above.
        Scene next = Launch();
        Assert.True(next.game.timeMode);
        Assert.Equal("MODE: TIME", next.game.modeButtonText.text);
        Assert.True(next.game.timeGO.activeSelf);
    }

    [Fact]
    public void VibrationOffIsSavedAndNothingVibrates()
    {
        Assert.Contains("vibrationOff: shown", Play("TurnOnOffVibration"));
        Play("CallGame");

        // Both a plain basket and a front rim shot are played, and neither may produce a vibration
        // line, which otherwise appears once per basket.
        Assert.DoesNotContain(Basket().Concat(Basket("front_rim")), l => l.StartsWith("vibration"));
        Assert.False(Launch().game.vibrationOn);
    }

    [Fact]
    public void CallGameStartsAGame()
    {
        List<string> screen = Play("CallGame");

        Assert.Contains("menu: IN_GAME", screen);
        Assert.Contains("ballParent: shown", screen);
        Assert.Contains("sound: STARTGAME", screen);
        // The games counter is already saved when the game starts, not at its end.
        Assert.Equal(1, PlayerPrefs.GetInt("totalGames"));
    }

    [Fact]
    public void TapThrowsTheBallTowardTheBasket()
    {
        Play("CallGame", "ball 2");
        List<string> screen = Play("ScreenTouched");

        Vector2 velocity = scene.ball.GetComponent<Rigidbody2D>().velocity;
        Assert.True(velocity.y > 0);
        // The horizontal direction of the throw follows isMovingLeft: x is negative exactly when
        // the game is moving left.
        Assert.Equal(scene.game.isMovingLeft, velocity.x < 0);
        Assert.True(scene.ball.canScore);
        Assert.Contains("particles: ballParticles", screen);
    }

    [Fact]
    public void BasketScoresOnceATapAndSwitchesBaskets()
    {
        Play("CallGame");
        bool left = scene.game.isMovingLeft;
        List<string> screen = Basket();

        Assert.Contains("score: \"1\"", screen);
        Assert.Contains("addedScoreText: \"+1\"", screen);
        Assert.Contains("sound: NETSWISH", screen);
        Assert.NotEqual(left, scene.game.isMovingLeft);
        // A second net hit without a new tap returns no lines, so one tap scores at most once.
        Assert.Empty(Play("hit net"));
        Assert.Equal(1, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void CoinAppearsEveryFewBasketsAndIsPickedUp()
    {
        Play("CallGame");
        // The loop stops as soon as either coin shows, with six baskets at most; the pickup below
        // assumes one appeared by then.
        for (int i = 0; i < 6 && !scene.game.leftCoin.activeSelf && !scene.game.rightCoin.activeSelf; i++)
            Basket();

        Assert.Contains("gameCoins: \"1\"", Play("hit coin"));
        Assert.False(scene.game.leftCoin.activeSelf || scene.game.rightCoin.activeSelf);
        // The coin collected in the game shows in the saved total only after returning to the main
        // menu; the total is 1 because the wipe left 0.
        Assert.Contains("coins: \"1\"", Play("CallPause", "BackToMainMenuFromGame"));
    }

    [Fact]
    public void GameOverShowsThisGamesScore()
    {
        Play("CallGame");
        Basket();
        Basket();
        // Two baskets give 1 + 2 = 3 through the combo. Seven seconds is longer than the arcade
        // countdown, which the countdown theory puts under seven seconds after one basket.
        Assert.Contains("sound: BUZZER", Play("wait 7"));
        List<string> screen = Play("hit ground");

        Assert.Contains("menu: GAME_OVER", screen);
        Assert.Contains("resultScore: \"3\"", screen);
        Assert.Contains("resultBestScore: \"3\"", screen);
        // Continuing from the result screen starts a new game with the score back at 0.
        Assert.Contains("menu: IN_GAME", Play("CountinuPlayFromResultScreen"));
        Assert.Equal(0, scene.scoreManager.score);
    }

    [Fact]
    public void PauseHoldsTheCountdownUntilResumed()
    {
        Play("CallGame");
        Basket();
        // Three seconds run, then the pause, then one more second that must not count.
        Play("wait 3", "CallPause", "wait 1");
        float fill = scene.game.timerImage.fillAmount;

        // Ten paused seconds return nothing and leave the fill as it was; after ResumeGame, one
        // second lowers it.
        Assert.Empty(Play("wait 10"));
        Assert.Equal(fill, scene.game.timerImage.fillAmount);
        Play("ResumeGame", "wait 1");
        Assert.True(scene.game.timerImage.fillAmount < fill);
        Assert.Contains("ballParent: hidden", Play("CallPause", "BackToMainMenuFromGame"));
    }

    [Fact]
    public void LanguagesAndInstructionsFromSettingsAndPause()
    {
        Play("CallSettings", "CallLanguages");
        List<string> screen = Play("SetLanguage SK");

        Assert.Contains("menu: SETTINGS_MENU", screen);
        // Switching language redraws the visible texts at once, including the mode button on the
        // main menu.
        Assert.Contains("modeButton: \"MÓD: ARKÁDA\"", screen);
        // One header text serves both menus: it reads as the settings title when reached from
        // settings and as the pause title when reached from the pause menu.
        Assert.Contains("pauseSettingsHeader: \"NASTAVENIA\"", screen);
        Assert.Contains("languagesInstructionsHeader: \"NÁVOD\"", Play("CallInstructions"));
        Assert.Equal(LString.INSTRUCTION_TEXT, scene.game.instructionsText.text);
        Assert.StartsWith("Ťukni", LString.INSTRUCTION_TEXT);

        Play("BackButtonPressed", "CallGame", "CallPause", "CallInstructions");
        // Instructions were opened from the pause menu this time, so the shared return command
        // leads back to pause, not settings.
        Assert.Contains("menu: GAME_PAUSE_MENU", Play("CallSettingsOrPauseFromLangOrIns"));
        Assert.Equal("PAUZA", scene.game.pauseSettingsHeaderText.text);
    }

    [Fact]
    public void StatisticsShowTheSavedCounts()
    {
        Play("CallGame");
        Basket();
        // The plain basket counts as a clean shot and this one as off the board. The rear rim next
        // resets the combo, so the scores are 1, 2, 1, for a best score of 4, a best combo of 2
        // and 3 baskets.
        Basket("backboard");
        Basket("rear_rim");
        List<string> screen = Play("CallPause", "BackToMainMenuFromGame", "CallStats");

        Assert.Contains("menu: STATISTICS_MENU", screen);
        Assert.Contains("stats/games: \"1\"", screen);
        Assert.Contains("stats/baskets: \"3\"", screen);
        Assert.Contains("stats/cleanShots: \"1\"", screen);
        Assert.Contains("stats/offTheBoard: \"1\"", screen);
        Assert.Contains("stats/bestCombo: \"2\"", screen);
        Assert.Contains("stats/bestScore: \"4\"", screen);
    }

    [Fact]
    public void BallShopOpensAtTheSelectedBall()
    {
        PlayerPrefs.SetInt("currentBallIndex", 2);
        List<string> screen = Play("CallBallShop");

        Assert.Contains("menu: BALL_SHOP", screen);
        // The shop opens on the page equal to the saved ball index.
        Assert.Contains("ballShop: page 2", screen);
    }

    [Fact]
    public void CourtShopBuysSelectsAndPlaysACourt()
    {
        PlayerPrefs.SetInt("coins", 700);
        Play("CallCourtShop");
        // OnIndexChange takes the new page, then the previous one, the order in which the scroll
        // snap reports a change.
        Assert.Contains("courtButton: buy, off", Play("OnIndexChange 2 0"));
        Assert.Contains("courtButton/priceTag/price: \"500\"", Play("OnIndexChange 1 2"));

        // The purchase takes 700 coins to 200 at the price of 500, and owned courts go from 1 to 2
        // of 4.
        List<string> bought = Play("OnButtonPress");
        Assert.Contains("coins: \"200\"", bought);
        Assert.Contains("courtsCount: \"2 / 4\"", bought);
        // On a bought court the same button first selects it, which changes the background, and a
        // third press starts a game there.
        Assert.Contains("background: court2_background", Play("OnButtonPress"));
        List<string> played = Play("OnButtonPress");
        Assert.Contains("menu: IN_GAME", played);
        Assert.Contains("sound: STARTGAME", played);
    }

    [Theory]
    [InlineData("CallSettings", "MAIN_MENU")]
    [InlineData("CallStats", "MAIN_MENU")]
    [InlineData("CallBallShop", "MAIN_MENU")]
    [InlineData("CallCourtShop", "MAIN_MENU")]
    [InlineData("CallQuit", "MAIN_MENU")]
    [InlineData("CallMainMenu", "QUIT")]
    [InlineData("CallGame", "GAME_PAUSE_MENU")]
    [InlineData("CallGame,CallPause", "IN_GAME")]
    [InlineData("CallSettings,CallLanguages", "SETTINGS_MENU")]
    [InlineData("CallGame,CallPause,CallInstructions", "GAME_PAUSE_MENU")]
    [InlineData("CallGame,ScreenTouched,hit net,wait 7,hit ground", "MAIN_MENU")]
    public void BackButtonLeavesEachMenu(string commands, string menu)
    {
        // The commands are split on commas only, since "wait 7" and "hit net" contain spaces.
        Play(commands.Split(','));
        // Back leads to the expected menu: from the main menu it asks to quit, from a game it
        // pauses, from the pause menu it resumes, and after a game over it returns to the main
        // menu.
        Assert.Contains("menu: " + menu, Play("BackButtonPressed"));
    }

    [Fact]
    public void QuitAsksThenEnds()
    {
        Assert.Contains("menu: QUIT", Play("CallQuit"));
        // Asking alone does not set the quit flag; only QuitGame does.
        Assert.False(scene.quit);
        Play("QuitGame");
        Assert.True(scene.quit);
    }

    // RULES ----------------------------------------------------------

    [Theory]
    [InlineData("-3.5", "", "CLEAN SHOT", "cleanShots")]
    [InlineData("-3.5", "backboard", "OFF THE BOARD", "offTheBoard")]
    [InlineData("6", "backboard", "HIGH SHOT", "highShots")]
    [InlineData("6", "front_rim", null, null)]
    [InlineData("-3.5", "backboard,rear_rim", null, null)]
    public void CheckRulesNamesTheShot(string height, string contacts, string label, string statistic)
    {
        Play("CallGame", "ball " + height);
        // RemoveEmptyEntries turns the empty row into no contacts, so that shot is the tap and the
        // net with nothing between.
        List<string> screen = Basket(contacts.Split(',', System.StringSplitOptions.RemoveEmptyEntries));

        // For a null label the compared line is specialShotText with empty quotes, expected zero
        // times; the sound check confirms that no special shot was named.
        Assert.Equal(label == null ? 0 : 1, screen.Count(l => l == "specialShotText: \"" + label + "\""));
        Assert.Equal(label != null, screen.Contains("sound: SPECIALSHOT"));
        // Each row is the game's first basket, so each scores exactly 1, whatever the label.
        Assert.Contains("score: \"1\"", screen);
        if (statistic != null)
            Assert.Equal(1, PlayerPrefs.GetInt(statistic));
    }

    [Fact]
    public void ComboRaisesTheScoreAndARimResetsIt()
    {
        Play("CallGame");
        List<string>[] baskets = Enumerable.Range(0, 6).Select(i => Basket()).ToArray();

        // Six straight clean baskets add 1 through 6, for a score of 21.
        Assert.Equal(new[] { "+1", "+2", "+3", "+4", "+5", "+6" }, baskets.Select(b => b.Single(l => l.StartsWith("addedScoreText")).Split('"')[1]));
        Assert.DoesNotContain(baskets[0], l => l.StartsWith("comboText"));
        Assert.Contains("comboText: \"2 X COMBO\"", baskets[1]);
        Assert.Contains("comboText: \"ON FIRE 5X\"", baskets[4]);
        Assert.Contains("comboText: \"ON FIRE 6X\"", baskets[5]);
        // Each basket returns one vibration line such as "vibration 80"; the second word is the
        // duration that is compared.
        Assert.Equal(new long[] { 25, 35, 35, 35, 80, 60 }, baskets.Select(b => long.Parse(b.Single(l => l.StartsWith("vibration")).Split(' ')[1])));
        Assert.Single(baskets.SelectMany(b => b), "particles: confetti");
        Assert.Contains("IN_SHAKE", scene.game.comboTextAnimator.triggers);

        // The rear rim basket adds only 1 and resets the combo, giving 22, but the best combo of 6
        // stays saved.
        Assert.Contains("addedScoreText: \"+1\"", Basket("rear_rim"));
        Assert.Equal(6, PlayerPrefs.GetInt("bestCombo"));
        Basket();
        Assert.Equal("+1", scene.game.addedScoreText.text);
        // The next basket adds 1 again: 21 + 1 + 1 = 23.
        Assert.Equal("23", scene.scoreManager.scoreText.text);
    }

    [Theory]
    [InlineData(1, 6.85, 6.95)]
    [InlineData(10, 5.9, 6.0)]
    [InlineData(50, 2.4, 2.5)]
    public void ArcadeCountdownShortensPerBasketToAFloor(int baskets, double before, double after)
    {
        Play("CallGame");
        for (int i = 0; i < baskets; i++)
            Basket();

        // Each row brackets the buzzer in a tenth of a second: after one basket it sounds between
        // 6.85 and 6.95 seconds, after fifty between 2.4 and 2.5.
        Assert.DoesNotContain("sound: BUZZER", Play("wait " + before));
        Assert.Contains("sound: BUZZER", Play("wait " + (after - before)));
        Assert.True(scene.game.timeOutMode);
        // The buzzer leaves the game in time-out mode with time running at half speed.
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void BasketAfterTheBuzzerIsABuzzerBeaterInArcade()
    {
        Play("CallGame");
        Basket();
        // The tap before the wait puts the ball in the air as the buzzer sounds, and a tap after
        // the buzzer returns nothing.
        Play("ScreenTouched", "wait 7");
        Assert.Empty(Play("ScreenTouched"));

        // The net hit after the buzzer counts as a buzzer beater and restores normal speed; six
        // more seconds pass without another buzzer.
        List<string> screen = Play("hit net");
        Assert.Contains("specialShotText: \"BUZZER BEATER\"", screen);
        Assert.Contains("buzzerGradient: hidden", screen);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, PlayerPrefs.GetInt("buzzerBeaters"));
        Assert.DoesNotContain("sound: BUZZER", Play("wait 6"));
    }

    [Fact]
    public void TimeModeRunsAMinuteClock()
    {
        Play("SwitchBetweenModes", "CallGame");
        // In time mode the first five seconds give no lines.
        Assert.Empty(Play("wait 5"));
        Basket();

        Assert.Contains("clock/time: \"0:30\"", Play("wait 30"));
        // The waits add up to 5 + 30 + 32 = 67 seconds, past the minute in the test's name, and
        // the ball thrown before the wait still scores after the buzzer.
        Assert.Contains("sound: BUZZER", Play("ScreenTouched", "wait 32"));
        List<string> screen = Play("hit net");
        // Two baskets give 1 + 2 = 3, and a late basket here is not called a buzzer beater.
        Assert.Contains("score: \"3\"", screen);
        Assert.DoesNotContain("specialShotText: \"BUZZER BEATER\"", screen);
        Assert.True(scene.game.timeOutMode);
        Assert.Equal(3, PlayerPrefs.GetInt("bestScoreTimeMode"));
        // The time mode best is saved under its own key, leaving the arcade best at 0.
        Assert.Equal(0, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void SettingsCourtsAndBestScoresSurviveARelaunch()
    {
        PlayerPrefs.SetInt("coins", 600);
        // Court 1 costs 500, so 600 coins leave 100. The second press selects the court, and the
        // basket after CallGame sets the time mode best.
        Play("SwitchBetweenModes", "TurnOnOffVibration", "SetLanguage SK", "CallCourtShop", "OnIndexChange 1 0", "OnButtonPress", "OnButtonPress", "BackButtonPressed", "CallGame");
        Basket();

        // No wipe happens here, so this launch reads everything saved above: mode, vibration,
        // language, court, coins and best score.
        Scene launched = new Scene();
        List<string> screen = launched.Launch();
        Assert.Contains("modeButton: \"MÓD: ČAS\"", screen);
        Assert.True(launched.game.vibrationBtn.activeSelf);
        Assert.Contains("bestScore: \"1\"", screen);
        Assert.Contains("coins: \"100\"", screen);
        Assert.Contains("courtsCount: \"2 / 4\"", screen);
        Assert.Contains("background: court2_background", screen);
    }
}
