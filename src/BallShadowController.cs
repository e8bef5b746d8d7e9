using UnityEngine;

public class BallShadowController : MonoBehaviour {

    public static bool calculate;

    [Header("Ball and Ground")]
    public Transform ball;
    public Transform ground;

    // Update is called once per frame
    void Update() {
        // The higher the ball flies over the ground, the smaller its shadow.
        if (calculate)
        {
            float height = Mathf.Max(0, ball.position.y - ground.position.y);
            transform.localScale = Vector3.one * (1 / (1 + height));
        }
    }
}
