/*
 * Starts location services and waits up to 20 one-second polls. It then writes either the failure
 * reason or the last fix's latitude, longitude, altitude, horizontal accuracy and timestamp into
 * one text field. It repeats the location steps of WeatherManager.getLocation without requesting
 * any weather.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class tests : MonoBehaviour
{

    /// <summary>
    /// Receives every status or result message.
    /// </summary>
    public Text latLong;
    private float lat;
    private float longt;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(getLocation());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator getLocation()
    {
        if (!Input.location.isEnabledByUser)
        {
            latLong.text = "Not enabled by user";
            yield break;
        }

        Input.location.Start();
        int maxWait = 20;

        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        // Still initializing after every poll means it timed out.
        if (Input.location.status == LocationServiceStatus.Initializing)
        {
            latLong.text = "Timed out";
            Input.location.Stop();
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            latLong.text = "Unable to determine device location";
            Input.location.Stop();
            yield break;
        }
        else
        {
            lat = Input.location.lastData.latitude;
            longt = Input.location.lastData.longitude;
            // Values are joined with single spaces; the timestamp is shown as the raw value from
            // the location data.
            latLong.text = "Location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp;
            Input.location.Stop();
        }

    }




}
