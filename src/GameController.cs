/*
 * Runs one Unity scene of a tap-to-shoot basketball game and keeps its menu flow, round state and
 * timers. Start lays out the baskets, side triggers and basket height range from the orthographic
 * camera size. UI buttons call the Call* methods, which set the integer state menuIdx and fire
 * uiAnimator triggers. While menuIdx is IN_GAME, each tap pushes the ball and records its height.
 * SwitchBaskets grades each basket through CheckRules, adds score through ScoreManager, moves the
 * other basket to a random height and starts the Countdown coroutine on the first basket.
 * Countdown drains either a shrinking per-basket arcade timer or a 60-second time-mode clock, and
 * when it runs out it sets timeOutMode and half-speed time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;

/// <summary>
/// Holds the scene references wired in the Inspector and every piece of round and menu state; most
/// of that state is private and changes only through the public Call*, Back*, Switch* and Touch
/// methods.
/// </summary>
public class GameController : MonoBehaviour {

    [Header("Background")]
    public GameObject background;

    [Header("Texts")]
    public LString lstring;

    [Header("Ball")]
    public GameObject ball;
    public GameObject ballParent;

    [Header("Left Basket")]
    public GameObject leftBasket;
    public GameObject leftBasketMainParent;

    [Header("Right Basket")]
    public GameObject rightBasket;
    public GameObject rightBasketMainParent;

    [Header("Side Triggers")]
    public GameObject leftTrigger;
    public GameObject rightTrigger;

    [Header("Ground")]
    public GameObject ground;

    [Header("Camera")]
    public Camera mainCamera;

    [Header("Animators")]
    public Animator leftBasketAnimator;
    public Animator rightBasketAnimator;
    public Animator comboTextAnimator;
    public Animator specialShotTextAnimator;
    public Animator scoreTextAnimator;
    public Animator addedScoreTextAnimator;
    public Animator uiAnimator;
    public Animator leftCoinAnimator;
    public Animator rightCoinAnimator;

    [Header("Shadows")]
    public GameObject leftShadow;
    public GameObject rightShadow;

    [Header("Controllers")]
    public ScoreManager scoreManager;

    [Header("Text fields")]
    public TextMeshProUGUI comboText;
    public TextMeshProUGUI specialShotText;
    public TextMeshPro addedScoreText;
    public TextMeshProUGUI pauseSettingsHeaderText;
    public TextMeshProUGUI languagesInstructionsHeaderText;

    [Header("Timer Image")]
    public UnityEngine.UI.Image timerImage;

    [Header("Colors")]
    public Color minTimeColor;
    public Color midTimeColor;
    public Color maxTimeColor;

    [Header("Ball Particle System")]
    public ParticleSystem defaultParticles;

    [Header("Coin Spawners")]
    public Spawner leftCoinSpawner;
    public Spawner rightCoinSpawner;

    [Header("Coin")]
    public GameObject leftCoin;
    public GameObject rightCoin;

    [Header("Ball Shop Things")]
    public HorizontalScrollSnap ballHSS;
    public BallShopController ballShopController;

    [Header("Court Shop Things")]
    public HorizontalScrollSnap courtHSS;
    public CourtShopController courtShopController;

    [Header("Languages and Instructions")]
    public TextMeshProUGUI instructionsText;
    public TextMeshProUGUI versionText;

    public GameObject flagContainer;
    public GameObject instructionsContainer;

    [Header("Buzer Beater Gradient")]
    public GameObject buzzerGradient;

    [Header("Vibration Button")]
    public GameObject vibrationBtn;
    /// <summary>
    /// This starting value is saved to PlayerPrefs the first time VibrationOnOff or
    /// TurnOnOffVibration runs and finds no "vibration" key.
    /// </summary>
    public bool vibrationOn = true;

    [Header("Sound Manager")]
    public SoundManager soundManager;

    [Header("Result Screen Scores")]
    public TextMeshProUGUI scoreResultScreen;
    public TextMeshProUGUI bestScoreResultScreen;

    [Header("Mode Button Text")]
    public Text modeButtonText;

    [Header("Best Score Text")]
    public TextMeshProUGUI bestScoreMainMenu;

    [Header("Ball Script")]
    public Ball ballScript;

    [Header("Clock")]
    public GameObject h1;
    public GameObject h2;
    public GameObject timeGO;
    public TextMeshProUGUI timeText;

    [Header("Added Score Text")]
    public TextMeshPro addedScoreText_BULHARSKA_KONSTANTA;

    [HideInInspector]
    public bool isMovingLeft;
    [HideInInspector]
    public int menuIdx;
    [HideInInspector]
    public bool isPlankWasHit;
    [HideInInspector]
    public bool isRearBasketColliderWasHit;
    [HideInInspector]
    public bool isFrontBasketColliderWasHit;
    /// <summary>
    /// Set by Countdown when time runs out outside the pause menu. While it is true, taps are
    /// ignored and Time.timeScale is 0.5. StartGame clears it, and so does an arcade buzzer beater
    /// in CheckRules.
    /// </summary>
    [HideInInspector]
    public bool timeOutMode;
    /// <summary>
    /// True for the 60-second time mode and false for arcade mode. Awake loads it from PlayerPrefs
    /// through SetTimeMode.
    /// </summary>
    [HideInInspector]
    public bool timeMode;

    /// <summary>
    /// These menu ids must stay distinct, because menuIdx is compared against them with ==.
    /// </summary>
    public static int GAME_PAUSE_MENU = 1;
    public static int SETTINGS_MENU = 2;
    public static int STATISTICS_MENU = 3;
    public static int IN_GAME = 4;
    public static int BALL_SHOP = 5;
    public static int COURT_SHOP = 6;
    public static int GAME_OVER = 7;
    public static int QUIT = 8;
    public static int LANGUAGES = 9;
    public static int INSTRUCTIONS = 10;
    public static int MAIN_MENU = 0;

    private float ballRadius;

    /// <summary>
    /// Camera bounds in world units, worked out in Start. For example, an orthographicSize of 5 on
    /// a 1080x1920 screen gives sides of ±5*1080/1920 = ±2.8125, with top 5 and bottom -5.
    /// </summary>
    private float mainCameraLeftSide;
    private float mainCameraRightSide;
    private float mainCameraTop;
    private float mainCameraBottom;

    private bool canScore;

    private Ball ballController;

    /// <summary>
    /// GetBasketY draws random basket heights between maxBasketY and minBasketY.
    /// basketMinMaxYDistance is the distance from minBasketY to six times maxBasketY, and it is the
    /// divisor in SetBasketShadowScale.
    /// </summary>
    private float maxBasketY;
    private float minBasketY;
    private float basketMinMaxYDistance;

    /// <summary>
    /// Count of special shots in a row. It multiplies basicScore in SwitchBaskets and drops to 0
    /// when a shot touches the rim colliders.
    /// </summary>
    private float combo;
    private float basicScore;
    /// <summary>
    /// World y of the ball at the last tap, which CheckRules compares against the high-shot line.
    /// </summary>
    private float lastShotY;
    /// <summary>
    /// Half the vertical distance between the left basket and the ground, measured once in Start.
    /// Added to basketOnY, it gives the height a tap must reach for a high shot.
    /// </summary>
    private float highShotValue;
    private float actualBasketY;

    /* Timer */
    private float timerMaxTime;
    private float timerActualMaxTime;
    private float timerActualTime;

    //COUNTDOWN LOGIC
    private float currentBasketCount;
    private float countdownFragment;

    /// <summary>
    /// Off during pause and on the result and main menu screens, so taps there do nothing.
    /// </summary>
    private bool touchEnabled;
    /// <summary>
    /// Countdown is started by the first basket of a round, not by StartGame. ResumeGame also
    /// checks this flag so it only restarts a clock that has already begun.
    /// </summary>
    private bool firstShot = true;

    private Rigidbody2D ballsRigidBody;

    /// <summary>
    /// Set once the arcade timer pulse is triggered. ResumeGame uses it to pick the pulse or the
    /// plain in-game animation.
    /// </summary>
    private bool timerPulsing;

    /// <summary>
    /// Coin pacing: a coin appears once spawnCoinActualBasketCount reaches spawnCoinBasketCount.
    /// </summary>
    private int spawnCoinBasketCount;
    private int spawnCoinActualBasketCount;

    /// <summary>
    /// Animator full-path hashes set in Start and compared with AnimatorStateInfo.fullPathHash by
    /// the wait coroutines.
    /// </summary>
    private int mainMenuUIOutID;
    private int mainMenuUIInID;
    private int inGameUIInID;
    private int ballShopOutID;
    private int leftBasketOnId;
    private int rightBasketOnId;

    /// <summary>
    /// Time mode clock: maxTimeModeTime is the 60-second full span and the divisor for the fill
    /// bar. actualTimeModeTime is the time left, and each special shot adds 1 s to it.
    /// </summary>
    private float maxTimeModeTime;
    private float actualTimeModeTime;

    /// <summary>
    /// Set by CheckRules for any graded special shot. SwitchBaskets reads it to play the
    /// special-shot sound.
    /// </summary>
    private bool specialShot;

    /// <summary>
    /// Restored by BackToMainMenuFromGame so the next round starts from the same spot.
    /// </summary>
    private Vector2 ballPositionOnStart;

    //clock
    private float clockZRotationH1;
    private float clockZRotationH2;

    //settings
    private bool fromSettings;

    /// <summary>
    /// World y of the basket that was just scored, set in SwitchBaskets before the next height is
    /// picked.
    /// </summary>
    private float basketOnY;

    // Use this for initialization
    void Awake() {
        //fix background to be the same as background wall
        float bgOnScreenY = 1.8939f;
        // The x scale is 1.8939 divided by the height/width ratio, so taller screens get a
        // narrower background. For 1920x1080 the ratio is 1.778, which gives x ≈ 1.065. The y
        // scale is kept and z is set to 0.
        float screenRatio = (float)Screen.height / Screen.width;
        background.transform.localScale = new Vector3(bgOnScreenY / screenRatio, background.transform.localScale.y, 0f);
        // Called in Awake so the mode label, best score and clock visibility are in place before
        // Start runs.
        SetTimeMode();
    }

    // Use this for initialization
    void Start() {

        // Saved so BackToMainMenuFromGame can put the ball back.
        ballPositionOnStart = ball.transform.position;

        // These strings must match the animator state names exactly, including "Base Layer.". With
        // a wrong name, the basket wait loops never finish and the menu wait loops end at once.
        mainMenuUIOutID = Animator.StringToHash("Base Layer.MainMenuOut1");
        mainMenuUIInID = Animator.StringToHash("Base Layer.MainMenuIn");
        inGameUIInID = Animator.StringToHash("Base Layer.InGameUIIn");
        leftBasketOnId = Animator.StringToHash("Base Layer.leftBasketOn");
        rightBasketOnId = Animator.StringToHash("Base Layer.rightBasketOn");
        ballShopOutID = Animator.StringToHash("Base Layer.BallShopOut 0");

        float screenOrthScale = mainCamera.orthographicSize;
        // This is the half-width of the view. orthographicSize is already half the height.
        float width = screenOrthScale * Screen.width / Screen.height;

        mainCameraLeftSide = -width;
        mainCameraRightSide = width;
        mainCameraTop = screenOrthScale;
        mainCameraBottom = -screenOrthScale;

        // A tenth of the half-width. With 2.8125 that is 0.28125, so each basket parent sits that
        // far in from its screen edge and keeps its y.
        float basketOffset = mainCameraRightSide / 10;
        leftBasketMainParent.transform.position = new Vector2(mainCameraLeftSide + basketOffset, leftBasketMainParent.transform.position.y);
        rightBasketMainParent.transform.position = new Vector2(mainCameraRightSide - basketOffset, rightBasketMainParent.transform.position.y);

        ballController = ball.GetComponent<Ball>();

        // With top 5, a ground collider 1 unit high and ground y -4.5, maxBasketY = 5 - 3 = 2 and
        // minBasketY = -4.5 + 2.5 = -2. The distance below is then |-2 - 12| = 14.
        maxBasketY = mainCameraTop - ground.GetComponent<BoxCollider2D>().bounds.size.y * 3;
        minBasketY = ground.transform.position.y + ground.GetComponent<BoxCollider2D>().bounds.size.y * 2.5f;
        basketMinMaxYDistance = Vector3.Distance(new Vector3(0, minBasketY, 0), new Vector3(0, maxBasketY * 6, 0));

        // Measured only once, at whatever height leftBasket has in Start. For a basket at y 1 over
        // ground at -4.5 it is 5.5 * 0.5 = 2.75.
        highShotValue = Vector3.Distance(new Vector3(0, leftBasket.transform.position.y, 0), new Vector3(0, ground.transform.position.y, 0)) * 0.5f;

        ballsRigidBody = ball.GetComponent<Rigidbody2D>();

        scoreManager.SetPLayerCoinsText();
        scoreManager.ClearInGameCoin();

        // The object named rightTrigger goes past the left edge and leftTrigger goes past the
        // right edge, each 3.3 basket offsets out. With an offset of 0.28125 that is about 0.93
        // units outside the view.
        rightTrigger.transform.position = new Vector2(mainCameraLeftSide - basketOffset * 3.3f, 0);
        leftTrigger.transform.position = new Vector2(mainCameraRightSide + basketOffset * 3.3f, 0);


        // Shows "1:00" before any round: minutes = floor(60/60) = 1, seconds = floor(60 - 60) = 0,
        // and the format gives one minute digit and two second digits.
        maxTimeModeTime = 60;
        actualTimeModeTime = 60;

        int minutes = Mathf.FloorToInt(actualTimeModeTime / 60f);
        int seconds = Mathf.FloorToInt(actualTimeModeTime - minutes * 60);

        string timeString = string.Format("{0:0}:{1:00}", minutes, seconds);
        timeText.text = timeString;

        // Applies the stored vibration setting to the button on load.
        VibrationOnOff();
    }

    // Update is called once per frame
    void Update() {
        // Debug lines visible in the editor: red marks the high-shot height over the last scored
        // basket and green marks the last tap height.
        Debug.DrawLine(new Vector3(-5f, highShotValue + basketOnY, 0f), new Vector3(5f, highShotValue + basketOnY, 0f), Color.red);
        Debug.DrawLine(new Vector3(-5f, lastShotY, 0f), new Vector3(5f, lastShotY, 0f), Color.green);
    }

    /// <summary>
    /// Loads the saved mode without changing it, then sets the mode label, the main menu best score
    /// for that mode and the clock's visibility.
    /// </summary>
    public void SetTimeMode()
    {
        // On first run there is no key yet, so the current field (false unless set elsewhere) is
        // written first and GetBool then has a value to read.
        if (!PlayerPrefs.HasKey("timeMode"))
        {
            PlayerPrefsX.SetBool("timeMode", timeMode);
        }

        timeMode = PlayerPrefsX.GetBool("timeMode");

        if (timeMode)
        {
            modeButtonText.text = LString.GetString(LString.MODE) + ": " + LString.GetString(LString.TIME);
            bestScoreMainMenu.text = scoreManager.GetBestScoreInTimeMode().ToString();
            timeGO.SetActive(true);
        }
        else
        {
            modeButtonText.text = LString.GetString(LString.MODE) + ": " + LString.GetString(LString.ARCADE);
            bestScoreMainMenu.text = scoreManager.GetBestScore().ToString();
            timeGO.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the saved mode and updates the label, best score and clock object to match. Only a
    /// switch into time mode resets the clock text to "1:00"; the arcade timer is set later by
    /// CallGame and StartGame.
    /// </summary>
    public void SwitchBetweenModes()
    {
        if (!PlayerPrefs.HasKey("timeMode"))
        {
            PlayerPrefsX.SetBool("timeMode", timeMode);
        }

        timeMode = PlayerPrefsX.GetBool("timeMode");

        if (timeMode)
        {
            timeMode = false;
            PlayerPrefsX.SetBool("timeMode", timeMode);

            bestScoreMainMenu.text = scoreManager.GetBestScore().ToString();

            modeButtonText.text = LString.GetString(LString.MODE) + ": " + LString.GetString(LString.ARCADE);
            timeGO.SetActive(false);
        }
        else
        {
            timeMode = true;
            PlayerPrefsX.SetBool("timeMode", timeMode);

            bestScoreMainMenu.text = scoreManager.GetBestScoreInTimeMode().ToString();

            modeButtonText.text = LString.GetString(LString.MODE) + ": " + LString.GetString(LString.TIME);

            maxTimeModeTime = 60;
            actualTimeModeTime = 60;

            int minutes = Mathf.FloorToInt(actualTimeModeTime / 60f);
            int seconds = Mathf.FloorToInt(actualTimeModeTime - minutes * 60);

            string timeString = string.Format("{0:0}:{1:00}", minutes, seconds);
            timeText.text = timeString;

            timeGO.SetActive(true);
        }
    }

    /// <summary>
    /// Applies the saved vibration setting. vibrationBtn is active exactly when vibration is off.
    /// </summary>
    public void VibrationOnOff()
    {
        if (!PlayerPrefs.HasKey("vibration"))
        {
            PlayerPrefsX.SetBool("vibration", vibrationOn);
        }

        vibrationOn = PlayerPrefsX.GetBool("vibration");

        if (vibrationOn)
        {
            vibrationBtn.SetActive(false);
        }
        else
        {
            vibrationBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Flips and saves the vibration setting, keeping the same rule: the button object is shown
    /// only while vibration is off.
    /// </summary>
    public void TurnOnOffVibration()
    {
        if (!PlayerPrefs.HasKey("vibration"))
        {
            PlayerPrefsX.SetBool("vibration", vibrationOn);
        }

        vibrationOn = PlayerPrefsX.GetBool("vibration");

        if (vibrationOn)
        {
            vibrationOn = false;
            PlayerPrefsX.SetBool("vibration", vibrationOn);
            vibrationBtn.SetActive(true);
        }
        else
        {
            vibrationOn = true;
            PlayerPrefsX.SetBool("vibration", vibrationOn);
            vibrationBtn.SetActive(false);
        }
    }

    /* Touch functionality */
    public void ScreenTouched() {
        // Taps count only in a running round that has not timed out and while touch is enabled.
        // Pause, result and menu screens clear touchEnabled.
        if (menuIdx == IN_GAME && !timeOutMode && touchEnabled) {

            // Force is applied only while the ball is below top plus half of basketMinMaxYDistance
            // (5 + 7 = 12 with the example numbers). Particles and lastShotY update on every
            // counted tap either way.
            if (ball.transform.position.y < mainCameraTop + basketMinMaxYDistance / 2)
            {
                ballController.AddForce();
            }

            defaultParticles.Play();

            // For a ball above the ground, distance plus ground y is just the ball's y: with the
            // ball at 1.2 and ground at -4.5, 5.7 + (-4.5) = 1.2.
            lastShotY = Vector3.Distance(new Vector3(0, ball.transform.position.y, 0), new Vector3(0, ground.transform.position.y, 0)) + ground.transform.position.y;

            // Clears the hit flags so a basket is graded only on contacts after the latest tap.
            SetRuleBoolsToDefault();
        }
    }

    /// <summary>
    /// Resets every per-round field and starts a round. It runs after the menu or shop animation
    /// coroutines, or directly from the result screen.
    /// </summary>
    private void StartGame() {

        menuIdx = IN_GAME;

        // Drops IN/OUT triggers still queued from the last round so a basket does not play an
        // extra move.
        leftBasketAnimator.ResetTrigger("OUT");
        leftBasketAnimator.ResetTrigger("IN");

        rightBasketAnimator.ResetTrigger("OUT");
        rightBasketAnimator.ResetTrigger("IN");
        firstShot = true;

        timeOutMode = false;
        Time.timeScale = 1;
        specialShot = false;

        // Both arguments are ints, so this returns 0 to 99 and the < 50 test is an even split.
        float randomDir = UnityEngine.Random.Range(0, 100);

        if (randomDir < 50) {
            print("LEFT");
            isMovingLeft = true;
            actualBasketY = leftBasket.transform.position.y;
            leftBasketAnimator.SetTrigger("IN");
        }
        else {
            print("RIGHT");
            isMovingLeft = false;
            actualBasketY = rightBasket.transform.position.y;
            rightBasketAnimator.SetTrigger("IN");
        }

        ballParent.SetActive(true);

        BallShadowController.calculate = true;

        SetBasketShadowScale();

        basicScore = 1;
        combo = 0;

        SetRuleBoolsToDefault();

        // Time mode resets the 60-second clock and its hands. Arcade mode resets the 7-second
        // per-basket timer. Either way the fill bar starts full.
        if (timeMode)
        {
            maxTimeModeTime = 60;
            actualTimeModeTime = 60;

            clockZRotationH1 = 0;
            clockZRotationH2 = 0;

            h1.transform.eulerAngles = new Vector3(0, 0, clockZRotationH1);
            h2.transform.eulerAngles = new Vector3(0, 0, clockZRotationH2);

            int minutes = Mathf.FloorToInt(actualTimeModeTime / 60f);
            int seconds = Mathf.FloorToInt(actualTimeModeTime - minutes * 60);

            string timeString = string.Format("{0:0}:{1:00}", minutes, seconds);
            timeText.text = timeString;
        }
        else
        {
            timerMaxTime = 7f;
            timerActualTime = timerMaxTime;
            timerActualMaxTime = timerMaxTime;

            clockZRotationH1 = 0;
            clockZRotationH2 = 0;

            h1.transform.eulerAngles = new Vector3(0, 0, clockZRotationH1);
            h2.transform.eulerAngles = new Vector3(0, 0, clockZRotationH2);
        }


        timerImage.fillAmount = 1;
        timerImage.color = maxTimeColor;
        buzzerGradient.SetActive(false);

        currentBasketCount = 0;
        countdownFragment = timerMaxTime * 0.015f;
        timerPulsing = false;

        touchEnabled = true;

        // The int Range excludes its upper bound, so the first coin waits for 3, 4 or 5 baskets.
        spawnCoinBasketCount = UnityEngine.Random.Range(3, 6);
        spawnCoinActualBasketCount = 0;

        scoreManager.ClearActualScore();
        ScoreManager.LoadScore();
        ScoreManager.AddTotalGames();
        scoreManager.ClearInGameCoin();

        soundManager.PlaySound(SoundManager.STARTGAME, 1);

        scoreManager.confettiesEnabled = true;

        ballScript.canScore = false;
    }

    /// <summary>
    /// Clears the three rim and board contact flags that CheckRules grades with.
    /// </summary>
    private void SetRuleBoolsToDefault()
    {
        isPlankWasHit = false;
        isRearBasketColliderWasHit = false;
        isFrontBasketColliderWasHit = false;
    }

    /// <summary>
    /// Grades the basket just made. The branches are tested in order and only the first match
    /// counts: buzzer beater, then high shot, off the board, clean shot, and otherwise a rim shot
    /// that ends the combo. Then it shows text and vibrates according to the new combo.
    /// </summary>
    private void CheckRules()
    {
        specialShot = false;

        // A buzzer beater happens only in arcade mode, when a basket drops after time-out. It
        // restores normal speed, refills the full 7 s and starts a fresh Countdown.
        if (timeOutMode && !timeMode)
        {
            Time.timeScale = 1;
            timerActualTime = timerMaxTime;
            ScoreManager.AddBuzzerBeaters();

            // StopAllCoroutines stops every coroutine on this component, so only the new Countdown
            // runs afterwards.
            StopAllCoroutines();
            StartCoroutine("Countdown");

            specialShotText.text = LString.GetString(LString.BUZZER_BEATER);
            specialShot = true;

            timeOutMode = false;
            buzzerGradient.SetActive(false);
            combo++;

            if (timeMode)
            {
                actualTimeModeTime += 1;
            }
        }
        else if (lastShotY >= highShotValue + basketOnY && !isRearBasketColliderWasHit && !isFrontBasketColliderWasHit)
        {
            ScoreManager.AddHighShots();
            combo++;

            if (timeMode)
            {
                actualTimeModeTime += 1;
            }

            specialShotText.text = LString.GetString(LString.HIGH_SHOT);
            specialShot = true;
        }
        else if (isPlankWasHit && !isRearBasketColliderWasHit && !isFrontBasketColliderWasHit)
        {
            ScoreManager.AddOfTheBoard();
            combo++;

            if (timeMode)
            {
                actualTimeModeTime += 1;
            }

            specialShotText.text = LString.GetString(LString.OFF_THE_BOARD);
            specialShot = true;
        }
        else if (!isRearBasketColliderWasHit && !isFrontBasketColliderWasHit)
        {
            ScoreManager.AddCleanShots();
            combo++;

            if (timeMode)
            {
                actualTimeModeTime += 1;
            }

            specialShotText.text = LString.GetString(LString.CLEAN_SHOT);
            specialShot = true;
        }
        else
        {
            ScoreManager.AddBestCombo((int)combo);
            combo = 0;

            if (vibrationOn)
            {
                Vibration.Vibrate(25);
            }
        }

        // The display depends on combo: 1 shows only the shot name, 2 to 4 show "N X COMBO", 5
        // shows the shaking on-fire text, and above 5 shows plain on-fire. After a rim shot combo
        // is 0 and no text is shown.
        if (combo == 1)
        {
            specialShotTextAnimator.SetTrigger("IN");

            if (vibrationOn)
            {
                Vibration.Vibrate(25);
            }
        }
        else if (combo > 1 && combo < 5)
        {

            comboText.text = combo + " X " + LString.GetString(LString.COMBO);
            comboTextAnimator.SetTrigger("IN");
            specialShotTextAnimator.SetTrigger("IN");

            if (vibrationOn)
            {
                Vibration.Vibrate(35);
            }
        }
        else if (combo == 5)
        {
            comboText.text = LString.GetString(LString.ON_FIRE) + " " + combo + "X";
            comboTextAnimator.SetTrigger("IN_SHAKE");
            specialShotTextAnimator.SetTrigger("IN");

            if (vibrationOn)
            {
                Vibration.Vibrate(80);
            }

        }
        else if (combo > 5)
        {
            comboText.text = LString.GetString(LString.ON_FIRE) + " " + combo + "X";
            comboTextAnimator.SetTrigger("IN");
            specialShotTextAnimator.SetTrigger("IN");

            if (vibrationOn)
            {
                Vibration.Vibrate(60);
            }
        }

        SetRuleBoolsToDefault();
    }

    /// <summary>
    /// Runs once per frame. It lowers the active timer by scaled deltaTime and redraws the bar,
    /// color and hands. It ends when time is up or menuIdx leaves IN_GAME. Afterwards it triggers
    /// time-out unless the game is paused; every other menu state also reaches that branch.
    /// </summary>
    IEnumerator Countdown() {

        if (timeMode)
        {
            while (actualTimeModeTime > 0 && menuIdx == IN_GAME)
            {
                // The clamp keeps the display from showing negative time on the last frame.
                actualTimeModeTime -= Time.deltaTime;
                if (actualTimeModeTime < 0)
                { 
                    actualTimeModeTime = 0;
                }

                // Example: 45.7 s gives minutes 0 and seconds 45, so "0:45". The fill is 45.7/60 ≈
                // 0.76, which lerps midTimeColor to maxTimeColor at (0.76 - 0.5) * 2 ≈ 0.52.
                int minutes = Mathf.FloorToInt(actualTimeModeTime / 60f);
                int seconds = Mathf.FloorToInt(actualTimeModeTime - minutes * 60);

                string timeString = string.Format("{0:0}:{1:00}", minutes, seconds);
                timeText.text = timeString;

                float fillValue = actualTimeModeTime / maxTimeModeTime;
                timerImage.fillAmount = fillValue;

                if (fillValue < 0.5f)
                {
                    timerImage.color = Color.Lerp(minTimeColor, midTimeColor, fillValue * 2);
                }
                else
                {
                    timerImage.color = Color.Lerp(midTimeColor, maxTimeColor, (fillValue - 0.5f) * 2);
                }

                // A quarter of the time gone gives h1 at -90 degrees and h2 at -45 degrees.
                // Negative z turns the hands clockwise.
                float elapsedFraction = 1 - fillValue;
                clockZRotationH1 = 360 * -elapsedFraction;
                clockZRotationH2 = clockZRotationH1 / 2;

                h1.transform.eulerAngles = new Vector3(0, 0, clockZRotationH1);
                h2.transform.eulerAngles = new Vector3(0, 0, clockZRotationH2);

                yield return null;
            }

            // Time-out: play runs at half speed and taps are blocked, so only a ball already in
            // flight can still score as a buzzer beater.
            if (menuIdx != GAME_PAUSE_MENU)
            {
                Time.timeScale = 0.5f;
                timeOutMode = true;
                buzzerGradient.SetActive(true);
                soundManager.PlaySound(SoundManager.BUZZER, 1);
            }
        }
        else
        {
            while (timerActualTime > 0 && menuIdx == IN_GAME)
            {
                timerActualTime -= Time.deltaTime;

                // The fill is relative to the shortened limit, so each new basket starts the bar
                // at full even as the limit shrinks.
                float fillValue = timerActualTime / timerActualMaxTime;
                timerImage.fillAmount = fillValue;

                if (fillValue < 0.5f)
                {
                    timerImage.color = Color.Lerp(minTimeColor, midTimeColor, fillValue * 2);
                }
                else
                {
                    timerImage.color = Color.Lerp(midTimeColor, maxTimeColor, (fillValue - 0.5f) * 2);
                }

                // Below 40% the trigger is set on each frame until the animator's current state is
                // TimerPulse.
                if (fillValue < 0.4f)
                {
                    if (!uiAnimator.GetCurrentAnimatorStateInfo(0).IsName("TimerPulse"))
                    {
                        uiAnimator.SetTrigger("TIMER_PULSE_IN");
                        timerPulsing = true;
                    }
                }

                float elapsedFraction = 1 - fillValue;
                clockZRotationH1 = 360 * -elapsedFraction;
                clockZRotationH2 = clockZRotationH1 / 2;

                h1.transform.eulerAngles = new Vector3(0, 0, clockZRotationH1);
                h2.transform.eulerAngles = new Vector3(0, 0, clockZRotationH2);

                yield return null;
            }

            if (menuIdx != GAME_PAUSE_MENU)
            {
                uiAnimator.SetTrigger("TIMER_PULSE_OUT");

                Time.timeScale = 0.5f;
                timeOutMode = true;
                buzzerGradient.SetActive(true);
                soundManager.PlaySound(SoundManager.BUZZER, 1);
            }
        }
    }

    /// <summary>
    /// Scales only the current target's shadow by its height. With max 2 and min -2, a basket at -2
    /// gives 14/14 = 1 and one at 2 gives 10/14 ≈ 0.71, so higher baskets get smaller shadows.
    /// </summary>
    private void SetBasketShadowScale()
    {
        if (isMovingLeft) {
            float distance = Vector3.Distance(new Vector3(0, leftBasket.transform.position.y, 0), new Vector3(0, maxBasketY * 6, 0));
            float newScale = distance / basketMinMaxYDistance;
            leftShadow.transform.localScale = Vector3.one * newScale;
        } else {
            float distance = Vector3.Distance(new Vector3(0, rightBasket.transform.position.y, 0), new Vector3(0, maxBasketY * 6, 0));
            float newScale = distance / basketMinMaxYDistance;
            rightShadow.transform.localScale = Vector3.one * newScale;
        }
    }

    /// <summary>
    /// Polls the left basket animator each frame until its state is leftBasketOn, then runs
    /// SpawnCoin. The right-hand version below does the same for the right basket.
    /// </summary>
    IEnumerator WaitWhileLeftBasketMovesIn()
    {
        AnimatorStateInfo stateInfo = leftBasketAnimator.GetCurrentAnimatorStateInfo(0);

        while (stateInfo.fullPathHash != leftBasketOnId)
        {
            stateInfo = leftBasketAnimator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        SpawnCoin();
    }

    IEnumerator WaitWhileRightBasketMovesIn()
    {
        AnimatorStateInfo stateInfo = rightBasketAnimator.GetCurrentAnimatorStateInfo(0);

        while (stateInfo.fullPathHash != rightBasketOnId)
        {
            stateInfo = rightBasketAnimator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        SpawnCoin();
    }

    /// <summary>
    /// Handles a scored basket. It swaps the target basket, moves the incoming one to a random
    /// height, grades the shot, adds score, shortens the arcade limit and starts Countdown on the
    /// first basket of the round. isMovingLeft flips before SpawnCoin and SetBasketShadowScale, so
    /// both act on the incoming basket.
    /// </summary>
    public void SwitchBaskets() {

        ScoreManager.AddTotalBaskets();

        leftCoin.SetActive(false);
        rightCoin.SetActive(false);

        if (isMovingLeft) {
            isMovingLeft = false;

            leftBasketAnimator.SetTrigger("OUT");
            rightBasketAnimator.SetTrigger("IN");

            // basketOnY is taken before the new height is picked, so CheckRules judges the last
            // shot against the basket it went into.
            basketOnY = Vector3.Distance(new Vector3(0, actualBasketY, 0), new Vector3(0, ground.transform.position.y, 0)) + ground.transform.position.y;

            // Only the incoming basket is moved, so the outgoing one leaves at the height where it
            // was scored.
            actualBasketY = GetBasketY();
            rightBasket.transform.position = new Vector2(rightBasket.transform.position.x, actualBasketY);

            SpawnCoin();
        }
        else {
            isMovingLeft = true;

            rightBasketAnimator.SetTrigger("OUT");
            leftBasketAnimator.SetTrigger("IN");

            basketOnY = Vector3.Distance(new Vector3(0, actualBasketY, 0), new Vector3(0, ground.transform.position.y, 0)) + ground.transform.position.y;

            actualBasketY = GetBasketY();
            leftBasket.transform.position = new Vector2(leftBasket.transform.position.x, actualBasketY);

            SpawnCoin();
        }

        SetBasketShadowScale();

        // RULEZ 
        bool buzzerBeater = timeOutMode && !timeMode;
        CheckRules();

        if (specialShot)
        {
            soundManager.PlaySound(SoundManager.SPECIALSHOT, 1);
        }

        soundManager.PlaySound(SoundManager.NETSWISH, 1);

        // With a combo the gain is basicScore * combo, so combo 3 gives +3. After a rim shot combo
        // is 0 and the gain is the basic 1. Either way the new total is offered as the best score
        // for the current mode.
        if (combo > 0)
        {
            float addedScore = basicScore * combo;
            scoreManager.UpdateActualScore((int)addedScore);

            if (timeMode)
            {
                scoreManager.AddBestScoreInTimeMode(scoreManager.score);
            }
            else
            {
                scoreManager.AddBestScore(scoreManager.score);
            }

            addedScoreText.text = "+" + addedScore.ToString();
            addedScoreText.transform.position = ball.transform.position;
            addedScoreTextAnimator.SetTrigger("SHOW");
        }
        else
        {
            scoreManager.UpdateActualScore((int)basicScore);

            if (timeMode)
            {
                scoreManager.AddBestScoreInTimeMode(scoreManager.score);
            }
            else
            {
                scoreManager.AddBestScore(scoreManager.score);
            }

            addedScoreText.text = "+" + basicScore.ToString();
            addedScoreText.transform.position = ball.transform.position;
            addedScoreTextAnimator.SetTrigger("SHOW");
        }

        scoreTextAnimator.SetTrigger("IN");
        // The arcade limit is 7 - n * 0.105. After 10 baskets it is 5.95 s. The 35% floor of 2.45
        // s takes over from the 44th basket, since 7 - 44 * 0.105 = 2.38.
        currentBasketCount++;
        timerActualMaxTime = timerMaxTime - (currentBasketCount * countdownFragment);
        timerActualTime = timerActualMaxTime;

        if (timerActualMaxTime < timerMaxTime * 0.35f)
        {
            timerActualMaxTime = timerMaxTime * 0.35f;
            timerActualTime = timerActualMaxTime;
        }

        // A buzzer beater keeps the full 7 s that CheckRules gave it.
        if (buzzerBeater)
        {
            timerActualTime = timerMaxTime;
        }

        timerPulsing = false;

        // Each basket stops the low-time pulse and clears any pending pulse-in trigger.
        uiAnimator.ResetTrigger("TIMER_PULSE_IN");
        uiAnimator.SetTrigger("TIMER_PULSE_OUT");

        // Clears any pending bend triggers on both baskets so they do not play when a basket next
        // comes in.
        leftBasketAnimator.ResetTrigger("BEND");
        leftBasketAnimator.ResetTrigger("BEND_BASKET");
        leftBasketAnimator.ResetTrigger("BEND_BASKET_SMALL");

        rightBasketAnimator.ResetTrigger("BEND");
        rightBasketAnimator.ResetTrigger("BEND_BASKET");
        rightBasketAnimator.ResetTrigger("BEND_BASKET_SMALL");

        // The clock starts only once the first basket is scored, so the player has no time
        // pressure before that.
        if (firstShot)
        {
            StartCoroutine(Countdown());
            firstShot = false;
        }

        SetRuleBoolsToDefault();
    }

    /// <summary>
    /// Returns a random height for the incoming basket between maxBasketY and minBasketY.
    /// </summary>
    private float GetBasketY() {
        return UnityEngine.Random.Range(maxBasketY, minBasketY);
    }

    /// <summary>
    /// Waits while the UI animator is still in the main-menu-out, main-menu-in or in-game-in state,
    /// then starts the round. The shop version below does the same for its exit animation.
    /// </summary>
    IEnumerator WaitForMainMenuAnimation() {

        AnimatorStateInfo stateInfo = uiAnimator.GetCurrentAnimatorStateInfo(0);

        while (stateInfo.fullPathHash == mainMenuUIInID || stateInfo.fullPathHash == mainMenuUIOutID || stateInfo.fullPathHash == inGameUIInID) {
            stateInfo = uiAnimator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        StartGame();
    }

    IEnumerator WaitForBallShopAnimation() {

        AnimatorStateInfo stateInfo = uiAnimator.GetCurrentAnimatorStateInfo(0);

        while (stateInfo.fullPathHash == ballShopOutID || stateInfo.fullPathHash == inGameUIInID) {
            stateInfo = uiAnimator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        StartGame();
    }

    public float GetBasketYMaxValue() {
        return maxBasketY;
    }

    /// <summary>
    /// Counts baskets and places a coin on the current target's side once the count reaches the
    /// target. For a target of 3, three calls raise the counter to 3 and the fourth call spawns the
    /// coin. The next target is then 3 or 4, because the int Range excludes 5.
    /// </summary>
    private void SpawnCoin()
    {

        if (spawnCoinActualBasketCount >= spawnCoinBasketCount)
        {
            if (isMovingLeft)
            {
                leftCoin.transform.position = leftCoinSpawner.GetCoinPosition();
                leftCoin.SetActive(true);
                leftCoinAnimator.SetTrigger("PLACE");
            }
            else
            {
                rightCoin.transform.position = rightCoinSpawner.GetCoinPosition();
                rightCoin.SetActive(true);
                rightCoinAnimator.SetTrigger("PLACE");
            }

            spawnCoinBasketCount = UnityEngine.Random.Range(3, 5);
            spawnCoinActualBasketCount = 0;
        }
        else
        {
            spawnCoinActualBasketCount++;
        }
    }

    /// <summary>
    /// Fills in the result screen with the best score for the current mode, blocks taps and sends
    /// the current basket out. Setting menuIdx to GAME_OVER also ends a running Countdown loop on
    /// its next frame.
    /// </summary>
    public void GameOver()
    {

        if (timeMode)
        {
            bestScoreResultScreen.text = scoreManager.GetBestScoreInTimeMode().ToString();
        }
        else
        {
            bestScoreResultScreen.text = scoreManager.GetBestScore().ToString();
        }

        scoreResultScreen.text = scoreManager.score.ToString();

        uiAnimator.SetTrigger("RESULT");
        touchEnabled = false;

        if (isMovingLeft)
        {
            leftBasketAnimator.SetTrigger("OUT");
            print("LEFT OUT");
        }
        else
        {
            rightBasketAnimator.SetTrigger("OUT");
            print("RIGHT OUT");
        }

        menuIdx = GAME_OVER;
    }

    /// <summary>
    /// Clears the score and coins and plays the shop-to-game animation; StartGame then runs from
    /// WaitForBallShopAnimation when that animation ends.
    /// </summary>
    public void CallGameFromShop() {

        menuIdx = IN_GAME;

        scoreManager.ClearActualScore();
        scoreManager.ClearInGameCoin();
        uiAnimator.SetTrigger("PLAY_FROM_SHOP");

        StartCoroutine("WaitForBallShopAnimation");
    }

    public void CallLanguages() {
        // Only settings or pause changes fromSettings. Opening from any other state keeps its
        // previous value.
        if (menuIdx == SETTINGS_MENU)
        {
            fromSettings = true;
        }
        else if (menuIdx == GAME_PAUSE_MENU)
        {
            fromSettings = false;
        }

        menuIdx = LANGUAGES;

        languagesInstructionsHeaderText.text = LString.GetString(LString.LANGUAGES);

        instructionsContainer.SetActive(false);
        flagContainer.SetActive(true);

        uiAnimator.SetTrigger("LANGUAGES");
    }

    public void CallInstructions()
    {
        if (menuIdx == SETTINGS_MENU)
        {
            fromSettings = true;
        }
        else if (menuIdx == GAME_PAUSE_MENU)
        {
            fromSettings = false;
        }

        menuIdx = INSTRUCTIONS;

        languagesInstructionsHeaderText.text = LString.GetString(LString.INSTUCTION_WORD);

        instructionsContainer.SetActive(true);
        flagContainer.SetActive(false);

        // The instruction text is read as a static field, not through GetString.
        instructionsText.text = LString.INSTRUCTION_TEXT;

        // A normalized vertical position of 1 is the top, so the instructions always open scrolled
        // to the start.
        instructionsContainer.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        // Languages and instructions share the LANGUAGES animation. The containers toggled above
        // decide which content shows.
        uiAnimator.SetTrigger("LANGUAGES");
    }

    /// <summary>
    /// Play from the main menu: it resets the timers and clock display, plays the PLAY animation
    /// and lets WaitForMainMenuAnimation call StartGame when the transition ends.
    /// </summary>
    public void CallGame() {

        menuIdx = IN_GAME;

        if (timeMode)
        {
            maxTimeModeTime = 60;
            actualTimeModeTime = 60;

            clockZRotationH1 = 0;
            clockZRotationH2 = 0;

            h1.transform.eulerAngles = new Vector3(0, 0, clockZRotationH1);
            h2.transform.eulerAngles = new Vector3(0, 0, clockZRotationH2);

            int minutes = Mathf.FloorToInt(actualTimeModeTime / 60f);
            int seconds = Mathf.FloorToInt(actualTimeModeTime - minutes * 60);

            string timeString = string.Format("{0:0}:{1:00}", minutes, seconds);
            timeText.text = timeString;

            timeGO.SetActive(true);
        }
        else
        {
            timerMaxTime = 7f;
            timerActualTime = timerMaxTime;
            timerActualMaxTime = timerMaxTime;

            clockZRotationH1 = 0;
            clockZRotationH2 = 0;

            h1.transform.eulerAngles = new Vector3(0, 0, clockZRotationH1);
            h2.transform.eulerAngles = new Vector3(0, 0, clockZRotationH2);
        }

        timerImage.fillAmount = 1;
        timerImage.color = maxTimeColor;

        scoreManager.ClearActualScore();
        scoreManager.ClearInGameCoin();
        uiAnimator.SetTrigger("PLAY");

        StartCoroutine("WaitForMainMenuAnimation");
    }

    /// <summary>
    /// Returns to pause or to settings, according to where Languages or Instructions was opened
    /// from. Both share the SETTINGS animation and differ only in header text and menuIdx.
    /// </summary>
    public void CallSettingsOrPauseFromLangOrIns()
    {

        if (!fromSettings)
        {
            pauseSettingsHeaderText.text = LString.GetString(LString.PAUSE);
            menuIdx = GAME_PAUSE_MENU;
        }
        else if (fromSettings)
        {
            pauseSettingsHeaderText.text = LString.GetString(LString.OPTIONS);
            menuIdx = SETTINGS_MENU;
        }

        uiAnimator.SetTrigger("SETTINGS");
    }

    /// <summary>
    /// Switches the language, returns to the earlier panel, then rewrites the mode label through
    /// lstring.modeText in the new language.
    /// </summary>
    public void SetLanguage(string lang)
    {
        lstring.ChangeLangueage(lang);

        CallSettingsOrPauseFromLangOrIns();

        if (timeMode)
        {
            lstring.modeText.text = LString.GetString(LString.MODE) + ": " + LString.GetString(LString.TIME);
        }
        else
        {
            lstring.modeText.text = LString.GetString(LString.MODE) + ": " + LString.GetString(LString.ARCADE);
        }
    }

    public void CallSettings() {

        menuIdx = SETTINGS_MENU;
        pauseSettingsHeaderText.text = LString.GetString(LString.OPTIONS);
        uiAnimator.SetTrigger("SETTINGS");
    }

    public void CallStats() {
        menuIdx = STATISTICS_MENU;
        scoreManager.SetStatistics();
        uiAnimator.SetTrigger("STATS");
    }

    public void CallBallShop() {
        menuIdx = BALL_SHOP;
        // The shop scroller jumps to the item already in use before the shop animation plays.
        ballHSS.GoToScreen(ballShopController.GetCurrentBallIndex());
        uiAnimator.SetTrigger("BALL_SHOP");
    }

    public void CallCourtShop() {
        menuIdx = COURT_SHOP;
        courtHSS.GoToScreen(courtShopController.GetCurrentCourtIndex());
        uiAnimator.SetTrigger("COURT_SHOP");
    }

    public void CallMainMenu() {
        menuIdx = MAIN_MENU;
        scoreManager.SetPLayerCoinsText();
        uiAnimator.SetTrigger("MAIN_MENU");

        if (timeMode)
        {
            bestScoreMainMenu.text = scoreManager.GetBestScoreInTimeMode().ToString();
        }
        else
        {
            bestScoreMainMenu.text = scoreManager.GetBestScore().ToString();
        }
    }

    /// <summary>
    /// timeScale 0 freezes physics and scaled time. The new menuIdx ends the Countdown loop on its
    /// next frame without a time-out, because that branch skips GAME_PAUSE_MENU.
    /// </summary>
    public void CallPause() {

        menuIdx = GAME_PAUSE_MENU;
        pauseSettingsHeaderText.text = LString.GetString(LString.PAUSE);
        uiAnimator.SetTrigger("PAUSE");
        touchEnabled = false;
        Time.timeScale = 0;
    }

    public void ResumeGame() {
        menuIdx = IN_GAME;

        // A pulsing timer has its pulse animation restored rather than the plain in-game UI. The
        // pulse ends at time-out.
        if (timerPulsing && !timeOutMode)
        {
            uiAnimator.SetTrigger("BACK_TO_PULSE");
        }
        else
        {
            uiAnimator.SetTrigger("CONTINUE");
        }

        // A pause during time-out returns to half speed, not normal speed.
        Time.timeScale = timeOutMode ? 0.5f : 1;

        // If a coroutine was stopped by pause this restarts it. Countdown reads the remaining time
        // from fields, so no time is lost. After time-out the buzzer slow-motion goes on instead.
        if (!firstShot && !timeOutMode)
        {
            StartCoroutine(Countdown());
        }

        touchEnabled = true;

    }

    /// <summary>
    /// Starts the next round straight from the result screen, with no wait for the animation.
    /// StartGame resets the score, timers and baskets.
    /// </summary>
    public void CountinuPlayFromResultScreen()
    {
        Time.timeScale = 1;
        scoreManager.SetPLayerCoinsText();

        touchEnabled = true;
        uiAnimator.SetTrigger("PLAY");

        StartGame();
    }

    /// <summary>
    /// Leaves the result screen: normal speed, ball hidden, buzzer overlay off, and the main menu
    /// showing the best score for the current mode.
    /// </summary>
    public void BackToMainMenuFromResultScreen()
    {
        Time.timeScale = 1;
        menuIdx = MAIN_MENU;
        scoreManager.SetPLayerCoinsText();

        touchEnabled = false;
        buzzerGradient.SetActive(false);
        ballParent.SetActive(false);

        uiAnimator.SetTrigger("MAIN_MENU");

        if (timeMode)
        {
            bestScoreMainMenu.text = scoreManager.GetBestScoreInTimeMode().ToString();
        }
        else
        {
            bestScoreMainMenu.text = scoreManager.GetBestScore().ToString();
        }
    }

    /// <summary>
    /// Leaves a round from pause: it resets the ball position, sends the current basket out and
    /// shows the mode's best score.
    /// </summary>
    public void BackToMainMenuFromGame()
    {

        Time.timeScale = 1;
        menuIdx = MAIN_MENU;
        scoreManager.SetPLayerCoinsText();

        ballParent.SetActive(false);
        ball.transform.position = ballPositionOnStart;

        touchEnabled = false;
        uiAnimator.SetTrigger("MAIN_MENU");

        if (isMovingLeft)
        {
            leftBasketAnimator.SetTrigger("OUT");
        }
        else
        {
            rightBasketAnimator.SetTrigger("OUT");
        }

        if (timeMode)
        {
            bestScoreMainMenu.text = scoreManager.GetBestScoreInTimeMode().ToString();
        }
        else
        {
            bestScoreMainMenu.text = scoreManager.GetBestScore().ToString();
        }
    }

    /// <summary>
    /// Only shows the exit prompt; QuitGame is what closes the application.
    /// </summary>
    public void CallQuit() {
        menuIdx = QUIT;
        uiAnimator.SetTrigger("EXIT");
    }

    public void BackButtonPressed()
    {
        // Clears every listed pending UI trigger first so a back press cannot also fire a
        // transition queued earlier.
        uiAnimator.ResetTrigger("EXIT");
        uiAnimator.ResetTrigger("PLAY");
        uiAnimator.ResetTrigger("MAIN_MENU");
        uiAnimator.ResetTrigger("PAUSE");
        uiAnimator.ResetTrigger("CONTINUE");
        uiAnimator.ResetTrigger("BALL_SHOP");
        uiAnimator.ResetTrigger("PLAY_FROM_SHOP");
        uiAnimator.ResetTrigger("SETTINGS");
        uiAnimator.ResetTrigger("LANGUAGES");
        uiAnimator.ResetTrigger("COURT_SHOP");
        uiAnimator.ResetTrigger("RESULT");
        uiAnimator.ResetTrigger("STATS");

        // From the main menu back opens the quit prompt. From pause it resumes. From settings,
        // stats, the shops or the quit prompt it goes to the main menu. From the result screen it
        // leaves to the main menu, from languages or instructions it returns to the earlier panel,
        // and during play it pauses.
        if (menuIdx == MAIN_MENU)
        {
            CallQuit();
        }
        else if (menuIdx == GAME_PAUSE_MENU)
        {
            ResumeGame();
        }
        else if (menuIdx == SETTINGS_MENU || menuIdx == STATISTICS_MENU || menuIdx == BALL_SHOP || menuIdx == COURT_SHOP || menuIdx == QUIT)
        {
            CallMainMenu();
        }
        else if (menuIdx == GAME_OVER)
        {
            BackToMainMenuFromResultScreen();
        }
        else if (menuIdx == LANGUAGES || menuIdx == INSTRUCTIONS)
        {
            CallSettingsOrPauseFromLangOrIns();
        }
        else if (menuIdx == IN_GAME)
        {
            CallPause();
        }
    }

    public void QuitGame() {
        // Application.Quit has no effect when running in the Unity editor.
        Application.Quit();
    }
}
