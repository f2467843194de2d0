using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    public string unityGameID;

    IEnumerator Start()
    {
        Advertisement.Initialize(unityGameID, true);
        // Plays an ad at start only when the saved ad flag is 1, which a lost round sets. The ads
        // finish initializing later, so the ad waits for them.
        if(transform.GetComponent<playerPrefManager>().getAd() == 1)
        {
            while (!Advertisement.isInitialized)
                yield return null;
            showAd();
        }
    }

    void showAd()
    {
        Advertisement.Show();
    }

    public void ShowRewardedVideo()
    {
        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("rewardedVideo", options);
    }

    void HandleShowResult(ShowResult result)
    {
        // Only a finished video revives. Menu 2 is kept by later losses instead of being re-rolled
        // to 0 or 1.
        if (result == ShowResult.Finished)
        {
            transform.GetComponent<GameManager>().gameOverPanel.SetActive(false);
            transform.GetComponent<GameManager>().gameOver = false;
            transform.GetComponent<GameManager>().gameOverMenu=2;
            
                //Revive the player here
        }
            
       
        else if (result == ShowResult.Skipped)
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        else if (result == ShowResult.Failed)
            Debug.LogError("Video failed to show");
    }
}
