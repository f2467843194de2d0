/*
 * Checks two preference rules on freshly cleared PlayerPrefs: a weather description maps to a
 * condition code, and the stored scene defaults by date. The assembly attribute turns off parallel
 * runs for the whole test assembly, so tests sharing static game and preference state run one at a
 * time.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void WeatherDescriptionGivesConditionCodeAndUnknownOneKeepsIt()
    {
        PlayerPrefs.DeleteAll();
        playerPrefManager prefs = new playerPrefManager();
        prefs.setWeatherConditions("light rain");
        Assert.Equal(2, prefs.getWeatherConditions());
        // "dust" is not mapped, so the code stays at the 2 left by "light rain".
        prefs.setWeatherConditions("dust");
        Assert.Equal(2, prefs.getWeatherConditions());
        prefs.setWeatherConditions("broken clouds");
        Assert.Equal(1, prefs.getWeatherConditions());
    }

    [Fact]
    public void SceneOneWhenNoneIsStored()
    {
        PlayerPrefs.DeleteAll();
        // Computed at run time, so the expected default is 5 only on 31 October.
        bool halloween = DateTime.Now.Month == 10 && DateTime.Now.Day == 31;
        Assert.Equal(halloween ? 5 : 1, new playerPrefManager().getSceneToLoad());
    }
}
