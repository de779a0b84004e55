// The scene that the Unity editor would hold, built with the game's own classes and their fields set as the editor sets them.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public Camera camera;
    public NetworkHandler handler;
    public GameObject landingPage;
    public PlayerNameInput nameInput;
    public TMP_InputField nameField, addressField;
    public MainMenu mainMenu;
    public JoinLobbyMenu joinMenu;
    public Button joinButton;
    public ItemSpawner spawner;
    public UIManager ui;

    public Scene()
    {
        Engine.Clear();
        camera = Make("Main Camera").AddComponent<Camera>();
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<SmoothCamera2D>();

        var player = Make("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>().drag = 1;
        player.AddComponent<BoxCollider2D>();
        var data = player.AddComponent<PlayerData>();
        data.Spriterenderer = data.SurroundLight = player.AddComponent<SpriteRenderer>();
        data.nameTagText = Make("NameTag", player.transform).AddComponent<Text>();
        data.nameTagOffset = 1;
        var healthBar = new GameObject("HealthBar");
        data.healthBarTransform = healthBar.AddComponent<RectTransform>();
        healthBar.transform.parent = player.transform;
        data.healthBarImg = healthBar.AddComponent<RawImage>();
        data.healthBarOffset = 0.8f;
        player.AddComponent<PlayerMovement>();
        var attack = player.AddComponent<PlayerAttack>();
        attack.Spawnpoint = Make("ShotSpawn", player.transform, 0, 1).transform;
        attack.laserSpawnpoint = Make("LaserSpawn", player.transform, 0, 0.4f).transform;
        attack.AttackDelay = 0.5f;
        var shot = Projectile("Shot", new Vector2(0.3f, 0.3f), false);
        shot.gameObject.tag = "Shot1";
        shot.gameObject.AddComponent<Rigidbody2D>().drag = 0.5f;
        var beam = Projectile("Beam", new Vector2(0.2f, 1), true);
        beam.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
        beam.Damage = 2;
        beam.Livetime = 1;
        var wave = Projectile("Wave", new Vector2(1, 0.3f), true);
        wave.gameObject.AddComponent<Rigidbody2D>();
        wave.Damage = 30;
        wave.Livetime = 1;
        attack.attacks = new[]
        {
            new Attack { Knockback = 100, Bullet = shot.gameObject, BulletForce = 1000 },
            new Attack { Bullet = beam.gameObject, Duration = 1 },
            new Attack { Knockback = 200, Bullet = wave.gameObject, BulletForce = 600, Duration = 0.5f },
        };
        player.AddComponent<ScoreboardUpdater>().ScoreboardText = Make("Scoreboard", player.transform).AddComponent<Text>();
        var console = player.AddComponent<DebugConsole>();
        console.debugConsole = Make("DebugConsole", player.transform);
        console.debugConsole.SetActive(false);
        console.debugConsoleLog = Make("Log", console.debugConsole.transform).AddComponent<Text>();

        var heal = Make("Heal");
        heal.tag = "Item";
        heal.AddComponent<BoxCollider2D>().isTrigger = true;
        heal.AddComponent<Item>().ValueStrenthInt = 25;
        Resources.Add("SpawnablePrefabs", player, shot.gameObject, beam.gameObject, wave.gameObject, heal);

        handler = Make("NetworkManager").AddComponent<NetworkHandler>();
        handler.playerPrefab = player;

        landingPage = Make("LandingPage");
        nameInput = Make("NameInput", landingPage.transform).AddComponent<PlayerNameInput>();
        nameField = nameInput.gameObject.AddComponent<TMP_InputField>();
        Set(nameInput, ("nameInputField", nameField));
        mainMenu = Make("MainMenu", landingPage.transform).AddComponent<MainMenu>();
        Set(mainMenu, ("networkHandler", handler), ("landingPagePanel", landingPage));
        joinMenu = Make("JoinMenu", landingPage.transform).AddComponent<JoinLobbyMenu>();
        addressField = joinMenu.gameObject.AddComponent<TMP_InputField>();
        joinButton = joinMenu.gameObject.AddComponent<Button>();
        Set(joinMenu, ("networkHandler", handler), ("landingPagePanel", landingPage), ("ipAddtressInputField", addressField), ("joinButton", joinButton));

        foreach (var (x, y) in new[] { (-6f, -3f), (6f, -3f), (0f, 4f) })
            Make("Spawnpoint", null, x, y).tag = "Spawnpoint";
        foreach (var (x, y, width, height) in new[] { (0f, 10f, 21f, 1f), (0f, -10f, 21f, 1f), (10f, 0f, 1f, 21f), (-10f, 0f, 1f, 21f) })
        {
            var wall = Make("Wall", null, x, y);
            wall.layer = LayerMask.NameToLayer("Wall");
            wall.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        }

        spawner = Make("ItemSpawner", null, 0, -6).AddComponent<ItemSpawner>();
        spawner.spawnableItems = new[] { heal };
        spawner.MaxItems = 1;

        ui = Make("HUD").AddComponent<UIManager>();
        ui.ManaBar = Make("ManaBar", ui.transform).transform;
        ui.Cords = Make("Cords", ui.transform).AddComponent<Text>();
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent;
        obj.transform.localPosition = new Vector3(x, y);
        return obj;
    }

    static Shoot Projectile(string name, Vector2 size, bool trigger)
    {
        var obj = Make(name);
        var box = obj.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
        var shoot = obj.AddComponent<Shoot>();
        shoot.Light = obj.AddComponent<SpriteRenderer>();
        return shoot;
    }

    // The private [SerializeField] fields, as the editor sets them.
    static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
