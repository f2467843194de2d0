/*
 * Reads the device location once at start, then fetches current weather for that position as XML
 * from the weather service, at most once per clock hour. The parsed temperature, condition code
 * and scene choice are stored in PlayerPrefs through playerPrefManager. The last fetch time is
 * kept under the "Date" key, so later runs within the same hour reuse the stored temperature.
 * getLocation uses the Android flag to choose between the coroutine download path and the blocking
 * XmlDocument.Load path. Both paths then fill the same on-screen text, sprite, panel fields and
 * weather effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using System.Xml;
using System.Globalization;

public class WeatherManager : MonoBehaviour
{
    /// <summary>
    /// The time of this run; it is compared with previous to decide whether a new fetch is due.
    /// </summary>
    public System.DateTime now;
    /// <summary>
    /// Read back from the stored "Date" text.
    /// </summary>
    public System.DateTime previous;

    public float lat;
    public float longt;
    /// <summary>
    /// Sent as the appid query parameter of each request.
    /// </summary>
    public string weatherID;

    public float temprature;
    /// <summary>
    /// Sent as the mode query parameter; the parsing below expects the XML form of the response.
    /// </summary>
    public string mode;
    public string url;
    /// <summary>The weather service's current-weather address, set per build or run.</summary>
    public string weatherUrl = "https://api.openweathermap.org/data/2.5/weather";
    /// <summary>
    /// Holds, in turn, the raw response, its re-serialized text for the log, and finally the
    /// weather description shown in weatherPanel[0].
    /// </summary>
    public string str;
    public Text tempratureText;
    public Image weather;
    /// <summary>
    /// Indexed by the stored condition code 0 to 3, so it needs at least four entries.
    /// </summary>
    public Sprite[] weatherSprite;

    public string city;
    public string humidity;
    public string windspeed;


    /// <summary>
    /// Five text slots, in order: description, temperature, humidity, wind, city.
    /// </summary>
    public Text[] weatherPanel;

    public GameObject weatherButton;

    /// <summary>
    /// Entry 0 is spawned for rain (code 2) and entry 1 for snow (code 3).
    /// </summary>
    public GameObject[] weatherEffect;

    /// <summary>
    /// When false, fetched data is still stored, but nothing on screen changes and weatherButton
    /// keeps its state.
    /// </summary>
    public bool updateTemprature = true;
    /// <summary>
    /// Chooses the coroutine download in getWeatherInfoAndroid over the blocking load in
    /// getWeatherInfo.
    /// </summary>
    public bool Android = true;



    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(getLocation());

    }

    // Update is called once per frame
    void Update()
    {
    }




    /// <summary>
    /// Waits for location services for at most 20 one-second polls, then records latitude and
    /// longitude and starts the weather request. Each failure path hides weatherButton and stops
    /// without requesting weather.
    /// </summary>
    IEnumerator getLocation()
    {

        if (!Input.location.isEnabledByUser)
        {
            weatherButton.SetActive(false);
            yield break;
        }

        Input.location.Start();
        int maxWait = 20;

        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        if (Input.location.status == LocationServiceStatus.Initializing)
        {
            tempratureText.text = "Timed out";
            weatherButton.SetActive(false);
            Input.location.Stop();
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            tempratureText.text = "Unable to determine device location";
            weatherButton.SetActive(false);
            Input.location.Stop();
            yield break;
        }
        else
        {
            lat = Input.location.lastData.latitude;
            longt = Input.location.lastData.longitude;
            if (Android)
            {
                StartCoroutine(getWeatherInfoAndroid());
            }
            else
            {
                getWeatherInfo();
            }

            // The coordinates are already copied into lat and longt, so the service can stop
            // before the started coroutine uses them.
            Input.location.Stop();
        }

    }
    /// <summary>
    /// Fetches only when the clock hour has moved past the stored "Date" hour or the date differs.
    /// For example, with previous at 14:50, a run at 15:05 fetches, while a run at 14:59 reuses the
    /// stored temperature.
    /// </summary>
    public void getWeatherInfo()
    {
        // An empty stored date is seeded one hour back so that the first run counts as due,
        // including just after midnight, where the date differs.
        if (PlayerPrefs.GetString("Date").Equals(string.Empty))
        {
            PlayerPrefs.SetString("Date", string.Empty + System.DateTime.Now.AddHours(-1));
        }

        previous = System.DateTime.Parse(PlayerPrefs.GetString("Date"));
        playerPrefManager p = new playerPrefManager();
        now = System.DateTime.Now;
        if (now.Hour > previous.Hour || now.Date != previous.Date)
        {
            url = weatherUrl + "?lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lon=" + longt.ToString(CultureInfo.InvariantCulture) + "&appid=" + weatherID + "&mode=" + mode;

            XmlDocument doc = new XmlDocument();
            // XmlDocument.Load downloads the URL synchronously, blocking the frame until the
            // response arrives.
            doc.Load(url);
            StringWriter sw = new StringWriter();
            XmlTextWriter tx = new XmlTextWriter(sw);
            doc.WriteTo(tx);
            str = sw.ToString();
            Debug.Log(str);

            // The service value is in kelvin; subtracting 273.15 gives Celsius, so 293.15 becomes
            // 20.
            temprature = float.Parse(string.Empty + doc.SelectSingleNode("//current/temperature/@value").Value, CultureInfo.InvariantCulture) - 273.15f;
            p.setTemprature(temprature);


            str = string.Empty + doc.SelectSingleNode("//current/weather/@value").Value;

            city = string.Empty + doc.SelectSingleNode("//current/city/@name").Value;

            humidity = string.Empty + doc.SelectSingleNode("//current/humidity/@value").Value;

            // Speed in metres per second times 3600/1000 gives km/h, truncated by the int cast:
            // 5.5 m/s gives 19.8, shown as 19km/h.
            windspeed = string.Empty + (int)(float.Parse(doc.SelectSingleNode("//current/wind/speed/@value").Value, CultureInfo.InvariantCulture) * 60 * 60 / 1000) + "km/h";
            windspeed = windspeed + " " + doc.SelectSingleNode("//current/wind/direction/@code").Value;

            p.setWeatherConditions(str);
            // Scene choice: above 20 degrees gives scene 1; between 2 and 20 gives the condition
            // code plus one (10 degrees with rain, code 2, gives scene 3); otherwise scene 4.
            if (temprature > 20)
            {
                p.setSceneToLoad(1);
            }
            else if (temprature < 20 && temprature > 2)
            {
                p.setSceneToLoad(p.getWeatherConditions() + 1);
            }
            else
            {
                p.setSceneToLoad(4);
            }
            // Written only after every parse step above succeeds, so an exception leaves the old
            // date and the next run fetches again.
            PlayerPrefs.SetString("Date", string.Empty + now);

        }
        else
        {
            // Only the temperature is restored from prefs here; str, city, humidity and windspeed
            // keep their current field values for the panel.
            temprature = p.getTemprature();
        }

        if (updateTemprature)
        {
            tempratureText.text = string.Empty + (int)temprature + "°";
            weather.sprite = weatherSprite[p.getWeatherConditions()];

            weatherPanel[0].text = str;
            weatherPanel[1].text = string.Empty + (int)temprature + "°";
            weatherPanel[2].text = "Humidty: " + humidity;
            weatherPanel[3].text = "Wind: " + windspeed;
            weatherPanel[4].text = city;
            weatherButton.SetActive(true);

            if (p.getWeatherConditions() == 2)
            {
                Instantiate(weatherEffect[0]);

            }
            else if (p.getWeatherConditions() == 3)
            {


                Instantiate(weatherEffect[1]);


            }
        }
    }

    /// <summary>
    /// Same flow as getWeatherInfo, but the download is yielded through WWW so the frame is not
    /// blocked while waiting.
    /// </summary>
    IEnumerator getWeatherInfoAndroid()
    {
        if (PlayerPrefs.GetString("Date").Equals(string.Empty))
        {
            PlayerPrefs.SetString("Date", string.Empty + System.DateTime.Now.AddHours(-1));
        }

        previous = System.DateTime.Parse(PlayerPrefs.GetString("Date"));
        playerPrefManager p = new playerPrefManager();
        now = System.DateTime.Now;
        if (now.Hour > previous.Hour || now.Date != previous.Date)
        {
            url = weatherUrl + "?lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lon=" + longt.ToString(CultureInfo.InvariantCulture) + "&appid=" + weatherID + "&mode=" + mode;

            XmlDocument tempXML = new XmlDocument();
            // A null resolver keeps the XML loader from fetching external DTDs or entities
            // referenced by the response.
            tempXML.XmlResolver = null;
            WWW ww = new WWW(url);
            // Resumes once the request completes; ww.text is then parsed with LoadXml.
            yield return ww;
            str = ww.text;
            tempXML.LoadXml(str);
            
            StringWriter sw = new StringWriter();
            XmlTextWriter tx = new XmlTextWriter(sw);
            tempXML.WriteTo(tx);
            str = sw.ToString();
            Debug.Log(str);
           

            temprature = float.Parse(string.Empty + tempXML.SelectSingleNode("//current/temperature/@value").Value, CultureInfo.InvariantCulture) - 273.15f;
            p.setTemprature(temprature);


            str = string.Empty + tempXML.SelectSingleNode("//current/weather/@value").Value;

            city = string.Empty + tempXML.SelectSingleNode("//current/city/@name").Value;

            humidity = string.Empty + tempXML.SelectSingleNode("//current/humidity/@value").Value;

            windspeed = string.Empty + (int)(float.Parse(tempXML.SelectSingleNode("//current/wind/speed/@value").Value, CultureInfo.InvariantCulture) * 60 * 60 / 1000) + "km/h";
            windspeed = windspeed + " " + tempXML.SelectSingleNode("//current/wind/direction/@code").Value;

            p.setWeatherConditions(str);
            if (temprature > 20)
            {
                p.setSceneToLoad(1);
            }
            else if (temprature < 20 && temprature > 2)
            {
                p.setSceneToLoad(p.getWeatherConditions() + 1);
            }
            else
            {
                p.setSceneToLoad(4);
            }
            PlayerPrefs.SetString("Date", string.Empty + now);
        }
        else
        {
            temprature = p.getTemprature();
        }

        if (updateTemprature)
        {
            tempratureText.text = string.Empty + (int)temprature + "°";
            weather.sprite = weatherSprite[p.getWeatherConditions()];

            weatherPanel[0].text = str;
            weatherPanel[1].text = string.Empty + (int)temprature + "°";
            weatherPanel[2].text = "Humidty: " + humidity;
            weatherPanel[3].text = "Wind: " + windspeed;
            weatherPanel[4].text = city;
            weatherButton.SetActive(true);

            if (p.getWeatherConditions() == 2)
            {
                Instantiate(weatherEffect[0]);

            }
            else if (p.getWeatherConditions() == 3)
            {


                Instantiate(weatherEffect[1]);


            }
        }
    }
}
