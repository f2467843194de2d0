/*
 * Runs the weather lookup in scene 1 against the local service, started once for the class from
 * weather.csv. StartAt points the game at that service, picks the blocking or non-blocking request
 * path, enables location at the given coordinates and waits 0.1 seconds for the answer. Tests then
 * read the shown texts, the spawned weather effects and the stored temperature, condition and
 * scene.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The weather job through the example's game scene, with the replacement service on loopback.</summary>
public class WeatherTests
{
    /// <summary>
    /// Started once, when the class is first used, and kept listening for all its tests; its
    /// request counter shows whether the game called it.
    /// </summary>
    static readonly System.Net.HttpListener service = WeatherServer.Server.Start(18231, Path.Combine(AppContext.BaseDirectory, "weather.csv"));

    static void StartAt(float lat, float lon, bool blocking = false)
    {
        // The prefix ends in "/", so adding "data/2.5/weather" gives the one path the service
        // answers.
        Scenes.weatherUrl = service.Prefixes.First() + "data/2.5/weather";
        Scenes.blocking = blocking;
        JobTests.Start(1, location: true, lat: lat, lon: lon);
        JobTests.Play("wait 0.1");
    }

    static string Shows(string name) => JobTests.Get<Text>(name).text;

    [Fact]
    public void BothPathsShowTheNearestPlacesWeatherAndChooseItsSceneAlsoWhereTheDecimalIsAComma()
    {
        CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        try
        {
            // Each pair runs both request paths, first with the current culture and then with a
            // comma as the decimal separator.
            foreach (var (blocking, decimals) in new[] { (false, culture), (true, culture), (false, comma), (true, comma) })
            {
                CultureInfo.CurrentCulture = decimals;
                StartAt(51.5f, -0.1f, blocking);
                Assert.Equal("12°", Shows("temperature"));
                Assert.Equal("rainy", JobTests.Get<Image>("weatherIcon").sprite.name);
                JobTests.Play("press weather");
                Assert.Equal(new[] { "light rain", "12°", "Humidty: 81", "Wind: 18km/h SW", "London" }, new[] { "description", "panelTemperature", "humidity", "wind", "city" }.Select(Shows));
                Assert.NotNull(GameObject.Find("rain(Clone)"));
                Assert.Equal(2, new playerPrefManager().getWeatherConditions());
                Assert.Equal(12, new playerPrefManager().getTemprature());
                // Read raw rather than through getSceneToLoad, which would give 5 on 31 October.
                Assert.Equal(3, PlayerPrefs.GetInt("SceneToLoad"));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AboveTwentyLoadsSceneOneAndTwoOrBelowSceneFour()
    {
        StartAt(37, -6);
        Assert.Equal(1, PlayerPrefs.GetInt("SceneToLoad"));
        StartAt(53, -6);
        Assert.Equal(2, PlayerPrefs.GetInt("SceneToLoad"));
        StartAt(60, 11);
        Assert.Equal(4, PlayerPrefs.GetInt("SceneToLoad"));
        Assert.NotNull(GameObject.Find("snow(Clone)"));
    }

    [Fact]
    public void WithinTheHourTheStoredTemperatureIsReusedWithoutARequest()
    {
        StartAt(60, 11);
        // The count before reloading; an unchanged count proves the stored temperature was reused
        // without a request.
        int asked = WeatherServer.Server.requests;
        Engine.Load(1);
        JobTests.Play("wait 0.1");
        Assert.Equal(asked, WeatherServer.Server.requests);
        // "-2°" is the value stored by the call at 60, 11 just before.
        Assert.Equal("-2°", Shows("temperature"));
    }

    [Fact]
    public void NoLocationATimeOutOrAFailureHidesTheWeatherButton()
    {
        JobTests.Start(1);
        Assert.Null(GameObject.Find("weather"));
        JobTests.Start(1, location: true, status: LocationServiceStatus.Initializing);
        // Staying in Initializing for 21 seconds gives the "Timed out" text.
        JobTests.Play("wait 21");
        Assert.Equal("Timed out", Shows("temperature"));
        Assert.Null(GameObject.Find("weather"));
        JobTests.Start(1, location: true, status: LocationServiceStatus.Failed);
        // Failed gives its message without any wait.
        Assert.Equal("Unable to determine device location", Shows("temperature"));
        Assert.Null(GameObject.Find("weather"));
    }
}
