// The start: does Unity's part. Builds each scene in code as the editor would have (objects,
// components, inspector values, prefabs, button wiring), runs the frames and takes a player's typed
// input. Art is a blank placeholder: objects have names, positions and colliders only.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Reads the flags, opens the saved prefs, registers the scene builders and loads the first scene,
/// then turns each typed line into frames; nothing runs between commands, so game time moves only
/// when a command runs a frame.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int scene = 0;
        // A flag with a value takes the next argument through args[++i], and unmatched arguments
        // are passed over; "--scene 6 --location failed", for example, opens the location check
        // with a failed service.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene")
                scene = int.Parse(args[++i]);
            else if (args[i] == "--location")
                Locate(args[++i]);
            else if (args[i] == "--weather")
                Scenes.weatherUrl = args[++i];
            else if (args[i] == "--blocking")
                Scenes.blocking = true;
        }
        // Opened before the first load, so the Awake and Start calls made by Engine.Load already
        // see values saved by an earlier run.
        PlayerPrefs.Open("playerprefs.txt");
        // Must come before Engine.Load, which looks up SceneManager.builders[n].
        Scenes.Register();
        Engine.Load(scene);
        string line;
        // Ends at the end of input or once Application.Quit has set Engine.quit.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            Player.Do(line);
    }

    /// <summary>The phone's location: a fix "LAT,LON", or a service that stays "failed" or "initializing".</summary>
    static void Locate(string fix)
    {
        Input.location.isEnabledByUser = true;
        // Case is ignored, so "failed" or "initializing" names a status and other text is read as
        // a fix. A fix leaves the status as it was, Stopped at first, so Running comes only from
        // Input.location.Start, which the enabled flag lets through.
        if (Enum.TryParse(fix, true, out LocationServiceStatus status))
            Input.location.status = status;
        else
        {
            float[] p = Player.Numbers(fix);
            Input.location.lastData = new LocationInfo { latitude = p[0], longitude = p[1], horizontalAccuracy = 10, timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        }
    }
}

/// <summary>A player's typed commands, one a line.</summary>
public static class Player
{
    public static void Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        // Echoing only redirected input puts each scripted command beside the output it causes.
        if (Console.IsInputRedirected)
            Console.WriteLine("> " + line);
        // Engine.Run rounds seconds times 50 to whole frames, so "wait 1.5" runs 75; the invariant
        // culture keeps the dot as the decimal point.
        if (w[0] == "wait")
            Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
        else if (w[0] == "swipe")
            for (int i = 1; i < w.Length && !Engine.quit; i++)
            {
                float[] p = Numbers(w[i]);
                // One frame per point: "swipe 0,0 0,100 0,200" sends Began, Moved, Ended over
                // three frames, and a lone point, tested as last first, arrives as Ended with no
                // Began.
                Input.Feed(p[0], p[1], i == w.Length - 1 ? TouchPhase.Ended : i == 1 ? TouchPhase.Began : TouchPhase.Moved);
                Engine.Frame();
            }
        else if (w[0] == "press" && Find<Button>(w[1]) is Button button)
            Engine.Frame(button.onClick);
        else if (w[0] == "pick" && Find<Dropdown>(null) is Dropdown dropdown)
            Engine.Frame(() =>
            {
                // Set inside the frame's event slot, before the Updates, and only then is the
                // handler called, so the handler reads the new index.
                dropdown.value = int.Parse(w[1]);
                dropdown.onValueChanged();
            });
        else if (w[0] == "escape")
        {
            // Input clears keys at the end of the frame, so GetKeyDown sees Escape in this frame
            // only.
            Input.Press(KeyCode.Escape);
            Engine.Frame();
        }
        else if (w[0] == "look")
            Console.Write(Look());
        else
            Console.WriteLine("cannot: " + line);
    }

    /// <summary>"X,Y" as numbers.</summary>
    internal static float[] Numbers(string pair)
    {
        return pair.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>
    /// Engine.Objects holds only active objects, those under a hidden parent excluded, and a null
    /// name takes the first object with a T. So with two "revive" buttons, "press revive" reaches
    /// the one whose footer is shown, and naming a hidden button prints "cannot".
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        return Engine.Objects.Where(o => name == null || o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Every active object: its name, position, and the text or sprite it shows.</summary>
    public static string Look()
    {
        StringBuilder s = new StringBuilder();
        foreach (GameObject o in Engine.Objects)
        {
            s.Append(o.name + " " + o.transform.position);
            if (o.GetComponent<Text>() is Text text)
                s.Append(" \"" + text.text + "\"");
            if (o.GetComponent<Image>()?.sprite is Sprite sprite)
                s.Append(" [" + sprite.name + "]");
            s.AppendLine();
        }
        // Reads the material's "_Rotation" float, which is 0 until something sets it.
        if (RenderSettings.skybox != null)
            s.AppendLine("skybox " + RenderSettings.skybox.name + " rotation " + RenderSettings.skybox.GetFloat("_Rotation").ToString(CultureInfo.InvariantCulture));
        return s.ToString();
    }
}

/// <summary>The build's scenes: 0 the intro dialogue, 1 to 5 the game, 6 the location check.</summary>
public static class Scenes
{
    /// <summary>The weather service's address (--weather), and the blocking fetch (--blocking).</summary>
    public static string weatherUrl;
    public static bool blocking;

    public static void Register()
    {
        SceneManager.builders[0] = Intro;
        for (int i = 1; i <= 5; i++)
            SceneManager.builders[i] = Game;
        SceneManager.builders[6] = () => Make("tests").AddComponent<tests>().latLong = Label("location", null);
    }

    static GameObject Make(string name, float x = 0, float y = 0, float z = 0, GameObject parent = null, bool active = true)
    {
        // The object joins Engine's list at once; an inactive one stays listed but is skipped by
        // updates, collisions, Find and look, and so are its children.
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y, z);
        o.transform.parent = parent?.transform;
        o.SetActive(active);
        return o;
    }

    static Text Label(string name, string text, GameObject parent = null, bool active = true)
    {
        Text label = Make(name, parent: parent, active: active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Button(string name, Action onClick, GameObject parent = null)
    {
        GameObject o = Make(name, parent: parent);
        o.AddComponent<Button>().onClick = onClick;
        return o;
    }

    static T Box<T>(GameObject o, float width, float depth, string tag = "Untagged") where T : Component, new()
    {
        // Tag and collider go on before T, so T finds them whenever its Awake runs: at once
        // outside a load, after the builder during one, and never for a prefab.
        o.tag = tag;
        o.AddComponent<BoxCollider>().size = new Vector3(width, 1, depth);
        return o.AddComponent<T>();
    }

    static void Intro()
    {
        Dialogue dialogue = Make("Dialogue").AddComponent<Dialogue>();
        dialogue.dialogue = Enumerable.Range(0, 7).Select(i => Label("panel" + i, "dialogue " + i).gameObject).ToArray();
        Button("next", dialogue.showNextDialogue);
        Button("skip", dialogue.skipDialogue);
    }

    static void Game()
    {
        // Looks straight down, so a swipe up the screen records points toward +z.
        GameObject camera = Make("Main Camera", 0, 10, 0);
        // Euler(90, 0, 0) turns forward into (0,-1,0); screen point (100, 200) then casts from (1,
        // 10, 2) straight down and meets y = 0 at x = 1, z = 2.
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.AddComponent<Camera>();

        GameObject manager = Make("GameManager");
        GameManager game = manager.AddComponent<GameManager>();
        manager.AddComponent<playerPrefManager>();
        AdManager ads = manager.AddComponent<AdManager>();
        ads.unityGameID = "example";
        game.itunesAppID = 123456789;
        game.spawnScore = 3;
        game.scoreText = Label("score", null);
        game.HighScore = Label("top", null);
        game.tutorial = Label("tutorial", "Draw the bullet's path to a civilian", active: false).gameObject;
        game.shootFromHere = Make("shootFromHere", 0, 0, -4);
        game.bullet = Engine.Prefab("bullet");
        // The prefab stays out of the scene, so this collider and speed act only in clones, which
        // Instantiate gives copies of each component's public fields.
        Box<moveBullet>(game.bullet, 0.2f, 0.2f).speed = 10;
        // civilianB, at index 1, stays Untagged while A and C are tagged "Enemy"; each gets limits
        // of -4 and 4 and a collider 1 wide.
        game.civilian = new[] { "civilianA", "civilianB", "civilianC" }.Select((name, i) => Civilian(Engine.Prefab(name), i == 1 ? "Untagged" : "Enemy", 4, 1)).ToArray();
        game.spawnPosition = new[] { new Vector3(-2, 0, 3.5f), new Vector3(2, 0, 4.5f), new Vector3(0, 0, 5.5f) };
        game.birdStart = Make("birdStart", 6, 3, 6);
        game.birds = new[] { Engine.Prefab("bird") };
        Mover(game.birds[0], 3);

        // Hidden, so its score, rate button and footers are out of Find and look until it is
        // activated; each footer is also hidden on its own.
        game.gameOverPanel = Make("gameOverPanel", active: false);
        game.gameOverScore = Label("gameOverScore", null, game.gameOverPanel);
        Button("rate", game.rate, game.gameOverPanel);
        game.gameOverFooter = Enumerable.Range(0, 3).Select(i => Make("footer" + i, parent: game.gameOverPanel, active: false)).ToArray();
        foreach (GameObject footer in game.gameOverFooter)
            Button("restart", game.restart, footer);
        // Footers 0 and 1 offer revive beside restart; footer 2 offers restart only.
        Button("revive", ads.ShowRewardedVideo, game.gameOverFooter[0]);
        Button("revive", ads.ShowRewardedVideo, game.gameOverFooter[1]);

        // A target for a new player's tutorial, and something a shot must not hit.
        Civilian(Make("civilian", 0, 0, 2), "Enemy", 0.5f, 2);
        Make("rock", -3, 0, 0).AddComponent<BoxCollider>();

        for (int x = -4; x <= 4; x += 4)
            Mover(Make("scenery", x, 0, 7), 1);
        Make("background", 20, -1, 8).AddComponent<moveBackground>();

        GameObject skybox = Make("skybox");
        Dropdown dropdown = skybox.AddComponent<Dropdown>();
        SkyboxChanger changer = skybox.AddComponent<SkyboxChanger>();
        // Dropdown index i picks Skyboxes[i]: 0 day, 1 dusk, 2 night.
        changer.Skyboxes = new[] { "day", "dusk", "night" }.Select(name => new Material { name = name }).ToArray();
        RenderSettings.skybox = changer.Skyboxes[0];
        dropdown.onValueChanged = changer.ChangeSkybox;
        Button("rotate", Make("skyboxRotator").AddComponent<SkyboxRotator>().ToggleSkyboxRotation);

        uiManager ui = Make("uiManager").AddComponent<uiManager>();
        ui.weatherInfoPanel = Make("weatherInfoPanel", active: false);
        // Close sits in the hidden panel, so it can be pressed only while the panel is open.
        Button("close", ui.closePanel, ui.weatherInfoPanel);
        WeatherManager weather = Make("WeatherManager").AddComponent<WeatherManager>();
        weather.mode = "xml";
        weather.weatherID = "example-key";
        weather.Android = !blocking;
        // Only --weather replaces the URL; otherwise the component's default stays.
        weather.weatherUrl = weatherUrl ?? weather.weatherUrl;
        weather.tempratureText = Label("temperature", null);
        weather.weather = Make("weatherIcon").AddComponent<Image>();
        weather.weatherSprite = new[] { "sunny", "cloudy", "rainy", "snow" }.Select(name => new Sprite { name = name }).ToArray();
        weather.weatherPanel = new[] { "description", "panelTemperature", "humidity", "wind", "city" }.Select(name => Label(name, null, ui.weatherInfoPanel)).ToArray();
        weather.weatherButton = Button("weather", ui.openWeatherPanel);
        weather.weatherEffect = new[] { Engine.Prefab("rain"), Engine.Prefab("snow") };
    }

    static GameObject Civilian(GameObject o, string tag, float edge, float width)
    {
        civilian walker = Box<civilian>(o, width, 1, tag);
        walker.maxLeft = -edge;
        walker.maxRight = edge;
        return o;
    }

    /// <summary>Scenery and birds: turned so that their forward lowers x, removed past x = -8.</summary>
    static void Mover(GameObject o, int speed)
    {
        o.transform.rotation = Quaternion.Euler(0, -90, 0);
        environmentMove move = o.AddComponent<environmentMove>();
        move.speed = speed;
        move.destroyX = -8;
    }
}
