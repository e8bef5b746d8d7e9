/*
 * Runs a court shop screen with scrolling court items, one action button and a background sprite
 * showing the chosen court. Ownership flags and the chosen court index are kept in PlayerPrefs
 * (ownership as a PlayerPrefsX int array) and reread whenever they are queried. Awake must run
 * before anything else: it finds each item's child parts, loads ownership, sets up the button for
 * index 0, updates the owned count and shades locked items. Scrolling calls OnIndexChange and the
 * button calls OnButtonPress; both refresh the button state and the shading, and spending goes
 * through ScoreManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;

public class CourtShopController : MonoBehaviour {

    [Header("Background")]
    public SpriteRenderer ballgroundImg;

    [Header ("Shop Items")]
    public GameObject[] courtObjects;
    /// <summary>
    /// Filled in Awake, one entry per courtObjects index, from children named "outline", "lock" and
    /// "court_image"; an item without such a child leaves null at that index.
    /// </summary>
    private GameObject[] outlines, courts, locks;

    [Header("Court sprites")]
    public Sprite[] courtImgs;

    [Header("Managers")]
    public ScoreManager scoreManager;
    public HorizontalScrollSnap horizontalScrollSnap;
    public GameController gameController;

    [Header("Left Button")]
    public Button selectButton;
    public TextMeshProUGUI buttonText;
    public GameObject textAndCoin;

    [Header("Button Sprites")]
    public Sprite selectImg;
    public Sprite playImg;
    public Sprite defaultImg;

    [Header("Colors")]
    public Color lockedColor;
    public Color unlockedColor;

    //ACTUAL SELECTED COURT
    public int actualOnScreenCourtIdx;
    private int currentCourtIndex;

    /// <summary>
    /// These arrays run parallel to courtObjects by index; in boughtCourts a 1 means owned, so the
    /// first court starts owned and costs nothing.
    /// </summary>
    private int[] courtPrices = { 0, 500, 1000, 1500 };
    private int[] boughtCourts = { 1, 0, 0, 0};
    private string[] courtNames = {"COURT1", "COURT2", "COURT3", "COURT4" };
    public TextMeshProUGUI courtsCountText;

    // Use this for initialization
    void Awake() {

        //SET OBJECT PARTS
        locks = new GameObject[courtObjects.Length];
        outlines = new GameObject[courtObjects.Length];
        courts = new GameObject[courtObjects.Length];

        for (int i=0; i< courtObjects.Length; i++)
            foreach (Transform child in courtObjects[i].transform)
            {
                if(child.name == "outline")
                    outlines[i] = child.gameObject;
                else if(child.name == "lock")
                    locks[i] = child.gameObject;
                else if (child.name == "court_image")
                    courts[i] = child.gameObject;
            }

        // Ownership has to be loaded before SetButtonsByIndex, because that method reads
        // boughtCourts.
        LoadBoughtCourts();
        GetCurrentCourtIndex();
        SetButtonsByIndex(0);

        courtsCountText.text = GetBoughtCourts() + " / " + courtObjects.Length;
        ShadeLockedCourts();
        ballgroundImg.sprite = courtImgs[GetCurrentCourtIndex()];
    }

    public int GetBoughtCourts()
    {
        // Reloads from PlayerPrefs on each call, so the count follows saved state; for example,
        // {1,0,1,0} gives 2.
        LoadBoughtCourts();
        int boughtCount = 0;

        for (int j = 0; j < boughtCourts.Length; j++)
            if (boughtCourts[j] == 1)
                boughtCount += 1;
        return boughtCount;
    }

    public void OnButtonPress()
    {
        //GAME START
        if (GetCurrentCourtIndex() == actualOnScreenCourtIdx) {
            gameController.CallGameFromShop();
        }
        //BUY COURT
        else if (boughtCourts[actualOnScreenCourtIdx] == 0)
        {
            // After buying, the button shows the select sprite, and the next press on the same
            // item falls into the select branch.
            BuyCourt(actualOnScreenCourtIdx);
            courtObjects[actualOnScreenCourtIdx].GetComponent<Animator>().SetTrigger("UNLOCK");
            textAndCoin.transform.localPosition = new Vector3(-1500, 0, 0);
            selectButton.image.sprite = selectImg;
            selectButton.interactable = true;
            
        }
        //SELECT COURT
        else if (boughtCourts[actualOnScreenCourtIdx] == 1)
        {
            // Saving the choice makes the play branch match on the next press and on the next
            // visit to the screen.
            SetCurrentCourtIndex(actualOnScreenCourtIdx);
            ballgroundImg.sprite = courtImgs[GetCurrentCourtIndex()];
            textAndCoin.transform.localPosition = new Vector3(-1500, 0, 0);
            selectButton.image.sprite = playImg;
            selectButton.interactable = true;
        }
        courtsCountText.text = GetBoughtCourts() + " / " + courtObjects.Length;
        ShadeLockedCourts();
    }

    //POSITION RELATED-------------------------------------------------

    //ON POSITION CHANGE SO FOR ON ARROW POSITIONING
    public void OnIndexChange(int courtIdx, int prevCourtIdx)
    {
        SetButtonsByIndex(courtIdx);

        //Outline for pressed item
        for (int i = 0; i < courtObjects.Length; i++)
        {
            if (i == courtIdx)
                outlines[i].SetActive(true);

            else
                outlines[i].SetActive(false);
        }
    }

    //ON CHANGING COURT
    private void SetButtonsByIndex(int courtIdx)
    {
        // Stored first because the branches below and the later button press both read this field.
        actualOnScreenCourtIdx = courtIdx;

        for (int i=0; i < courtObjects.Length; i++)
        {
            if (i == actualOnScreenCourtIdx)
                outlines[i].SetActive(true);

            else
                outlines[i].SetActive(false);
        }
        //SELECTED
        if (GetCurrentCourtIndex() == actualOnScreenCourtIdx)
        {
            textAndCoin.transform.localPosition = new Vector3(-1500, 0, 0);
            selectButton.image.sprite = playImg;
            selectButton.interactable = true;
        }
        //BUY
        else if (boughtCourts[actualOnScreenCourtIdx] == 0)
        {
            textAndCoin.transform.localPosition = new Vector3(0, 0, 0);
            // For index 2, for example, this shows "1000".
            buttonText.text = courtPrices[actualOnScreenCourtIdx].ToString();
            selectButton.image.sprite = defaultImg;

            if (CanBuyCourt(actualOnScreenCourtIdx))
                selectButton.interactable = true;
            else
                selectButton.interactable = false;
        }
        //SELECT
        else if (boughtCourts[courtIdx] == 1)
        {
            textAndCoin.transform.localPosition = new Vector3(-1500, 0, 0);
            selectButton.image.sprite = selectImg;
            selectButton.interactable = true;
        }
        ShadeLockedCourts();
    }

    //GET SET COURT INDEX--------------------------------------------------------

    public int GetCurrentCourtIndex()
    {
        // On the first read the default 0 is written, so the court at index 0 starts as chosen.
        if (!PlayerPrefs.HasKey("currentCourtIndex")) {
            currentCourtIndex = 0;
            PlayerPrefs.SetInt("currentCourtIndex", currentCourtIndex);
        }
        currentCourtIndex = PlayerPrefs.GetInt("currentCourtIndex");
        return currentCourtIndex;
    }

    private void SetCurrentCourtIndex(int courtIndex)
    {
        PlayerPrefs.SetInt("currentCourtIndex", courtIndex);
        // Rereading after the write keeps the cached field equal to the stored value.
        currentCourtIndex = PlayerPrefs.GetInt("currentCourtIndex");
    }

    //DISPLAY LOCKED COURT DIFFERENTLY------------------------------------------------

    private void ShadeLockedCourts()
    {
        for(int i = 0; i < courtObjects.Length; i++)
        {
            if (boughtCourts[i] == 0)
            {
                // The Animator's ISLOCKED flag and the image tint are both driven from the same
                // ownership flag.
                courtObjects[i].GetComponent<Animator>().SetBool("ISLOCKED", true);
                courts[i].GetComponent<Image>().color = lockedColor;
            }
            else
            {
                courtObjects[i].GetComponent<Animator>().SetBool("ISLOCKED", false);
                courts[i].GetComponent<Image>().color = unlockedColor;
            }
        }
    }

    //UNLOCKING COURTS---------------------------------------------------

    private void LoadBoughtCourts()
    {
        
        // The first call stores the in-memory defaults; after that the field is replaced by the
        // saved array.
        if (!PlayerPrefs.HasKey("boughtCourts"))
        {
            PlayerPrefsX.SetIntArray("boughtCourts", boughtCourts);
        }
        boughtCourts = PlayerPrefsX.GetIntArray("boughtCourts");
    }

    private void SaveBoughtCourts()
    {
        PlayerPrefsX.SetIntArray("boughtCourts", boughtCourts);
        boughtCourts = PlayerPrefsX.GetIntArray("boughtCourts");
    }

    public bool CanBuyCourt(int courtIdx)
    {
        bool ret = false;
        // Both conditions must hold. With 700 coins, index 1 (500) passes and index 2 (1000)
        // fails, and an owned court always fails.
        if (scoreManager.GetPlayerMoney() >= courtPrices[courtIdx] && boughtCourts[courtIdx] == 0)
            ret = true;
        return ret;
    }

    public void BuyCourt(int courtIdx)
    {
        if (CanBuyCourt(courtIdx))
        {
            // The ownership flag is set and saved before the price is deducted through
            // ScoreManager.
            boughtCourts[courtIdx] = 1;
            SaveBoughtCourts();
            scoreManager.BuySomething(courtPrices[courtIdx]);
        }
    }
}
