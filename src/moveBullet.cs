/*
 * Flies a bullet along the touch path GameManager recorded for its sequence number, then straight
 * ahead. It is destroyed on leaving the play area or on any collision. Hitting an Enemy scores,
 * while any other hit ends the round, and either way the shared touch lists are cleared so the
 * next path starts fresh.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class moveBullet : MonoBehaviour {
    public float speed;
    public Text score;
    public GameObject GameManager;
    public Button gamescreen;
    public int bulletSeq;
    public List<Vector3> directionTOMove;
    public List<Vector3> positionTOMove;
    public int positionSeq;

    // Use this for initialization
    void Start () {
        GameManager = GameObject.Find("GameManager");
        positionSeq = 0;
        // Copies the path into this bullet's own lists because clearBullet empties GameManager's
        // lists. bulletSeq is already set by spawnBullet when Start runs.
        setPositionToMove();
    }
	
	// Update is called once per frame
	void Update () {
    
    }

    void FixedUpdate()
    {
        // Follows the recorded directions up to the second-to-last one, then continues along
        // transform.forward.
        if (positionSeq < (directionTOMove.Count - 1))
        { 
            transform.position += directionTOMove[positionSeq] * speed * Time.deltaTime;
        }
        else
            transform.position += transform.forward * Time.deltaTime * speed;



         if (positionSeq < (positionTOMove.Count - 1))
         {
             // Advances to the next direction once z reaches the current touch point, so stepping
             // relies on z increasing along the path.
             if (transform.position.z >= positionTOMove[positionSeq].z)
                 positionSeq++;
         }
                
        if (transform.position.x >= 6 || transform.position.x <= -6 || transform.position.z <= -5 || transform.position.z >= 6)
        {
            clearBullet();
            Destroy(transform.gameObject);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Destroy takes effect at the end of the frame, so the scoring below still runs.
        clearBullet();
        Destroy(transform.gameObject);
        if (collision.collider.CompareTag("Enemy"))
        {
            this.GameManager.GetComponent<GameManager>().score++;
            // Before the tutorial is done, each hit spawns a civilian directly. After that,
            // spawning follows score multiples in GameManager.
            if (this.GameManager.GetComponent<playerPrefManager>().getTutorial() !=  1) { 
                this.GameManager.GetComponent<GameManager>().spawn = true;
            }
            this.GameManager.GetComponent<playerPrefManager>().setTutorial(1);

        }
        else
        {
            this.GameManager.GetComponent<GameManager>().gameOver = true;
            // The ad flag makes AdManager play an ad at the next start. Menu 2, set after a
            // rewarded revive, is kept; otherwise the menu is 0 or 1 at random.
            this.GameManager.GetComponent<playerPrefManager>().setAd(1);
            if (this.GameManager.GetComponent<GameManager>().gameOverMenu < 2)
                this.GameManager.GetComponent<GameManager>().gameOverMenu = Random.Range(0, 2);
        }
    }

    public void setPositionToMove()
    {
        if (bulletSeq == 1)
        {
            this.directionTOMove.AddRange(this.GameManager.GetComponent<GameManager>().firstDirection);
            this.positionTOMove.AddRange(this.GameManager.GetComponent<GameManager>().firstTouch);
        }
        else
        {
            this.directionTOMove.AddRange(this.GameManager.GetComponent<GameManager>().secondDirection);
            this.positionTOMove.AddRange(this.GameManager.GetComponent<GameManager>().secondTouch);
        }

    }

    public void clearBullet()
    {
        if (bulletSeq == 1)
        {
            this.GameManager.GetComponent<GameManager>().firstTouch.Clear();
            this.GameManager.GetComponent<GameManager>().firstDirection.Clear();
        }
        // The first bullet frees only its own path. The second frees both paths and resets
        // bulletCount, so shooting reopens.
        if (bulletSeq == 2)
        {
            this.GameManager.GetComponent<GameManager>().bulletCount = 0;
            this.GameManager.GetComponent<GameManager>().firstTouch.Clear();
            this.GameManager.GetComponent<GameManager>().firstDirection.Clear();
            this.GameManager.GetComponent<GameManager>().secondTouch.Clear();
            this.GameManager.GetComponent<GameManager>().secondDirection.Clear();
        }
    }
}
