/*
 * Steps through a fixed sequence of dialogue panels, then loads the scene named by the saved
 * preferences. A dialogue not marked as tutorial is skipped outright once the tutorial is done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Dialogue : MonoBehaviour {

    public GameObject[] dialogue;
    public string[] dialogueString;
    public Text dialogueText;
    private int dialogueSelection;
    public bool tutorial;
    public playerPrefManager t;

    void Start()
    {
        t = new playerPrefManager();
        if (!tutorial && t.getTutorial()>0)
            SceneManager.LoadScene(t.getSceneToLoad());
 
        for (int i = 0; i < dialogue.Length; i++)
        {
            dialogue[i].SetActive(false);
        }

        // Clears the saved ad flag, so AdManager's start check plays no ad.
        t.setAd(0);
        dialogueSelection = 0;
        dialogue[0].SetActive(true);
    }

    public void showNextDialogue()
    {
        dialogueSelection++;
        
        // Steps 1 to 5 show panels, and step 3 shows panels 3 and 4 together. Steps 4 and 5
        // therefore show panels 5 and 6, so the array needs at least seven entries. Step 6 loads
        // the scene.
        if (dialogueSelection < 6)
        {
            for (int i = 0; i < dialogue.Length; i++)
            {
                dialogue[i].SetActive(false);
            }
            
            if (dialogueSelection == 3)
            {
                dialogue[3].SetActive(true);
                dialogue[4].SetActive(true);
            }
            else if(dialogueSelection>=4)
                dialogue[dialogueSelection+1].SetActive(true);
            else
                dialogue[dialogueSelection].SetActive(true);
        }

        else
            SceneManager.LoadScene(t.getSceneToLoad());
    }

    public void skipDialogue()
    {
        SceneManager.LoadScene(t.getSceneToLoad());
    }
}
