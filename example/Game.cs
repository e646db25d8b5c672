/*
 * Builds the game's data and scenes in code and drives them from typed commands. The constructor
 * names the layers, creates the bullet and the three item prefabs as assets, and registers a
 * builder for each of the four scenes. It then runs the start-up methods, loads MainMenu and steps
 * one frame. The builders create objects with Make and fill their components' serialized fields by
 * name through Add and Set. Run turns a command into a click, a slider value, queued input or a
 * wait, then steps frames of FrameTime; Screen prints what is active as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Does the Unity player's part: the project settings (layers), the assets, the four scenes as their scene files would
// set them, the start-up methods, the frames, and a person's typed commands.
public class Game
{
    /// <summary>
    /// Seconds of game time per frame; "wait 1" runs Round(1 / 0.02) = 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// These numbers are the positions of the names in the constructor's layers array, for example
    /// index 6 is "Terrain" and 10 is "Enemy"; Mask turns them into bit masks.
    /// </summary>
    private const int Terrain = 6, ItemLayer = 7, Hand = 8, PlayerLayer = 9, EnemyLayer = 10;

    /// <summary>
    /// Made once in the constructor; BuildLevel places their prefabs in the level and gives the
    /// pistol to the armed enemy.
    /// </summary>
    public readonly ItemSO pistol, shotgun, mug;

    public Game(string dataPath = null)
    {
        // Set only when a path is given, so SaveSystem's gameData.json and keyBindOverrides.json
        // go to that folder.
        if (dataPath != null) Application.persistentDataPath = dataPath;
        Engine.Reset();
        // Copied into the first 11 of the 32 slots of LayerMask.layerNames, so NameToLayer("Item")
        // gives 7, matching ItemLayer.
        string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Terrain", "Item", "Hand", "Player", "Enemy" };
        layers.CopyTo(LayerMask.layerNames, 0);

        // One bullet asset: a Rigidbody root with a 0.05 radius sphere collider, a visual child
        // and particles; both weapons get it as bulletPrefab.
        GameObject bullet = Engine.CreateAsset(() =>
        {
            GameObject root = Make("Bullet");
            root.AddComponent<Rigidbody>();
            Add<SphereCollider>(root, "radius", 0.05f);
            GameObject visual = Make("Visual", root);
            visual.AddComponent<MeshRenderer>();
            Add<Bullet>(root, "destroyParticle", Make("Particles", root).AddComponent<ParticleSystem>(), "bulletVisual", visual.transform);
            return root;
        });
        // WeaponSO defaults burstCount and bulletsPerShot to 1, so only the shotgun changes them,
        // to 2 bursts of 5 bullets each.
        pistol = ItemAsset<Weapon>("Pistol", bullet, new WeaponSO { fireRate = 0.3f, spread = 0.5f, bulletSpeed = 40, maxAmmo = 6, horizontalSpin = 0.1f, verticalSpin = 0.05f, holdPosition = new Vector3(0.4f, 1, 0.3f) });
        shotgun = ItemAsset<Weapon>("Shotgun", bullet, new WeaponSO { fireRate = 1, burstCount = 2, timeBetweenBurstBullets = 0.1f, bulletsPerShot = 5, spread = 4, bulletSpeed = 30, maxAmmo = 20, horizontalSpin = 0.1f, verticalSpin = 0.05f, holdPosition = new Vector3(0.4f, 1, 0.3f) });
        // With no WeaponSO the mug's ItemSO gets isWeapon false and its prefab gets no
        // bulletPrefab.
        mug = ItemAsset<Miscellaneous>("Mug", null, null);

        // Scene names must equal the SceneManager.Scene enum names, since SceneManager loads
        // scenes by scene.ToString().
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        Engine.RegisterScene("LoadingMenu", () => { Make("LoadingMenu").AddComponent<LoadingMenu>(); Text(null, "Loading", "Loading..."); });
        Engine.RegisterScene("Level_1", BuildLevel);
        Engine.RegisterScene("EndOfGameMenu", () =>
        {
            GameObject menu = Make("EndOfGameMenu");
            Add<EndOfGameMenu>(menu, "resultText", Text(menu, "Result", ""), "backToMenuButton", Button(menu, "Back to menu"));
        });

        // Start-up methods are looked for in the assembly that holds InputManager, which is where
        // the game's scripts are.
        Engine.RunStartupMethods(typeof(InputManager).Assembly);
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        // Steps one frame after loading, so the first Screen call sees the main menu after its
        // first frame.
        Frames(1);
    }

    /// <summary>
    /// The ItemSO and its prefab point at each other: the lambda captures itemSO, gives it to the
    /// prefab's Item component, and the finished root's transform becomes itemSO.prefab. T picks
    /// the Item component (Weapon or Miscellaneous).
    /// </summary>
    private ItemSO ItemAsset<T>(string name, GameObject bullet, WeaponSO weaponSO) where T : Item
    {
        ItemSO itemSO = new ItemSO { itemName = name, isWeapon = weaponSO != null, weaponSO = weaponSO };
        itemSO.prefab = Engine.CreateAsset(() =>
        {
            // The root is on the Item layer, and its children made without a layer inherit it, so
            // Mask(ItemLayer) in PlayerInteract and Enemy covers the whole item.
            GameObject root = Make(name, null, 0, 0, 0, ItemLayer);
            root.AddComponent<Rigidbody>();
            GameObject visual = Make("Visual", root);
            Add<BoxCollider>(visual, "size", new Vector3(0.2f, 0.2f, 0.4f));
            visual.AddComponent<MeshRenderer>();
            T item = Add<T>(root, "itemSO", itemSO, "itemVisuals", new[] { visual.transform }, "destructionParticles", Make("Particles", root).AddComponent<ParticleSystem>());
            // Only Weapon has a bulletPrefab field; for other items Set would find no field.
            if (item is Weapon) Set(item, "bulletPrefab", bullet);
            return root;
        }).transform;
        return itemSO;
    }

    /// <summary>
    /// The settings menu is a separate root object; MainMenu and SettingsMenu each receive the
    /// other's transform.
    /// </summary>
    private void BuildMainMenu()
    {
        GameObject mainMenu = Make("MainMenu");
        GameObject settings = Make("SettingsMenu");
        Add<MainMenu>(mainMenu, "playButton", Button(mainMenu, "Play"), "settingsButton", Button(mainMenu, "Settings"), "quitButton", Button(mainMenu, "Quit"), "settingsMenu", settings.transform);
        GameObject keyChangePanel = Make("KeyChangePanel", settings);
        Text(keyChangePanel, "Prompt", "Press a key");
        // Each name must match a field of SettingsMenu exactly, including the capital D in
        // "DefaultsButton".
        Add<SettingsMenu>(settings,
            "forwardButton", Button(settings, "Forward"), "forwardText", Text(settings, "Forward key", ""),
            "backwardButton", Button(settings, "Backward"), "backwardText", Text(settings, "Backward key", ""),
            "leftButton", Button(settings, "Left"), "leftText", Text(settings, "Left key", ""),
            "rightButton", Button(settings, "Right"), "rightText", Text(settings, "Right key", ""),
            "sensitivityXSlider", Make("SensitivityX", settings).AddComponent<Slider>(), "sensitivityYSlider", Make("SensitivityY", settings).AddComponent<Slider>(),
            "backButton", Button(settings, "Back"), "DefaultsButton", Button(settings, "Defaults"),
            "keyChangePanel", keyChangePanel.transform, "mainMenu", mainMenu.transform);
    }

    /// <summary>
    /// The floor's top is at y = 0 (centre at -0.5, height 1), and the wall stands 10 units ahead
    /// along z.
    /// </summary>
    private void BuildLevel()
    {
        Add<BoxCollider>(Make("Floor", null, 0, -0.5f, 0, Terrain), "size", new Vector3(100, 1, 100));
        Add<BoxCollider>(Make("Wall", null, 0, 2, 10, Terrain), "size", new Vector3(30, 4, 1));

        GameObject player = Make("Player", null, 0, 0, 0, PlayerLayer);
        Add<CharacterController>(player, "center", new Vector3(0, 1, 0));
        player.AddComponent<Player>();
        // The camera must stay the player's first child: Screen reads the look angles from
        // GetChild(0).
        GameObject camera = Make("Camera", player, 0, 1.6f, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        // The ground check uses the Terrain layer only, so floor and wall count as ground but
        // items and enemies do not.
        Add<PlayerMovement>(player, "groundCheck", Make("GroundCheck", player).transform, "groundMask", Mask(Terrain));
        // Item container and centre are children of the camera, so a held item moves with the
        // view.
        Add<ItemHolder>(player, "itemContainer", Make("ItemContainer", camera, 0.3f, -0.3f, 0.5f).transform, "itemCenter", Make("ItemCenter", camera, 0, -0.1f, 0.8f).transform);
        Add<PlayerInteract>(player, "cameraTransform", camera.transform, "itemLayer", Mask(ItemLayer), "enemyLayer", Mask(EnemyLayer));

        GameObject hud = Make("HUD");
        // "CrosshaitItem" is spelled as the PlayerHUDManager field is named; Set needs the exact
        // name. The objects are direct children of "HUD", so Screen lists those without text as
        // "HUD: name".
        Add<PlayerHUDManager>(hud, "CrosshaitItem", Make("Item crosshair", hud).transform, "CrosshairHand", Make("Hand crosshair", hud).transform,
            "pickupIcon", Make("Pickup icon", hud).transform, "pickupText", Text(hud, "Pickup text", "Pick up [Left click]").transform,
            "throwText", Text(hud, "Throw text", "Throw [E]").transform, "outOfAmmoText", Text(hud, "Out of ammo text", "Out of ammo!").transform);

        GameObject pause = Make("PauseMenu");
        GameObject panel = Make("Pause panel", pause);
        Text(panel, "Title", "Paused");
        Add<PauseMenu>(pause, "pauseMenu", panel.transform, "continueButton", Button(panel, "Continue"), "restartButton", Button(panel, "Restart"),
            "backToMainMenuButton", Button(panel, "Main menu"), "quitButton", Button(panel, "Quit"));
        Make("TimeManager").AddComponent<TimeManager>();

        // Items start 0.1 above the floor; the pistol and mug lie just in front of the player, the
        // shotgun past the wall at x = -8.
        UnityEngine.Object.Instantiate(pistol.prefab, new Vector3(0, 0.1f, 0.9f), Quaternion.identity);
        UnityEngine.Object.Instantiate(mug.prefab, new Vector3(0, 0.1f, 1.5f), Quaternion.identity);
        UnityEngine.Object.Instantiate(shotgun.prefab, new Vector3(-8, 0.1f, 20), Quaternion.identity);
        Add<LevelManager>(Make("LevelManager"), "player", player.transform, "Enemies", new List<Transform>
        {
            Enemy("Enemy armed", 8, 14, pistol, false), Enemy("Enemy unarmed", -8, 16, null, false), Enemy("Enemy static", 0, 2.5f, null, true)
        });
    }

    /// <summary>
    /// Child order is ItemContainer (0), ItemCenter (1), State (2), Model (3); Screen reads the
    /// Animator from GetChild(3), so a new child made before Model shifts it.
    /// </summary>
    private Transform Enemy(string name, float x, float z, ItemSO itemSO, bool isStatic)
    {
        GameObject enemy = Make(name, null, x, 0, z, EnemyLayer);
        Add<CapsuleCollider>(enemy, "center", new Vector3(0, 1, 0));
        enemy.AddComponent<NavMeshAgent>();
        Add<ItemHolder>(enemy, "itemContainer", Make("ItemContainer", enemy, 0.4f, 1, 0.3f).transform, "itemCenter", Make("ItemCenter", enemy, 0, 1.2f, 0.3f).transform);
        GameObject label = Make("State", enemy, 0, 2.5f, 0);
        // A null itemSO gives an enemy with nothing to hold; isStatic is true only for the enemy
        // at z = 2.5.
        Add<Enemy>(enemy, "isStatic", isStatic, "showStateText", true, "stateTextContainer", label.transform, "stateText", Text(label, name + " state", ""),
            "itemSO", itemSO, "itemLayer", Mask(ItemLayer), "playerLayer", Mask(PlayerLayer));
        enemy.AddComponent<Damageable>();
        GameObject model = Make("Model", enemy);
        model.AddComponent<Animator>();
        Add<EnemyAnimationManager>(model, "enemyTransform", enemy.transform);
        return enemy.transform;
    }

    /// <summary>
    /// For example Mask(7) = 1 &lt;&lt; 7 = 128.
    /// </summary>
    private static LayerMask Mask(int layer) => 1 << layer;

    /// <summary>
    /// A layer of -1 means the parent's layer, or 0 with no parent; x, y and z are local to the
    /// parent.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, int layer = -1)
    {
        GameObject gameObject = new GameObject(name) { layer = layer >= 0 ? layer : parent?.layer ?? 0 };
        gameObject.transform.SetParent(parent?.transform);
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name, string text) => Add<TextMeshProUGUI>(Make(name, parent), "text", text);
    private static Button Button(GameObject parent, string name) => Make(name, parent).AddComponent<Button>();

    // Sets the fields as the scene file would, private [SerializeField] ones included.
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
    {
        T component = gameObject.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    /// <summary>
    /// Walks from the object's type up through its base types, since GetField on a subclass does
    /// not return a base class's private fields. An unknown name lets type reach null after Object,
    /// and the loop then throws NullReferenceException.
    /// </summary>
    private static void Set(object target, string name, object value)
    {
        FieldInfo field = null;
        for (Type type = target.GetType(); field == null; type = type.BaseType) field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        field.SetValue(target, value);
    }

    public void Frames(int count)
    {
        // Stops early once a quit is requested, so "wait" after "quit" runs no frames.
        for (int i = 0; i < count && !Engine.quitRequested; i++) Engine.Frame(FrameTime);
    }

    /// <summary>
    /// For example "w" becomes "&lt;Keyboard&gt;/w", "leftButton" becomes
    /// "&lt;Mouse&gt;/leftButton", and "&lt;Mouse&gt;/delta" stays as it is.
    /// </summary>
    public static string ControlPath(string key) => key.StartsWith("<") ? key : key.EndsWith("Button") ? "<Mouse>/" + key : "<Keyboard>/" + key;

    // One typed command; returns what it prints.
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "click":
                // rest is the whole name after the command, so "click Main menu" finds the object
                // named "Main menu"; the first active match wins.
                Button button = Engine.Objects.FirstOrDefault(o => o.name == rest && o.activeInHierarchy)?.GetComponent<Button>();
                // A missing or non-interactable button returns the message without stepping a
                // frame.
                if (button == null || !button.interactable) return $"No button '{rest}' to click\n";
                button.onClick.Invoke();
                break;
            case "slide":
                // Every word but the last is the slider's name and the last is the value, as in
                // "slide SensitivityX 0.8".
                Slider slider = GameObject.Find(string.Join(" ", words.Skip(1).SkipLast(1)))?.GetComponent<Slider>();
                if (slider == null || !slider.interactable) return $"No slider to slide\n";
                slider.value = Number(words.Last());
                break;
            case "press": InputState.Press(ControlPath(rest)); break;
            case "release": InputState.Release(ControlPath(rest)); break;
            // Needs two numbers; fewer words throw IndexOutOfRangeException. Movements add up
            // until the next frame reads them.
            case "mouse": InputState.MoveMouse(Number(words[1]), Number(words[2])); break;
            // "wait 0.5" runs Round(0.5 / 0.02) = 25 frames.
            case "wait": Frames((int)Math.Round(Number(rest) / FrameTime)); return "";
            case "screen": return Screen();
            case "quit": Application.Quit(); return "";
            default: return $"Unknown command '{words[0]}'\n";
        }
        Frames(1);
        return "";
    }

    /// <summary>
    /// The invariant culture makes "0.8" parse the same in any locale.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // What a person sees: the scene, the visible texts, buttons, sliders and HUD elements, the player, the items and bullets, the enemies.
    public string Screen()
    {
        StringBuilder screen = new StringBuilder($"Scene: {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} (time scale {Time.timeScale}, cursor {Cursor.lockState})\n");
        // Each active object gets at most one line, and the first matching kind wins: text,
        // button, slider, HUD child, player, loose item, bullet, enemy; anything else is left out.
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            // "nothing" when the object has no ItemHolder or holds no item.
            string holding = o.GetComponent<ItemHolder>()?.GetItem() is Item item && item != null ? item.GetItemSO().itemName : "nothing";
            if (o.TryGetComponent(out TextMeshProUGUI text)) screen.AppendLine($"  {o.name}: {text.text}");
            else if (o.TryGetComponent(out Button button)) screen.AppendLine($"  [{o.name}]{(button.interactable ? "" : " (not interactable)")}");
            else if (o.TryGetComponent(out Slider slider)) screen.AppendLine($"  {o.name}: {slider.value:0.00}{(slider.interactable ? "" : " (not interactable)")}");
            else if (o.transform.parent?.gameObject.name == "HUD") screen.AppendLine($"  HUD: {o.name}");
            else if (o.TryGetComponent(out Player _))
            {
                Vector3 look = o.transform.GetChild(0).rotation.eulerAngles;
                // Yaw 359.6 rounds to 360 and prints as 0; pitch above 180 prints as negative, so
                // 350 shows as -10, looking up. The + 0 turns a rounded -0 into 0.
                screen.AppendLine($"  Player at {o.transform.position}, looking {Math.Round(look.y) % 360 + 0} degrees around, {Math.Round(look.x > 180 ? look.x - 360 : look.x) + 0} down, holding {holding}");
            }
            else if (o.TryGetComponent(out Item loose) && !loose.HasItemParent()) screen.AppendLine($"  {o.name} at {o.transform.position}");
            else if (o.TryGetComponent(out Bullet _)) screen.AppendLine($"  Bullet at {o.transform.position}");
            else if (o.TryGetComponent(out Enemy _))
            {
                Animator animator = o.transform.GetChild(3).GetComponent<Animator>();
                screen.AppendLine($"  {o.name} at {o.transform.position}, holding {holding}, animator Walking={animator.GetBool("Walking")} Pistol={animator.GetBool("Pistol")} last trigger {animator.triggers.LastOrDefault() ?? "none"}");
            }
        }
        return screen.ToString();
    }
}
