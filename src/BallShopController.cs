/*
 * Reads the selected ball index from PlayerPrefs. When nothing has been saved yet it saves 0
 * first, so every later read finds the key.
 */
using UnityEngine;

public class BallShopController : MonoBehaviour {

    private int currentBallIndex;

    public int GetCurrentBallIndex()
    {
        // The first-run default selects ball 0.
        if (!PlayerPrefs.HasKey("currentBallIndex")) {
            currentBallIndex = 0;
            PlayerPrefs.SetInt("currentBallIndex", currentBallIndex);
        }
        currentBallIndex = PlayerPrefs.GetInt("currentBallIndex");
        return currentBallIndex;
    }
}
