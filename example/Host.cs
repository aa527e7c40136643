// The console host: Unity's part and no more. It builds each scene's objects, wired as the
// inspector would, runs the frame loop and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Application.LoadLevel(int) indexes this array, so index 0, MainMenu, is the scene that Start
    /// loads first.
    /// </summary>
    public static readonly string[] buildScenes = { "MainMenu", "LevelGroupPicker", "LevelPicker", "Level3x3", "Level4x4", "TutorialGame", "Shop", "Animation" };
    /// <summary>
    /// Holds the buttons of the current scene's board in row-major order. Build empties it for each
    /// scene and Board appends to it. Print draws it as a square grid only while it is non-empty.
    /// </summary>
    static List<Button> cells = new List<Button>();

    public static void Main()
    {
        Start();
        string line;
        // The loop ends at end of input or once Application.Quit sets Engine.quit.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Run(line);
        }
        // Destroy removes objects from Engine.objects, so the loop walks a copy. Each remaining
        // behaviour still gets its OnDestroy call at exit.
        foreach (var obj in Engine.objects.ToList())
            UnityEngine.Object.Destroy(obj);
    }

    /// <summary>Starts the game at MainMenu, as a new run of the program.</summary>
    public static void Start()
    {
        // Clears the static state so that a second Start in the same process begins like a fresh
        // run. The two singletons are recreated lazily on their next access. Saved progress in
        // MadLevelProfile is left alone, just as a restart keeps it.
        Engine.Reset();
        Profile.profile = null;
        SA_Singleton<UM_InAppPurchaseManager>.instance = null;
        SA_Singleton<UM_AdManager>.instance = null;
        MobileNativeDialog.open = null;
        Engine.buildScenes = buildScenes;
        // Engine.Load calls Build with the scene's name, after it has destroyed the previous
        // scene's non-persistent objects.
        Engine.buildScene = Build;
        // LoadLevel only records the scene to load. Update then builds the scene, runs Awake and
        // Start, and drains what those calls queue.
        Application.LoadLevel(0);
        Engine.Update();
        Print();
    }

    /// <summary>Runs one command line, then what is due, then prints the screen.</summary>
    public static void Run(string line)
    {
        // Three forms are accepted: "slide <value>", "dialog yes|no", or "<ComponentType> <Method>
        // [argument]". An example of the last is "SoundControl ChangeVolume". A blank line returns
        // without printing anything.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            // Setting scrollbar.value fires no UI event, so ChangeVolume is called by hand. If no
            // SoundControl exists, First throws; if the value is missing, indexing throws. Both
            // errors are printed by the catch below.
            if (words[0] == "slide")
            {
                var sound = Engine.objects.Select(o => o.GetComponent<SoundControl>()).First(s => s != null);
                sound.scrollbar.value = float.Parse(words[1], CultureInfo.InvariantCulture);
                sound.ChangeVolume();
            }
            else if (words[0] == "dialog")
                MobileNativeDialog.Answer(words[1] == "yes" ? MNDialogResult.YES : MNDialogResult.NO);
            else
            {
                // Matches on the short type name and takes the first hit in Engine.objects order,
                // which is creation order. Only active roots are searched, but
                // GetComponentsInChildren also reaches their children.
                var component = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponentsInChildren<MonoBehaviour>())
                    .FirstOrDefault(c => c.GetType().Name == words[0]);
                // GetMethod finds public methods only. An overloaded name throws
                // AmbiguousMatchException, which the catch reports.
                var method = component?.GetType().GetMethod(words[1]);
                // Covers both cases: no component of that name, and a component without that
                // method. This path returns before Print.
                if (method == null)
                {
                    Console.WriteLine("No " + line + " in this scene");
                    return;
                }
                var parameters = method.GetParameters();
                // Only the first parameter is filled, converted from words[2]; for example "3"
                // becomes the int 3 for an int parameter. A method with more parameters fails
                // inside Invoke, and the catch reports that failure.
                method.Invoke(component, parameters.Length == 0 ? null
                    : new[] { Convert.ChangeType(words[2], parameters[0].ParameterType, CultureInfo.InvariantCulture) });
            }
            // Runs the queued Invoke calls, the coroutines and any scene load the command
            // requested, so the printout shows their results.
            Engine.Update();
        }
        catch (Exception e)
        {
            // Reflection wraps the game's exception in a TargetInvocationException, so the inner
            // message is shown. Only one level is unwrapped.
            Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
        }
        Print();
    }

    static void Build(string scene)
    {
        // Every scene gets a Profile with two music sources as children and a LevelControl,
        // whatever its name. Scenes without a case below, LevelPicker and Animation, get only
        // these.
        var profileObject = new GameObject("Profile");
        var profile = profileObject.AddComponent<Profile>();
        profile.previousLevelName = new List<string>();
        profile.musicLastVolume = 0.5f;
        profile.musicPositive = Music("MusicPositive", profileObject);
        profile.musicSoft = Music("MusicSoft", profileObject);
        new GameObject("LevelControl").AddComponent<LevelControl>();
        // Resetting here makes scenes without a board print no grid.
        cells = new List<Button>();
        switch (scene)
        {
            case "MainMenu":
                new GameObject("Social").AddComponent<Social>().shareImage = new Texture2D { name = "shareImage" };
                var panel = new GameObject("SettingsPanel");
                var sound = panel.AddComponent<SoundControl>();
                sound.soundOn = new Sprite { name = "soundOn" };
                sound.soundOff = new Sprite { name = "soundOff" };
                sound.soundButton = NewButton("SoundButton", panel);
                sound.soundButtonText = Label("SoundText", sound.soundButton.gameObject);
                sound.scrollbar = Child("Scrollbar", panel).AddComponent<Scrollbar>();
                break;
            case "LevelGroupPicker":
                new GameObject("GroupUnlocker").AddComponent<GroupUnlocker>().score = Label("Score", null);
                break;
            case "Level3x3":
            case "Level4x4":
                var game = new GameObject("Game");
                var script = game.AddComponent<GameScript>();
                game.AddComponent<AudioSource>();
                script.zapalony = new Sprite { name = "zapalony" };
                script.zgaszony = new Sprite { name = "zgaszony" };
                script.txtLevelNumber = Label("Level", null).gameObject;
                script.txtMovesNumber = Label("Moves", null).gameObject;
                script.txtBestScore = Label("BestScore", null).gameObject;
                script.txtTipCount = Label("Tips", null).gameObject;
                script.loading = new GameObject("Loading");
                script.WinPanel = Animated("WinPanel", null);
                script.stars = new[] { Animated("Star1", null), Animated("Star2", null), Animated("Star3", null) };
                // The board size comes from the scene name: Level3x3 gives 9 cells, Level4x4 gives
                // 16.
                script.listabuttonowfirst = Board(scene == "Level3x3" ? 3 : 4, null);
                // Print looks for this object with GameObject.Find and reports its position under
                // the grid.
                new GameObject("HandObject");
                break;
            case "TutorialGame":
                var tutorial = new GameObject("Tutorial").AddComponent<TutorialLevelScript>();
                tutorial.explainText = Label("ExplainText", null);
                tutorial.dialogbox = Animated("DialogBox", null).AddComponent<Image>();
                tutorial.charimage = new GameObject("Character").AddComponent<Image>();
                tutorial.btnNext = NewButton("Next", null);
                tutorial.txtButtonNext = Label("NextText", tutorial.btnNext.gameObject);
                tutorial.txtButtonNext.gameObject.AddComponent<Animator>();
                tutorial.butdark = new Sprite { name = "butdark" };
                tutorial.butlight = new Sprite { name = "butlight" };
                // All 16 tutorial cells start with the butdark sprite, so Cell draws each as '.'
                // until a script changes it.
                tutorial.buttony = Board(4, tutorial.butdark);
                tutorial.shiningbuttons = Enumerable.Range(0, 9).Select(i => Animated("Shining" + i, null)).ToArray();
                tutorial.hand = new GameObject("HandObject");
                tutorial.handTips = new GameObject("HandTips");
                tutorial.panelRight = Animated("PanelRight", null);
                tutorial.character = Enumerable.Range(0, 4).Select(i => new Sprite { name = "character" + i }).ToArray();
                // These objects start inactive, so GameObject.Find and Print pass over them until
                // a script activates them.
                foreach (var hidden in tutorial.shiningbuttons.Append(tutorial.hand).Append(tutorial.handTips).Append(tutorial.panelRight))
                    hidden.SetActive(false);
                break;
            case "Shop":
                var shop = new GameObject("Shop").AddComponent<Shop>();
                shop.appleAdsButton = new Sprite { name = "appleAdsButton" };
                shop.txt10Tips = Label("Price10Tips", null);
                shop.txt50Tips = Label("Price50Tips", null);
                shop.txt100Tips = Label("Price100Tips", null);
                shop.txtNoAds = Label("PriceNoAds", null);
                shop.img50PackDiscount = new GameObject("Badge50Tips");
                shop.img100PackDiscount = new GameObject("Badge100Tips");
                shop.txt50PackDiscount = Label("Discount50Tips", shop.img50PackDiscount);
                shop.txt100PackDiscount = Label("Discount100Tips", shop.img100PackDiscount);
                // Both badges start hidden. Print lists a badge only once it is active, and its
                // discount label shows only then as well.
                shop.img50PackDiscount.SetActive(false);
                shop.img100PackDiscount.SetActive(false);
                shop.bNoAds = NewButton("NoAds", null);
                break;
        }
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        // A null parent leaves the object at the root.
        child.transform.parent = parent?.transform;
        return child;
    }

    static Text Label(string name, GameObject parent) => Child(name, parent).AddComponent<Text>();

    static GameObject Animated(string name, GameObject parent)
    {
        var obj = Child(name, parent);
        obj.AddComponent<Animator>();
        return obj;
    }

    static Button NewButton(string name, GameObject parent)
    {
        var obj = Child(name, parent);
        var button = obj.AddComponent<Button>();
        button.image = obj.AddComponent<Image>();
        return button;
    }

    static AudioSource Music(string name, GameObject parent)
    {
        var music = Child(name, parent);
        music.AddComponent<AudioVolumeControl>();
        return music.AddComponent<AudioSource>();
    }

    /// <summary>size x size buttons tagged "Button", row-major, at localPosition (column, row).</summary>
    static Button[] Board(int size, Sprite sprite)
    {
        // Cells are named "Cell"+row+column, so row 1, column 2 becomes "Cell12". Each cell's
        // localPosition is x = column, y = row.
        for (int row = 0; row < size; row++)
            for (int column = 0; column < size; column++)
            {
                var button = NewButton("Cell" + row + column, null);
                button.gameObject.tag = "Button";
                button.transform.localPosition = new Vector3(column, row, 0);
                button.image.sprite = sprite;
                cells.Add(button);
            }
        // Returns all of cells. Build has just emptied it, so with one board per scene this is
        // exactly the new board.
        return cells.ToArray();
    }

    /// <summary>Prints what the screen shows.</summary>
    public static void Print()
    {
        // After Application.Quit nothing more is printed.
        if (Engine.quit)
            return;
        Console.WriteLine($"[{Engine.scene}] level {MadLevel.currentLevelName}");
        // Lists the labels of active objects in creation order. A label under an inactive parent
        // is left out.
        foreach (var text in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Text>()).Where(t => t != null))
            Console.WriteLine($"  {text.name}: {text.text}");
        if (cells.Count > 0)
        {
            // The side length is the square root of the cell count: 9 gives 3, 16 gives 4. For a
            // 4x4 board, row 1 prints cells 4 to 7.
            int size = (int)Math.Sqrt(cells.Count);
            for (int row = 0; row < size; row++)
                Console.WriteLine("  " + string.Concat(cells.Skip(row * size).Take(size).Select(Cell)));
            // The hand's y is read as the row and its x as the column, matching the layout Board
            // gives the cells.
            var hand = GameObject.Find("HandObject");
            if (hand != null)
                Console.WriteLine($"  hand on row {hand.transform.localPosition.y}, column {hand.transform.localPosition.x}");
        }
        var winPanel = GameObject.Find("WinPanel");
        if (winPanel != null)
            Console.WriteLine("  WinPanel, stars lit: " + Engine.objects.Count(o => o.name.StartsWith("Star") && o.GetComponent<Animator>().bools.ContainsKey("Zapal")));
        // Only scenes with a SoundControl, here MainMenu, print this line.
        var sound = Engine.objects.Select(o => o.GetComponent<SoundControl>()).FirstOrDefault(s => s != null);
        if (sound != null)
            Console.WriteLine($"  sound button {sound.soundButton.image.sprite?.name} ({sound.soundButtonText.color}), scrollbar {sound.scrollbar.value}, settings panel {(sound.gameObject.activeSelf ? "open" : "closed")}");
        foreach (var badge in new[] { "Badge50Tips", "Badge100Tips" }.Where(b => GameObject.Find(b) != null))
            Console.WriteLine("  badge " + badge);
        if (Engine.scene == "LevelGroupPicker" || Engine.scene == "LevelPicker")
        {
            // In LevelGroupPicker this lists the current group's levels. In LevelPicker, when the
            // current level belongs to "Groups", the level's own name is used as the group to
            // list; a current level "A" in group "Groups" lists group "A". Otherwise the current
            // group is listed.
            string group = Engine.scene == "LevelGroupPicker" || MadLevel.currentGroupName != "Groups" ? MadLevel.currentGroupName : MadLevel.currentLevelName;
            foreach (var level in MadLevel.GetAllLevelNames(MadLevel.Type.Level, group))
            {
                // An entry of group "Groups" shows the stars summed over the whole group it opens.
                // Any other level shows how many of its star_1 to star_3 flags are set, from 0 to
                // 3.
                int stars = group == "Groups" ? StarsUtil.CountAcquiredStars(level) : Enumerable.Range(1, 3).Count(s => MadLevelProfile.GetLevelBoolean(level, "star_" + s));
                Console.WriteLine($"  {level}: {(MadLevelProfile.IsLocked(level) ? "locked" : "open")}{(MadLevelProfile.IsCompleted(level) ? ", completed" : "")}, stars {stars}");
            }
        }
        // Both entries are null while Profile.profile is unset, and only sources that are playing
        // are listed.
        foreach (var music in new[] { Profile.profile?.musicPositive, Profile.profile?.musicSoft }.Where(m => m != null && m.isPlaying))
            Console.WriteLine($"  music {music.name} playing, volume {music.volume:0.0}");
        Console.WriteLine($"  listener volume {AudioListener.volume:0.0}");
    }

    /// <summary>
    /// A fully transparent cell (alpha exactly 0) prints '-'. The lit sprites "zapalony" and
    /// "butlight" print '#'. Any other sprite, or none, prints '.'.
    /// </summary>
    static char Cell(Button cell) => cell.image.color.a == 0 ? '-' : cell.image.sprite?.name == "zapalony" || cell.image.sprite?.name == "butlight" ? '#' : '.';
}
