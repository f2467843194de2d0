/*
 * Shows and hides the weather information panel by toggling its active state.
 */
using UnityEngine;

public class uiManager : MonoBehaviour
{
    public GameObject weatherInfoPanel;

    public void openWeatherPanel()
    {
        weatherInfoPanel.SetActive(true);
    }

    public void closePanel()
    {
        weatherInfoPanel.SetActive(false);
    }

}
