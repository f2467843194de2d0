/*
 * Wraps PlayerPrefs keys for the high score, ad flag, tutorial state, last temperature, weather
 * condition code and scene to load, so scripts share this state through persistent storage rather
 * than through fields. WeatherManager writes the temperature, condition and scene, and
 * getSceneToLoad applies date and default rules when the scene is read.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class playerPrefManager : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // GetInt returns 0 for a missing key, so this writes an explicit 0 when the tutorial value
        // is unset or zero.
        if (getTutorial() == 0)
        {
            setTutorial(0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame to keep the stored high score and the GameManager label current.
        setHighScoreText();
    }

    public int getHighScore()
    {
        return PlayerPrefs.GetInt("HighScore");
    }

    public void setAd(int val)
    {
        PlayerPrefs.SetInt("Ad", val);
    }

    public int getAd()
    {
        return PlayerPrefs.GetInt("Ad");
    }

    public void setHighScore(int highscore)
    {
        PlayerPrefs.SetInt("HighScore", highscore);
    }

    public void setTutorial(int t)
    {
        PlayerPrefs.SetInt("tutorial", t);
    }

    public int getTutorial()
    {
        return PlayerPrefs.GetInt("tutorial");
    }


    public void setTemprature(float t)
    {
        PlayerPrefs.SetFloat("temprature", t);
    }

    public float getTemprature()
    {
        return PlayerPrefs.GetFloat("temprature");
    }

    public void setHighScoreText()
    {
        // Uses the GameManager component on the same object; a score equal to the record is
        // written again.
        if (getHighScore() <= transform.GetComponent<GameManager>().score)
        {
            setHighScore(transform.GetComponent<GameManager>().score);
        }
        transform.GetComponent<GameManager>().HighScore.text = "TOP: " + getHighScore();
    }

    /// <summary>
    /// Maps description text to codes 0 sunny, 1 cloudy, 2 rainy and 3 snow, checked in that order;
    /// unmatched text such as "haze" leaves the previous code stored.
    /// </summary>
    public void setWeatherConditions(String w)
    {
        if (w.Equals("clear sky"))
        {
            PlayerPrefs.SetInt("weatherConditions", 0); //sunny

        }
        else if (w.Contains("cloud") || w.Contains("mist") || w.Contains("fog"))
        {
            PlayerPrefs.SetInt("weatherConditions", 1); //cloudy
        }
        else if (w.Contains("rain") || w.Contains("drizzle") || w.Contains("thunderstorm"))
        {
            PlayerPrefs.SetInt("weatherConditions", 2); //rainy  
        }
        else if (w.Contains("snow"))
        {
            PlayerPrefs.SetInt("weatherConditions", 3); //snow  
        }
    }

    public int getWeatherConditions()
    {
        return PlayerPrefs.GetInt("weatherConditions");
    }

    public void setSceneToLoad(int s)
    {
        PlayerPrefs.SetInt("SceneToLoad", s);
    }

    public int getSceneToLoad()
    {
        int s = PlayerPrefs.GetInt("SceneToLoad");
        // On October 31, scene 5 overrides the stored choice.
        if (DateTime.Now.Month == 10)
        {
            if (DateTime.Now.Day == 31)
            {
                s = 5;
            }
        }

        // An unset key reads as 0 and is mapped to scene 1.
        if (s == 0)
        {
            return 1;
        }
        return s;
    }

}
