/*
 * Moves a civilian back and forth along x between maxLeft and maxRight, flipping its facing at
 * each edge. Its speed range grows as GameManager's score rises, and a new speed is drawn at each
 * turn.
 */
using UnityEngine;

public class civilian : MonoBehaviour {
    public float maxRight;
    public float maxLeft;
    public bool moveRight;
    public float speed;
    public GameObject gameManager;
    public int minSpeed =1;
    public int maxSpeed =3;
    private int lastScore = 1;

    // Use this for initialization
    void Start () {
        minSpeed = 1;
        maxSpeed = 4;
        gameManager = GameObject.Find("GameManager");
        moveRight = true;
        // Integer Random.Range excludes the max, so the first speed is 1, 2 or 3.
        speed = Random.Range(minSpeed, maxSpeed);
    }

    void Update()
    {
        if (maxSpeed <= 8)
        {
            int score = gameManager.GetComponent<GameManager>().score;

            // Widens the range every 12 points past 12. Score 24 gives min 2 and max 6, score 36
            // gives 3 and 8, and score 48 gives 4 and 10, after which growth stops.
            if (score/12 > lastScore)
            { 
                lastScore = score/12;
                maxSpeed+=2;
                minSpeed++;
            }
        }
    }
    void FixedUpdate()
    {
        if (moveRight)
        {
            // Each fixed step moves 0.01 times speed, e.g. 0.03 at speed 3.
            this.transform.position = new Vector3(this.transform.position.x + 0.01f * speed, this.transform.position.y, this.transform.position.z);
            if (this.transform.position.x >= maxRight)
            {
                this.transform.rotation = Quaternion.Euler(-146, -90, -120);
                changeSpeed();
                moveRight = false;
            }
        }

        else
        {
            this.transform.position = new Vector3(this.transform.position.x - 0.01f * speed, this.transform.position.y, this.transform.position.z);
            if (this.transform.position.x <= maxLeft)
            {
                this.transform.rotation = Quaternion.Euler(36, -90, -60);
                changeSpeed();
                moveRight = true;
            }
        }
    }


    void changeSpeed()
    {
        int score = gameManager.GetComponent<GameManager>().score;
        // Speed keeps its first value until the score passes 4.
        if (score > 4)
            speed = Random.Range(minSpeed, maxSpeed);
    }
}
