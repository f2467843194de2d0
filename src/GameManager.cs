/*
 * Runs the shooting round: each frame it refreshes the score text, spawns civilians at score
 * multiples and birds over time, records touch paths for up to two bullets, and shows the
 * game-over panel. The touch points go into shared lists that each spawned moveBullet copies at
 * start and clears when it is destroyed. moveBullet also raises score and sets spawn and gameOver,
 * while AdManager resets gameOver after a rewarded video.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    public int unityGameID;
    
    public int itunesAppID;
    public int score;
    public int spawnScore;
    public GameObject[] civilian;
    public int life;
    public Vector3[] spawnPosition;
    public int spawned;
    public float time;
    public GameObject bullet;
    public GameObject shootFromHere;
    public int bulletCount;
    public Text scoreText;
    public Text gameOverScore;
    public Text HighScore;
    public GameObject birdStart;
    public GameObject[] birds;
    public int birdSpawned;
    public bool spawn;
    public bool gameOver;
    public GameObject gameOverPanel;
    public GameObject[] gameOverFooter;
    public int gameOverMenu;
    public GameObject tutorial;
    public List<Vector3> firstTouch;
    public List<Vector3> secondTouch;
    public List<Vector3> firstDirection;
    public List<Vector3> secondDirection;
    private int lastSpawnScore;
    // Use this for initialization
    void Start () {
        firstTouch = new List<Vector3>();
        secondTouch = new List<Vector3>();
        score = 0;
        scoreText.text = string.Empty+score;
        gameOverMenu = 0;
        // Until the tutorial is done, the overlay shows and no civilian spawns here; the first hit
        // in moveBullet then sets spawn.
        if (transform.GetComponent<playerPrefManager>().getTutorial() == 0)
            tutorial.SetActive(true);
        else
            spawnCivilian();
    }

    // Update is called once per frame
    void Update () {

        exitGame();
        int timeSpentInGame = (int)Time.timeSinceLevelLoad;

        // Spawns about one bird per ten seconds. At t=10, 10/10=1 exceeds 0 and 10%5 is 0, so a
        // bird spawns and birdSpawned becomes 1. At t=15, 1 no longer exceeds 1, so the next bird
        // comes at t=20.
        if (timeSpentInGame / 10 > birdSpawned && timeSpentInGame > 0  && timeSpentInGame % 5 == 0)
            spawnBird();

        if (transform.GetComponent<playerPrefManager>().getTutorial() > 0)
            tutorial.SetActive(false);

        scoreText.text = string.Empty+score;
        gameOverScore.text = string.Empty+score;
        // spawnScore must be nonzero. lastSpawnScore stops one multiple from spawning every
        // frame; score 0 matches the default 0, so nothing spawns at start.
        if ((score % spawnScore == 0) && (score!=lastSpawnScore))
        {
            lastSpawnScore = score;
            spawn = true;
        }
        if (spawn)
        {
            spawnCivilian();
            spawn = false;
        }

        

        // Shooting stays open while at most one bullet exists; bulletCount returns to 0 only when
        // the second bullet is cleared.
        if (!gameOver && bulletCount <= 1)
        {
            shootFromHere.SetActive(true);
            collectTouchPoints();
            if (Input.touchCount > 0)
            {
                // A bullet fires when the latest touch lifts, following the points collected while
                // it was held.
                if (Input.GetTouch(Input.touchCount - 1).phase == TouchPhase.Ended)
                {
                    spawnBullet();
                }
            }
        }
        else
            shootFromHere.SetActive(false);

        gameover();
	}

    public void spawnCivilian()
    {
        // Each spawn position is used once, so at most spawnPosition.Length civilians appear in a
        // round. The rotation matches the one civilian uses when moving right.
        if (spawned < spawnPosition.Length)
        {
            Quaternion rotation = Quaternion.Euler(36, -90, -60);
            Instantiate(civilian[Random.Range(0, civilian.Length)], spawnPosition[spawned], rotation);
            spawned++;
        }
    }

    public void spawnBullet()
    {
        // Incremented before Instantiate, so the first bullet gets sequence 1 and the second gets
        // 2. moveBullet reads this value in its Start, which runs after this assignment.
        bulletCount++;
        GameObject obj = Instantiate(bullet, shootFromHere.transform.position, Quaternion.identity);
        obj.GetComponent<moveBullet>().bulletSeq = bulletCount;
    }

    public void restart()
    {
        playerPrefManager t = new playerPrefManager();
        SceneManager.LoadScene(t.getSceneToLoad());
    }

    public void gameover()
    {
        if (gameOver)
        {
            DisplayGameOverMenu();
            gameOverPanel.SetActive(true);
        }
      
        else
            gameOverPanel.SetActive(false);
    }
    public void showAd()
    {
    }

    public void DisplayGameOverMenu()
    {
        // Shows only the footer at index gameOverMenu. moveBullet picks 0 or 1 on a loss, and
        // AdManager sets 2 after a finished rewarded video.
        for (int i = 0; i < gameOverFooter.Length; i++)
        {
            if (i == gameOverMenu)
                gameOverFooter[i].SetActive(true);
            else
                gameOverFooter[i].SetActive(false);
        }
    }

    public void spawnBird()
    {
        Instantiate(birds[Random.Range(0, birds.Length)], birdStart.transform.position, Quaternion.Euler(0, 225, -35) );
        birdSpawned++;
    }

    public void rate()
    {
        string URL = "https://itunes.apple.com/us/app/hugo-run-again-broken-controls/id"+itunesAppID;
        Application.OpenURL(URL);
    }

    public void collectTouchPoints()
    {

        if (Input.touchCount > 0)
        {
            // Intersects the pointer ray from Input.mousePosition with a plane through the shooter
            // whose normal is the negated camera position.
            Plane objPlane = new Plane(Camera.main.transform.position * -1, shootFromHere.transform.position);
            Ray mRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            float rayDistance;
            if (objPlane.Raycast(mRay, out rayDistance))
            {
                // Points go to the first path before any bullet is fired, and to the second path
                // after that. Each direction is the unit step from the previous point, or from the
                // shooter for the first point, so each direction list grows in step with its point
                // list.
                if (bulletCount < 1)
                {
                    firstTouch.Add(mRay.GetPoint(rayDistance));
                    if (firstTouch.Count > 1)
                        firstDirection.Add((firstTouch[firstTouch.Count - 1] - firstTouch[firstTouch.Count - 2]).normalized);
                    else
                        firstDirection.Add((firstTouch[0] - shootFromHere.transform.position).normalized);
                }
                else
                {
                    secondTouch.Add(mRay.GetPoint(rayDistance));
                    if (secondTouch.Count > 1)
                        secondDirection.Add((secondTouch[secondTouch.Count - 1] - secondTouch[secondTouch.Count - 2]).normalized);
                    else
                        secondDirection.Add((secondTouch[0] - shootFromHere.transform.position).normalized);
                }
            }
        }

    }

    void exitGame()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
    }
}
