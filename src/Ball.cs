using UnityEngine;

public class Ball : MonoBehaviour {

    [Header("Managers")]
    public GameController gameController;
    public ScoreManager scoreManager;

    [Header("Throw")]
    public float upForce = 10f;
    public float sideForce = 2f;

    [HideInInspector]
    public bool canScore;

    private Rigidbody2D ballsRigidBody;

    void Awake() {
        ballsRigidBody = GetComponent<Rigidbody2D>();
    }

    // Throws the ball up and toward the side of the basket in play.
    public void AddForce()
    {
        float side = gameController.isMovingLeft ? -sideForce : sideForce;
        ballsRigidBody.velocity = new Vector2(side, upForce);
        canScore = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        //BASKET - one score a tap
        if (other.name == "net" && canScore)
        {
            canScore = false;
            gameController.SwitchBaskets();
        }
        //COIN
        else if (other.name == "coin")
        {
            other.gameObject.SetActive(false);
            scoreManager.AddInGameCoin();
        }
        //OFF THE LEFT EDGE - comes in on the right, next to the left trigger
        else if (other.gameObject == gameController.rightTrigger)
        {
            ComeInBeside(gameController.leftTrigger, -1);
        }
        //OFF THE RIGHT EDGE - comes in on the left, next to the right trigger
        else if (other.gameObject == gameController.leftTrigger)
        {
            ComeInBeside(gameController.rightTrigger, 1);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name == "backboard")
            gameController.isPlankWasHit = true;
        else if (collision.gameObject.name == "rear_rim")
            gameController.isRearBasketColliderWasHit = true;
        else if (collision.gameObject.name == "front_rim")
            gameController.isFrontBasketColliderWasHit = true;
        //GAME OVER - the ball lands after the buzzer
        else if (collision.gameObject == gameController.ground && gameController.timeOutMode && gameController.menuIdx == GameController.IN_GAME)
            gameController.GameOver();
    }

    // Places the ball just outside the trigger, on the screen's side of it.
    private void ComeInBeside(GameObject trigger, int towardScreen)
    {
        float width = trigger.GetComponent<BoxCollider2D>().bounds.size.x;
        transform.position = new Vector2(trigger.transform.position.x + towardScreen * width, transform.position.y);
    }
}
