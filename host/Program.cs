// The start: what the engine's player does with the built game. It builds the scene "Game" the way
// the engine's editor would have wired it, then plays typed lines and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main, Start and Play all work on the one static scene held in Engine, so Start has to run before
/// any Play. The tests call Start and Play directly and skip Main.
/// </summary>
public static class Program {
    public static void Main() {
        Console.Write(Start());
        // ReadLine gives null at the end of input, which ends the loop. Each line's screen is
        // written as soon as that line has played.
        for (string line; (line = Console.ReadLine()) != null; ) {
            Console.Write(Play(line));
        }
    }

    /// <summary>Registers and loads the scene "Game" and plays its first frame.</summary>
    public static string Start() {
        Screen.width = 800;
        Screen.height = 500;
        // Registering the builder under "Game" lets Engine.Load, and later
        // Application.LoadLevel("Game"), drop the old scene and wire a fresh one by calling
        // BuildGame again.
        Engine.scenes["Game"] = BuildGame;
        Engine.Load("Game");
        // One frame runs every script's Start and then its Update before anything is shown, and it
        // moves Time.time on by 1/60.
        Engine.Frame();
        return Show();
    }

    /// <summary>"SECONDS [NAME ...]": plays that long holding the named keys, pressing the named buttons on the first frame.</summary>
    public static string Play(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // An empty line, or a first word that is not a number, plays nothing and returns only the
        // error line. The invariant culture makes "0.5" read with a dot on any machine.
        if (words.Length == 0 || !float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
            return "error: cannot read \"" + line + "\"\n";
        }
        HashSet<KeyCode> keys = new HashSet<KeyCode>();
        HashSet<string> buttons = new HashSet<string>();
        foreach (string word in words.Skip(1)) {
            // Enum.TryParse is case-sensitive here. So "RightArrow" is a held key, while
            // "rightarrow" or "Fire1" become button names.
            if (Enum.TryParse(word, out KeyCode key)) {
                keys.Add(key);
            } else {
                buttons.Add(word);
            }
        }
        // Seconds become whole frames at 60 per second: "1" plays 60 frames, "0.05" plays 3, and
        // "0.02" plays 1 (1.2 rounded). Zero or a negative number plays none but still shows the
        // screen.
        for (int i = 0; i < Math.Round(seconds * 60); i++) {
            Input.held = keys;
            // Buttons are in the pressed set on the first frame only. So "1.2 Fire1" gives
            // GetButtonDown one press followed by 71 frames without it, while held keys stay down
            // for all 72 frames.
            Input.pressed = i == 0 ? buttons : new HashSet<string>();
            Engine.Frame();
        }
        return Show();
    }

    /// <summary>Each active object with an enabled renderer or a Text, in scene order.</summary>
    public static string Show() {
        StringBuilder screen = new StringBuilder("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "\n");
        // Scene order is creation order, so copies made during play are listed after the built
        // objects. Prefabs are not in the list, and inactive objects are skipped.
        foreach (GameObject g in Engine.objects.Where(g => g.activeSelf)) {
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            Text text = g.GetComponent<Text>();
            // An object is shown if it has a Text, whatever its renderer, or if it has an enabled
            // SpriteRenderer.
            if (text == null && (sprite == null || !sprite.enabled)) {
                continue;
            }
            Vector3 p = g.transform.position, s = g.transform.localScale;
            Color c = text != null ? text.color : sprite.color;
            screen.Append(g.name + " " + Numbers(p.x, p.y));
            // Scale and colour are compared after formatting. So a value that rounds to the
            // default at two decimals, such as 1.004, is left out just like an exact 1.
            if (Numbers(s.x, s.y) != "(1, 1)") {
                screen.Append(" scale " + Numbers(s.x, s.y));
            }
            if (Numbers(c.r, c.g, c.b, c.a) != "(1, 1, 1, 1)") {
                screen.Append(" colour " + Numbers(c.r, c.g, c.b, c.a));
            }
            Animator animator = g.GetComponent<Animator>();
            if (animator != null) {
                // Parameters set true come first, in the dictionary's order, then the last state
                // played if there is one. This gives lines such as "TreeEffect(Clone) (30.9, 30)
                // Particlize".
                foreach (string state in animator.bools.Where(b => b.Value).Select(b => b.Key).Append(animator.state).Where(s => s != null)) {
                    screen.Append(" " + state);
                }
            }
            screen.Append(text != null ? " \"" + text.text + "\"\n" : "\n");
        }
        return screen.Append('\n').ToString();
    }

    static string Numbers(params float[] values) {
        // "0.##" keeps at most two decimals and drops trailing zeros: 3.5 prints "3.5", -3 prints
        // "-3" and 0.004 prints "0".
        return "(" + string.Join(", ", values.Select(v => v.ToString("0.##", CultureInfo.InvariantCulture))) + ")";
    }

    static GameObject Add(string name, float x = 0, float y = 0) {
        GameObject g = new GameObject(name);
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>A prefab is kept out of the scene: only its copies play.</summary>
    static GameObject Prefab(string name, float radius = 0) {
        GameObject g = Add(name);
        // Once taken back out of Engine.objects, the prefab gets no Start, Update or trigger calls
        // and is never shown. Instantiate puts its copies into the scene.
        Engine.objects.Remove(g);
        g.AddComponent<SpriteRenderer>();
        if (radius > 0) {
            g.AddComponent<Collider>().radius = radius;
        }
        return g;
    }

    static SpriteRenderer Sprite(GameObject g, float w = 1, float h = 1) {
        // The renderer has no size of its own, so the object's scale stands for the sprite's width
        // and height on screen.
        g.transform.localScale = new Vector3(w, h, 1);
        return g.AddComponent<SpriteRenderer>();
    }

    static Text Label(string name, float x, float y, string text) {
        Text label = Add(name, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static AudioSource Sound(GameObject g, string clip) {
        AudioSource source = g.AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    static GameObject Tree(string name, int health, int numWood) {
        GameObject g = Prefab(name, 0.5f);
        Tree tree = g.AddComponent<Tree>();
        tree.health = health;
        tree.numWood = numWood;
        return g;
    }

    /// <summary>
    /// Engine.Load clears the scene before calling this, so every reference wired here points at
    /// the new objects after each reload.
    /// </summary>
    static void BuildGame() {
        GameObject cam = Add("Main Camera");
        cam.AddComponent<Camera>().orthographicSize = 5;
        Game game = cam.AddComponent<Game>();
        // The camera holds two AudioSources, added in this order. GetComponent<AudioSource> on it
        // gives the first one, "woosh".
        Sound(cam, "woosh");
        Sound(cam, "drop wood");

        GameObject fire = Add("Fire");
        Sprite(fire);
        fire.AddComponent<FireExtinguish>().fire = fire;
        // The single Fire object serves as fire location, fire holder and FireExtinguish target.
        // It is built at the origin, which is the point the tests keep trees and enemies clear of.
        game.fireLocation = game.fireHolder = fire;
        GameObject circle = Add("Light circle");
        // The squares of this scale are 200 and 120. Job7 expects fire health h to leave the
        // circle at the square roots of h/25 times each.
        Sprite(circle, Mathf.Sqrt(200), Mathf.Sqrt(120)).color = new Color(1, 0.9f, 0.6f, 0.3f);

        GameObject playerObject = Add("Player", 0, -3);
        Sprite(playerObject);
        game.player = playerObject.AddComponent<Player>();
        playerObject.AddComponent<CharacterController>().radius = 0.4f;
        game.playerAnim = playerObject.AddComponent<Animator>();
        GameObject axeObject = Add("Axe");
        axeObject.transform.parent = playerObject.transform;
        // Set after the parent, this becomes a local offset of (0.9, 0, 0) from the player at (0,
        // -3). When the player's x scale turns negative, the axe moves to 0.9 on the player's
        // left.
        axeObject.transform.position = new Vector3(0.9f, -3, 0);
        Axe axe = game.axe = axeObject.AddComponent<Axe>();
        // As a trigger of radius 0.4, the blade makes Engine.Frame call OnTriggerStay on the axe
        // object's scripts. This happens each frame for every other collider whose centre is
        // closer than 0.4 plus that collider's radius.
        Collider blade = axeObject.AddComponent<Collider>();
        blade.radius = 0.4f;
        blade.isTrigger = true;
        Sound(axeObject, "thud");
        axe.player = game.player;
        axe.destroyTreePf = Prefab("TreeEffect");
        // Each effect prefab has an Animator, so its copies print their played state on the
        // screen.
        axe.destroyTreePf.AddComponent<Animator>();
        axe.enemyDestroyPf = Prefab("EnemyEffect");
        axe.enemyDestroyPf.AddComponent<Animator>();

        TreeManager treeManager = game.treeManager = axe.treeManager = Add("TreeManager").AddComponent<TreeManager>();
        treeManager.game = game;
        treeManager.camera = cam.GetComponent<Camera>();
        treeManager.smallTreePrefab = Tree("SmallTree", 2, 1);
        treeManager.smallTreeBrownPrefab = Tree("SmallTreeBrown", 2, 2);
        treeManager.bigTreePrefab = Tree("BigTree", 3, 3);
        treeManager.bigTreeBrownPrefab = Tree("BigTreeBrown", 4, 4);

        EnemyManager enemyManager = game.enemyManager = axe.enemyManager = Add("EnemyManager").AddComponent<EnemyManager>();
        enemyManager.enemies = new List<Enemy>();
        enemyManager.game = game;
        enemyManager.player = playerObject;
        enemyManager.fireLoc = fire;
        enemyManager.enemyPrefab = Prefab("Enemy");
        enemyManager.enemyPrefab.AddComponent<Enemy>();
        // Enemy copies carry a non-trigger CharacterController of radius 0.4, which the axe's
        // trigger can overlap.
        enemyManager.enemyPrefab.AddComponent<CharacterController>().radius = 0.4f;

        Countdown countdown = game.countdown = Add("Countdown").AddComponent<Countdown>();
        countdown.circle = circle;
        countdown.timeText = Label("Time", -6, 4.5f, "");
        countdown.hiScoreText = Label("Best Time", 5, 4.5f, "");
        game.player.woodLabel = Label("Wood label", -6, 4, "Wood carried 0");
        countdown.title = Label("Title", 0, 2, "Keep the fire burning - press Fire1").gameObject;
        countdown.title.AddComponent<FlashText>();
        countdown.black = Add("Black");
        // The black cover spans 20 by 12 and starts inactive, and so hidden. Job9 expects it on
        // screen at game over as "Black (0, 0) scale (20, 12) colour (0, 0, 0, 1)".
        Sprite(countdown.black, 20, 12).color = new Color(0, 0, 0);
        countdown.black.SetActive(false);

        GameObject music = Add("Music");
        music.AddComponent<BGMusic>();
        Sound(music, "music");

        WindPuffManager wind = Add("WindPuffManager").AddComponent<WindPuffManager>();
        wind.countdown = countdown;
        wind.xd = 10;
        wind.yd = 7;
        wind.windpuff = Prefab("WindPuff");
        wind.windpuff.AddComponent<WindPuffBehaviour>();
    }
}
