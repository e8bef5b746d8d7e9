// The game's scene, built in code as the Unity scene would be, and the part of Unity that plays it:
// Awake and Start, frames, taps and button presses, the ball's contacts. Run takes one command and
// returns what changed on screen, one "name: value" a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds every object, sets every reference the controllers read, then drives them by command.
/// Each Launch or Run ends in Changes, which snapshots all objects and reports only what differs
/// from the snapshot before. It also reports the sounds, vibrations and particle plays that have
/// not been reported yet.
/// </summary>
public class Scene
{
    public readonly GameController game;
    public readonly CourtShopController courtShop;
    public readonly ScoreManager scoreManager;
    public readonly SoundManager soundManager;
    public readonly Ball ball;
    /// <summary>
    /// Set by the Application.quitting handler added in the constructor; the reading loop stops
    /// once it is true.
    /// </summary>
    public bool quit;

    /// <summary>
    /// Objects whose world position is added to their shown state: the two baskets, the two coins,
    /// the ball and the court price tag.
    /// </summary>
    private readonly HashSet<GameObject> positioned = new HashSet<GameObject>();
    /// <summary>
    /// The previous snapshot, keyed by object path plus "menu". Changes replaces it whole on each
    /// call, so a key that disappears is never reported.
    /// </summary>
    private Dictionary<string, string> screen = new Dictionary<string, string>();
    /// <summary>
    /// How many vibration requests and played clips have been reported; Changes skips that many
    /// entries so each one is reported once.
    /// </summary>
    private int vibrations, sounds;
    /// <summary>
    /// Each particle system's play count as of the last report, so a system is listed only when its
    /// count has grown.
    /// </summary>
    private readonly Dictionary<ParticleSystem, int> particles = new Dictionary<ParticleSystem, int>();

    public Scene()
    {
        Engine.Reset();
        Application.quitting += () => quit = true;
        // Starting from the current count keeps vibration requests made before this scene out of
        // the first report.
        vibrations = Vibration.requests.Count;

        //MANAGERS
        game = Make("game").AddComponent<GameController>();
        scoreManager = Make("scoreManager").AddComponent<ScoreManager>();
        LString lstring = Make("lstring").AddComponent<LString>();
        soundManager = Make("sounds").AddComponent<SoundManager>();
        soundManager.audioSource = soundManager.gameObject.AddComponent<AudioSource>();
        // The clips are named and ordered like SoundManager's constants, so playing index
        // SoundManager.BUZZER records the clip named BUZZER, and that name is what the report
        // prints.
        soundManager.sounds = new[] { "STARTGAME", "BUZZER", "SPECIALSHOT", "NETSWISH" }.Select(n => new AudioClip { name = n }).ToArray();

        //COURT
        Camera camera = Make("camera").AddComponent<Camera>();
        camera.orthographicSize = 5;
        GameObject background = Make("background");
        SpriteRenderer backgroundImage = background.AddComponent<SpriteRenderer>();
        // The ground is solid, so hitting it sends OnCollisionEnter2D, which Ball uses to end a
        // game after the buzzer.
        GameObject ground = Make("ground", null, 0, -4.5f);
        Collider(ground, false, 6, 1);
        GameObject leftTrigger = Make("leftTrigger");
        // Ball places itself beside a trigger using that trigger's collider width, here 1.
        Collider(leftTrigger, true, 1, 20);
        GameObject rightTrigger = Make("rightTrigger");
        Collider(rightTrigger, true, 1, 20);

        //BASKETS
        GameObject[] parents = new GameObject[2], baskets = new GameObject[2], shadows = new GameObject[2], coins = new GameObject[2];
        Spawner[] spawners = new Spawner[2];
        string[] sides = { "left", "right" };
        // Index 0 is the left side and 1 the right; the arrays go to the GameController's left and
        // right fields below.
        for (int i = 0; i < 2; i++)
        {
            parents[i] = Make(sides[i]);
            parents[i].AddComponent<Animator>();
            baskets[i] = Make("basket", parents[i], 0, 1);
            positioned.Add(baskets[i]);
            // The net is a trigger, so hitting it sends OnTriggerEnter2D and can score. Backboard
            // and rims are solid and send OnCollisionEnter2D, which only sets the GameController's
            // hit flags.
            Collider(Make("net", baskets[i]), true, 0.8f, 0.2f);
            foreach (string part in new[] { "backboard", "rear_rim", "front_rim" })
                Collider(Make(part, baskets[i]), false, 0.2f, 0.2f);
            shadows[i] = Make("shadow", parents[i]);
            coins[i] = Make("coin", parents[i]);
            coins[i].AddComponent<Animator>();
            Collider(coins[i], true, 0.4f, 0.4f);
            // Coins start inactive, so "hit coin" answers that there is nothing to hit until the
            // game shows one.
            coins[i].SetActive(false);
            positioned.Add(coins[i]);
            // Spawner picks coin positions inside this box; with its side at the origin the box
            // spans x from -0.75 to 0.75 and y from -2.5 to 0.5.
            GameObject spawner = Make("coinSpawner", parents[i], 0, -1);
            Collider(spawner, true, 1.5f, 3);
            spawners[i] = spawner.AddComponent<Spawner>();
        }

        //BALL
        GameObject ballParent = Make("ballParent");
        GameObject ballObject = Make("ball", ballParent, 0, -3.5f);
        positioned.Add(ballObject);
        ballObject.AddComponent<Rigidbody2D>();
        ball = ballObject.AddComponent<Ball>();
        ball.gameController = game;
        ball.scoreManager = scoreManager;
        BallShadowController shadow = Make("ballShadow", ballParent, 0, -4).AddComponent<BallShadowController>();
        shadow.ball = ballObject.transform;
        shadow.ground = ground.transform;
        // The ball's parent starts inactive. Show checks only an object's own flag, so the report
        // lists ballParent as hidden while the ball keeps its own state.
        ballParent.SetActive(false);

        //UI
        Text modeButtonText = Make("modeButton").AddComponent<Text>();
        lstring.modeText = modeButtonText;
        GameObject clock = Make("clock");
        Image timer = Make("timer").AddComponent<Image>();
        timer.sprite = Art("timer");
        GameObject instructions = Make("instructions");
        instructions.AddComponent<ScrollRect>();
        HorizontalScrollSnap ballHSS = Make("ballShop").AddComponent<HorizontalScrollSnap>();

        // Every field is set here, before Launch runs Awake and Start, so the controllers find
        // their references in place.
        game.background = background;
        game.lstring = lstring;
        game.ball = ballObject;
        game.ballParent = ballParent;
        game.leftBasket = baskets[0];
        game.leftBasketMainParent = parents[0];
        game.rightBasket = baskets[1];
        game.rightBasketMainParent = parents[1];
        game.leftTrigger = leftTrigger;
        game.rightTrigger = rightTrigger;
        game.ground = ground;
        game.mainCamera = camera;
        game.leftBasketAnimator = parents[0].GetComponent<Animator>();
        game.rightBasketAnimator = parents[1].GetComponent<Animator>();
        game.comboTextAnimator = Make("comboAnimator").AddComponent<Animator>();
        game.specialShotTextAnimator = Make("specialShotAnimator").AddComponent<Animator>();
        game.scoreTextAnimator = Make("scoreAnimator").AddComponent<Animator>();
        game.addedScoreTextAnimator = Make("addedScoreAnimator").AddComponent<Animator>();
        game.uiAnimator = Make("ui").AddComponent<Animator>();
        game.leftCoinAnimator = coins[0].GetComponent<Animator>();
        game.rightCoinAnimator = coins[1].GetComponent<Animator>();
        game.leftShadow = shadows[0];
        game.rightShadow = shadows[1];
        game.scoreManager = scoreManager;
        game.comboText = Label("comboText");
        game.specialShotText = Label("specialShotText");
        game.addedScoreText = Make("addedScoreText").AddComponent<TextMeshPro>();
        game.pauseSettingsHeaderText = Label("pauseSettingsHeader");
        game.languagesInstructionsHeaderText = Label("languagesInstructionsHeader");
        game.timerImage = timer;
        game.minTimeColor = Color.red;
        game.midTimeColor = new Color(1, 1, 0);
        game.maxTimeColor = Color.green;
        game.defaultParticles = Make("ballParticles", ballObject).AddComponent<ParticleSystem>();
        game.leftCoinSpawner = spawners[0];
        game.rightCoinSpawner = spawners[1];
        game.leftCoin = coins[0];
        game.rightCoin = coins[1];
        game.ballHSS = ballHSS;
        game.ballShopController = ballHSS.gameObject.AddComponent<BallShopController>();
        game.instructionsText = Label("instructionsText");
        // A label made with no text shows as plainly shown; the version label is the only one that
        // starts with text.
        game.versionText = Label("versionText", "1.0");
        game.flagContainer = Make("flags");
        game.instructionsContainer = instructions;
        game.buzzerGradient = Make("buzzerGradient");
        game.buzzerGradient.SetActive(false);
        game.vibrationBtn = Make("vibrationOff");
        game.soundManager = soundManager;
        game.scoreResultScreen = Label("resultScore");
        game.bestScoreResultScreen = Label("resultBestScore");
        game.modeButtonText = modeButtonText;
        game.bestScoreMainMenu = Label("bestScore");
        game.ballScript = ball;
        game.h1 = Make("h1", clock);
        game.h2 = Make("h2", clock);
        game.timeGO = clock;
        game.timeText = Make("time", clock).AddComponent<TextMeshProUGUI>();
        // Both fields hold the same TextMeshPro component.
        game.addedScoreText_BULHARSKA_KONSTANTA = game.addedScoreText;

        //SCORE
        scoreManager.scoreText = Label("score");
        scoreManager.playerCoinsText = Label("coins");
        scoreManager.inGameCoinsText = Label("gameCoins");
        scoreManager.confetti = Make("confetti").AddComponent<ParticleSystem>();
        scoreManager.totalGamesText = Label("stats/games");
        scoreManager.totalBasketsText = Label("stats/baskets");
        scoreManager.buzzerBeatersText = Label("stats/buzzerBeaters");
        scoreManager.highShotsText = Label("stats/highShots");
        scoreManager.offTheBoardText = Label("stats/offTheBoard");
        scoreManager.cleanShotsText = Label("stats/cleanShots");
        scoreManager.bestComboText = Label("stats/bestCombo");
        scoreManager.bestScoreText = Label("stats/bestScore");
        scoreManager.bestScoreTimeModeText = Label("stats/bestScoreTimeMode");

        //COURT SHOP
        courtShop = Make("courtShop").AddComponent<CourtShopController>();
        HorizontalScrollSnap courtHSS = courtShop.gameObject.AddComponent<HorizontalScrollSnap>();
        // A page change calls the court shop's OnIndexChange directly.
        courtHSS.OnSelectionPageChangedEvent = courtShop.OnIndexChange;
        // Four courts, each with its object holding an outline, a lock and an image; its
        // background sprite sits at the same index in courtImgs.
        courtShop.courtObjects = new GameObject[4];
        courtShop.courtImgs = new Sprite[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject court = courtShop.courtObjects[i] = Make("court" + (i + 1));
            court.AddComponent<Animator>();
            Make("outline", court);
            Make("lock", court);
            Make("court_image", court).AddComponent<Image>().sprite = Art("court" + (i + 1));
            courtShop.courtImgs[i] = Art("court" + (i + 1) + "_background");
        }
        GameObject courtButton = Make("courtButton");
        courtButton.AddComponent<Image>();
        courtShop.selectButton = courtButton.AddComponent<Button>();
        courtShop.textAndCoin = Make("priceTag", courtButton);
        // The price tag is the court shop's only positioned object, so moving it shows in the
        // report.
        positioned.Add(courtShop.textAndCoin);
        courtShop.buttonText = Make("price", courtShop.textAndCoin).AddComponent<TextMeshProUGUI>();
        courtShop.ballgroundImg = backgroundImage;
        courtShop.scoreManager = scoreManager;
        courtShop.horizontalScrollSnap = courtHSS;
        courtShop.gameController = game;
        courtShop.selectImg = Art("select");
        courtShop.playImg = Art("play");
        courtShop.defaultImg = Art("buy");
        courtShop.lockedColor = new Color(0.3f, 0.3f, 0.3f);
        courtShop.unlockedColor = new Color(1, 1, 1);
        courtShop.courtsCountText = Label("courtsCount");
        game.courtHSS = courtHSS;
        game.courtShopController = courtShop;
    }

    /// <summary>
    /// Creates a named object under the given parent at a local position; with no parent, that
    /// position is also the world position.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    /// <summary>
    /// Adds a box collider of the given size in world units; its bounds are centred on the object's
    /// position.
    /// </summary>
    private static void Collider(GameObject gameObject, bool isTrigger, float width, float height)
    {
        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        collider.isTrigger = isTrigger;
        collider.size = new Vector2(width, height);
    }

    /// <summary>
    /// Show leaves out a label with empty text, so it reads as plainly shown until something writes
    /// to it.
    /// </summary>
    private static TextMeshProUGUI Label(string name, string text = "")
    {
        TextMeshProUGUI label = Make(name).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    // Blank placeholder art, named after what it shows.
    private static Sprite Art(string name) => new Sprite { name = name };

    // Awake on all, then Start; returns the screen as it first shows.
    public List<string> Launch()
    {
        Engine.Launch();
        return Changes();
    }

    /// <summary>
    /// Runs one command. "wait s" advances frames, "ball y" sets the ball's height and keeps its x,
    /// and "hit name" delivers a contact. Any other word calls a matching public method on the
    /// GameController, and failing that on the court shop. Errors return a single line without
    /// calling Changes, so nothing is marked as seen.
    /// </summary>
    public List<string> Run(string line)
    {
        // Splitting drops empty entries, so runs of spaces between words do no harm.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return new List<string>();
        if (words[0] == "wait" && words.Length == 2)
        {
            // Seconds become whole frames, rounded: at 60 frames per second "wait 0.5" runs 30
            // frames, and a negative time runs none. Invariant culture makes the decimal point a
            // dot on every system.
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * Engine.FramesPerSecond);
            for (int i = 0; i < frames; i++)
                Engine.Frame();
        }
        else if (words[0] == "ball" && words.Length == 2)
            ball.transform.position = new Vector2(ball.transform.position.x, float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "hit" && words.Length == 2)
        {
            GameObject target = Find(words[1]);
            // An object that is hidden, or sits under a hidden parent, cannot be hit.
            if (target == null || !target.activeInHierarchy)
                return new List<string> { "nothing to hit on screen: " + words[1] };
            Collider2D collider = target.GetComponent<Collider2D>();
            // Triggers get OnTriggerEnter2D with the collider itself, and solid colliders get
            // OnCollisionEnter2D with a Collision2D wrapping it, the same split the physics engine
            // makes.
            if (collider.isTrigger)
                ball.gameObject.SendMessage("OnTriggerEnter2D", collider);
            else
                ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(collider));
        }
        else if (!Call(game, words) && !Call(courtShop, words))
            return new List<string> { "unknown command: " + line.Trim() };
        return Changes();
    }

    // A public method of that name and argument count, as a button, the screen or a scroll snap calls it.
    private static bool Call(MonoBehaviour target, string[] words)
    {
        // Matches on name and parameter count only, inherited public methods included; with two
        // overloads of the same count, the first one GetMethods returns is used.
        MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length == words.Length - 1);
        if (method == null)
            return false;
        // An int parameter is parsed from its word, and every other parameter gets the word as a
        // string; "Foo 3" on a Foo(int) passes 3.
        object[] args = method.GetParameters().Select((p, i) => p.ParameterType == typeof(int) ? (object)int.Parse(words[i + 1]) : words[i + 1]).ToArray();
        method.Invoke(target, args);
        return true;
    }

    // A name held by both baskets (net, backboard, rear_rim, front_rim, coin) means the one of the basket in play.
    private GameObject Find(string name)
    {
        // Matches either a bare name or a full path such as "left/basket/net".
        List<GameObject> found = Engine.objects.Where(o => o.name == name || Path(o) == name).ToList();
        GameObject side = game.isMovingLeft ? game.leftBasketMainParent : game.rightBasketMainParent;
        // With several matches, only one under the side in play is taken, "left/..." when
        // isMovingLeft is true. If none is under that side the result is null, and hit reports
        // nothing to hit.
        return found.Count > 1 ? found.FirstOrDefault(o => Path(o).StartsWith(side.name + "/")) : found.FirstOrDefault();
    }

    /// <summary>
    /// Joins names from the root down with "/", so the left net gives "left/basket/net".
    /// </summary>
    private static string Path(GameObject gameObject) =>
        gameObject.transform.parent == null ? gameObject.name : Path(gameObject.transform.parent.gameObject) + "/" + gameObject.name;

    private string Show(GameObject gameObject)
    {
        // Only the object's own active flag is checked, so a child of a hidden parent still shows
        // its own state.
        if (!gameObject.activeSelf)
            return "hidden";
        List<string> parts = new List<string>();
        foreach (Component component in gameObject.GetComponents())
        {
            // Components add parts in the order they were attached. A partly filled image adds its
            // percentage, so the timer at fillAmount 0.25 shows "timer 25%", while a full one
            // shows only its sprite name.
            if (component is TMP_Text tmp && !string.IsNullOrEmpty(tmp.text))
                parts.Add("\"" + tmp.text + "\"");
            else if (component is Text text && !string.IsNullOrEmpty(text.text))
                parts.Add("\"" + text.text + "\"");
            else if (component is SpriteRenderer renderer)
                parts.Add(renderer.sprite?.name);
            else if (component is Image image)
                parts.Add(image.sprite?.name + (image.fillAmount < 1 ? " " + Math.Round(image.fillAmount * 100) + "%" : ""));
            else if (component is Button button && !button.interactable)
                parts.Add("off");
            else if (component is HorizontalScrollSnap snap)
                parts.Add("page " + snap.CurrentPage);
        }
        // The position prints with at most two decimals; the ball at its start shows "at 0, -3.5".
        if (positioned.Contains(gameObject))
            parts.Add(string.Format(CultureInfo.InvariantCulture, "at {0:0.##}, {1:0.##}", gameObject.transform.position.x, gameObject.transform.position.y));
        // Drops null sprite names and any other empty parts.
        parts.RemoveAll(string.IsNullOrEmpty);
        // "shown" is also the value Changes assumes for an object not seen before, so a plain new
        // object produces no line.
        return parts.Count == 0 ? "shown" : string.Join(", ", parts);
    }

    /// <summary>
    /// Indexed by GameController.menuIdx, so this order must match its menu values.
    /// </summary>
    private static readonly string[] menus = { "MAIN_MENU", "GAME_PAUSE_MENU", "SETTINGS_MENU", "STATISTICS_MENU", "IN_GAME", "BALL_SHOP", "COURT_SHOP", "GAME_OVER", "QUIT", "LANGUAGES", "INSTRUCTIONS" };

    // What changed on screen since the last call; an object not yet seen counts as plainly shown.
    private List<string> Changes()
    {
        List<string> lines = new List<string>();
        // The menu is reported like an object, by name, whenever menuIdx changes.
        Dictionary<string, string> now = new Dictionary<string, string> { ["menu"] = menus[game.menuIdx] };
        foreach (GameObject gameObject in Engine.objects)
            now[Path(gameObject)] = Show(gameObject);
        // A key with no earlier value is compared against "shown".
        foreach (KeyValuePair<string, string> entry in now)
            if (entry.Value != (screen.TryGetValue(entry.Key, out string before) ? before : "shown"))
                lines.Add(entry.Key + ": " + entry.Value);
        screen = now;

        // Lists the clips played since the last report, in order; a clip played twice is listed
        // twice.
        foreach (AudioClip clip in soundManager.audioSource.played.Skip(sounds))
            lines.Add("sound: " + clip.name);
        sounds = soundManager.audioSource.played.Count;
        foreach (long milliseconds in Vibration.requests.Skip(vibrations))
            lines.Add("vibration: " + milliseconds + " ms");
        vibrations = Vibration.requests.Count;
        // A system played several times between reports is listed once.
        foreach (ParticleSystem system in Engine.objects.Select(o => o.GetComponent<ParticleSystem>()).Where(p => p != null))
        {
            if (system.playCount > (particles.TryGetValue(system, out int played) ? played : 0))
                lines.Add("particles: " + system.name);
            particles[system] = system.playCount;
        }
        return lines;
    }
}
