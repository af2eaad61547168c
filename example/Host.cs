using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the scene that Unity would load, and runs commands on it at 60
/// frames a second of game time.
/// </summary>
public static class Host {
    public const float FrameLength = 1f / 60;
    private static readonly Dictionary<string, KeyCode> presses = new Dictionary<string, KeyCode> {
        ["space"] = KeyCode.Space, ["t"] = KeyCode.T, ["y"] = KeyCode.Y
    };
    private static readonly Dictionary<string, KeyCode> arrows = new Dictionary<string, KeyCode> {
        ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow
    };

    /// <summary>
    /// A new world holding the scene. With a start level the menu is skipped, as the inspector's
    /// showInitialMenu and nextLevel do.
    /// </summary>
    public static GameController Build(int? startLevel = null) {
        Engine.NewWorld();
        GameObject canvas = new GameObject("Canvas");
        GameObject menu = Make("InitialMenu", canvas, 0, 0);
        Make("Mover", menu, -971, 0, typeof(SpriteRenderer), typeof(Mover));
        GameObject gameUI = Make("GameUI", canvas, 0, 0);
        GameObject screenWin = Make("ScreenWin", canvas, 0, 0);
        GameObject screenLoss = Make("ScreenLoss", canvas, 0, 0);
        GameObject cloudHost = new GameObject("Clouds");
        GameObject triangleHost = new GameObject("Triangles");
        for(int i = 0; i < 3; i++) {
            Make("Cloud", cloudHost, 0, 0, typeof(SpriteRenderer), typeof(Cloud));
            Make("Triangle", triangleHost, 0, 0, typeof(SpriteRenderer), typeof(Triangle));
        }

        // Prefabs sit under an inactive holder, so they never run.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject player = Make("Player", prefabs, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D),
            typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D), typeof(MainChar));
        player.tag = "Player";
        player.GetComponent<MainChar>().deathSound = new AudioClip { name = "death" };
        GameObject potion = Make("Potion", prefabs, 0, 0, typeof(SpriteRenderer), typeof(CapsuleCollider2D), typeof(AudioSource), typeof(Potion));
        // In the order that Potion.setType reads them.
        potion.GetComponent<Potion>().sprites = "pr2 pr1 pb1 pb2 pg1 pg2 py1 py2".Split(' ').Select(n => new Sprite { name = n }).ToArray();
        foreach(string colour in new[] { "pb", "pr", "pg", "py" }) {
            Make(colour, potion, 0, 0, typeof(ParticleSystem));
        }
        GameObject bolt = Make("PoisonBolt", prefabs, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(PoisonBolt));
        GameObject[] levels = Enumerable.Range(0, 3).Select(n => Level(n, prefabs)).ToArray();
        Potions(levels[0], "1");
        Spike(levels[0], -5, 0);
        Potions(levels[1], "2");
        Part(levels[1], "Slimes", "Slime", -6, 2, typeof(BoxCollider2D), typeof(Slime)).GetComponent<Slime>().points = new[] { new Vector3(-6, -2), new Vector3(-6, 2) };
        Spike(levels[2], 0, 4);
        Spike(levels[2], -5.5f, -4);
        Part(levels[2], "Shooters", "PoisonShooter", -6, 8, typeof(PoisonShooter)).GetComponent<PoisonShooter>().poisonBolt = bolt;
        Part(levels[2], "Angels", "Angel", 0, -8, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Angel));
        Part(levels[2], null, "Orb", 6, 0, typeof(BoxCollider2D), typeof(FinalOrb));

        // Created inactive, its inspector fields set, then woken, as when Unity loads the scene.
        GameObject controller = new GameObject("GameController");
        controller.SetActive(false);
        GameController gc = controller.AddComponent<GameController>();
        gc.initialMenu = menu;
        gc.gameUI = gameUI;
        gc.screenWin = screenWin;
        gc.screenLoss = screenLoss;
        gc.scoreText = Make("Score", gameUI, 0, 0, typeof(Text)).GetComponent<Text>();
        gc.winScore = Make("WinScore", screenWin, 0, 0, typeof(Text)).GetComponent<Text>();
        gc.winText = Make("WinText", screenWin, 0, 0, typeof(Text)).GetComponent<Text>();
        gc.cloudHost = cloudHost;
        gc.triangleHost = triangleHost;
        gc.levels = levels;
        gc.mainCharPrefab = player;
        gc.potionPrefab = potion;
        gc.showInitialMenu = startLevel == null;
        gc.nextLevel = startLevel ?? 0;
        controller.SetActive(true);
        return gc;
    }

    /// <summary>
    /// A level with its tilemaps, PlayerStart at the centre, a Spikes holder, and the stairs to
    /// the right, or the Orb on the last level.
    /// </summary>
    private static GameObject Level(int n, GameObject prefabs) {
        GameObject level = Make("Level" + n, prefabs, 0, 0);
        GameObject grid = Make("Grid", level, 0, 0);
        Tilemap ground = Make("TilemapWalkable", grid, 0, 0, typeof(Tilemap)).GetComponent<Tilemap>();
        Tilemap walls = Make("TilemapWalls", grid, 0, 0, typeof(Tilemap)).GetComponent<Tilemap>();
        TileBase groundTile = new TileBase { name = "ground_3" };
        TileBase wallTile = new TileBase { name = "walls_12" };
        for(int x = -18; x < 18; x++) {
            for(int y = -10; y < 10; y++) {
                ground.SetTile(new Vector3Int(x, y, 0), groundTile);
                if(x == -18 || x == 17 || y == -10 || y == 9) {
                    walls.SetTile(new Vector3Int(x, y, 0), wallTile);
                }
            }
        }
        Make("PlayerStart", level, 0, 0);
        Make("Spikes", level, 0, 0);
        if(n < 2) {
            Part(level, null, "Stairs", 6, 0, typeof(BoxCollider2D), typeof(Stairs));
        }
        return level;
    }

    /// <summary>
    /// Potion markers: green then blue up the middle, red then yellow down it.
    /// </summary>
    private static void Potions(GameObject level, string kind) {
        Part(level, "Potions", "pg" + kind, 0, 3);
        Part(level, "Potions", "pb" + kind, 0, 5);
        Part(level, "Potions", "pr" + kind, 0, -3);
        Part(level, "Potions", "py" + kind, 0, -5);
    }

    /// <summary>
    /// A SpikeHolder that attacks one second after it is started.
    /// </summary>
    private static void Spike(GameObject level, float x, float y) {
        Part(level, "Spikes", "SpikeHolder", x, y, typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D), typeof(SpikeHolder), typeof(SpikeClip))
            .GetComponent<SpikeHolder>().spikeDelay = 1;
    }

    private static GameObject Part(GameObject level, string holder, string name, float x, float y, params Type[] components) {
        GameObject parent = holder == null ? level : level.transform.Find(holder)?.gameObject ?? Make(holder, level, 0, 0);
        return Make(name, parent, x, y, components);
    }

    /// <summary>
    /// The parent is set before the components are added, so nothing wakes under an inactive one.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, float x, float y, params Type[] components) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y);
        foreach(Type type in components) {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// space, t and y press that key for one frame; left, right, up and down N hold that arrow
    /// for N seconds; wait N runs N seconds with no key. Answers with the status line.
    /// </summary>
    public static string Run(GameController gc, string command) {
        string[] words = command.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if(words.Length == 1 && presses.TryGetValue(words[0], out KeyCode key)) {
            Engine.Press(key);
            Engine.Frame(FrameLength);
        } else if(words.Length == 2 && (words[0] == "wait" || arrows.ContainsKey(words[0]))
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0) {
            bool held = arrows.TryGetValue(words[0], out key);
            Engine.Hold(key, held);
            for(int i = 0; i < Math.Round(seconds / FrameLength); i++) {
                Engine.Frame(FrameLength);
            }
            Engine.Hold(key, false);
        } else {
            return "unknown command: " + command;
        }
        return Status(gc);
    }

    public static string Status(GameController gc) {
        GameObject level = gc.currentLevelContainer;
        MainChar player = UnityEngine.Object.FindObjectsOfType<MainChar>().FirstOrDefault();
        Text score = gc.scoreText;
        string line = $"state={gc.currentState} level={(level != null && level.activeInHierarchy ? level.name : "none")}"
            + $" score={(score.enabled && score.gameObject.activeInHierarchy ? score.text : "hidden")}"
            + $" player={(player == null ? "none" : string.Format(CultureInfo.InvariantCulture, "{0:0.0},{1:0.0}", player.transform.position.x, player.transform.position.y))}"
            + $" traps={gc.difficultyTraps} enemies={gc.difficultyEnemies} controls={gc.difficultyControls} visuals={gc.difficultyVisuals}";
        if(gc.screenWin.activeSelf) {
            line += $" winScore={gc.winScore.text} winText={gc.winText.text}";
        }
        return line;
    }
}

/// <summary>
/// Plays the spike's attack clip, which is engine data in Unity: while "attacking" is set, a
/// one-second loop calls damageOn at 0.2 s, damageOff at 0.6 s and spikeLastFrame at its end.
/// </summary>
public class SpikeClip : MonoBehaviour {
    private float clipTime;

    void Update() {
        SpikeHolder spike = GetComponent<SpikeHolder>();
        if(!spike.animator.GetBool("attacking")) return;
        float before = clipTime;
        clipTime += Time.deltaTime;
        if(before < 0.2f && clipTime >= 0.2f) spike.damageOn();
        if(before < 0.6f && clipTime >= 0.6f) spike.damageOff();
        if(clipTime >= 1) {
            clipTime = 0;
            spike.spikeLastFrame();
        }
    }
}
