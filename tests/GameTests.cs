// One short test a job of the game, each through example/'s scene and the engine stand-in's frame loop and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Mirror;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for every test, so the constructor resets the static state that
/// tests change (scoreboard arrays, item count, the handler singleton, input axes, batch mode)
/// before it builds a fresh scene.
/// </summary>
public class GameTests : IDisposable
{
    Scene scene;
    readonly List<TcpClient> clients = new List<TcpClient>();

    public GameTests()
    {
        // Points the config home at a new empty temporary folder, so each test starts with nothing
        // saved there.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        ScoreboardUpdater.Players = new string[0];
        ScoreboardUpdater.Scores = new int[0];
        ItemSpawner.totalItems = 0;
        NetworkHandler.inst = null;
        UIManager.PAtt = null;
        Input.axes.Clear();
        Application.isBatchMode = false;
        scene = new Scene();
        // Runs one frame so the new scene is live before the test acts on it.
        Frames(1);
    }

    public void Dispose()
    {
        // Leave stops the host, as the last test checks, so the next test can listen again; the
        // raw loopback clients are closed as well.
        scene.ui.Leave();
        clients.ForEach(c => c.Close());
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    // Frames until the network has answered, or two seconds.
    static void FramesUntil(Func<bool> done)
    {
        // On timeout this returns quietly, so the assertion after it reports the failure.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Engine.Frame();
            Thread.Sleep(2);
        }
    }

    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Sums the x and y differences and ignores z, so (0, 0) and (0.3, -0.4) are 0.7 apart.
    /// </summary>
    static float Gap(Vector3 a, Vector3 b) => Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
    static bool Near(Vector3 a, Vector3 b) => Gap(a, b) < 0.01f;
    /// <summary>
    /// True when any object tagged Spawnpoint is within 0.01 of the transform.
    /// </summary>
    static bool AtSpawnpoint(Transform t) => GameObject.FindGameObjectsWithTag("Spawnpoint").Any(s => Near(s.transform.position, t.position));

    PlayerData Host(string name)
    {
        scene.nameField.text = name;
        // The name is saved before hosting, so the player that is spawned picks it up.
        scene.nameInput.SavePlayerName();
        scene.mainMenu.HostLobby();
        Frames(2);
        // Two frames give the server time to spawn the local player, and Single fails unless
        // exactly one player exists.
        return All<PlayerData>().Single();
    }

    // Another process's player, made by the server for a real connection on loopback.
    PlayerData Remote(Vector3 position)
    {
        // The client is kept in the list so Dispose closes its socket; the test only needs the
        // server to accept it and make a player.
        clients.Add(new TcpClient("127.0.0.1", 7777));
        Frames(2);
        // Takes the last PlayerData found as the one just made for this connection.
        var remote = All<PlayerData>().Last();
        remote.transform.position = position;
        return remote;
    }

    /// <summary>
    /// An empty name becomes DEBUG on the ship and Debug on the scoreboard, and the name field of
    /// the next scene shows exactly what was typed, so an empty entry stays empty.
    /// </summary>
    [Theory]
    [InlineData("Ada", "Ada", "Ada: 0\n")]
    [InlineData("", "DEBUG", "Debug: 0\n")]
    public void ConfirmedNameIsSavedAndShownOnTheShipAndScoreboard(string typed, string name, string scoreboard)
    {
        var player = Host(typed);
        Frames(110);
        Assert.Equal(name, player.nameTagText.text);
        Assert.Equal(scoreboard, player.GetComponent<ScoreboardUpdater>().ScoreboardText.text);
        var next = new Scene();
        Frames(1);
        Assert.Equal(typed, next.nameField.text);
    }

    [Fact]
    public void HostHidesTheLandingPageSpawnsTheLocalPlayerAtASpawnpointAndTheCameraGlidesToIt()
    {
        var player = Host("Ada");
        Assert.False(scene.landingPage.activeSelf);
        Assert.True(player.isLocalPlayer && AtSpawnpoint(player.transform));
        float start = Gap(scene.camera.transform.position, player.transform.position);
        // After five frames the camera must be closer than at the start but still at least 0.1
        // away, which means it glides rather than jumps.
        Frames(5);
        Assert.InRange(Gap(scene.camera.transform.position, player.transform.position), 0.1f, start - 0.1f);
        Frames(100);
        Assert.True(Gap(scene.camera.transform.position, player.transform.position) < 0.05f);
    }

    [Fact]
    public void JoinSavesTheAddressGivesTheButtonBackOnFailureAndHidesTheMenuOnceConnected()
    {
        // The address field starts at loopback; it is changed to localhost so the test can check
        // afterwards that the new value was saved.
        Assert.Equal("127.0.0.1", scene.addressField.text);
        scene.addressField.text = "localhost";
        scene.joinMenu.JoinLobby();
        // The button is disabled while a connection attempt runs, and nothing listens yet, so the
        // attempt fails and the button comes back with the landing page still shown.
        Assert.False(scene.joinButton.interactable);
        FramesUntil(() => scene.joinButton.interactable);
        Assert.True(scene.joinButton.interactable && scene.landingPage.activeSelf);
        // With a server now started in the same process, the second attempt succeeds and hides the
        // landing page.
        scene.handler.StartServer();
        scene.joinMenu.JoinLobby();
        FramesUntil(() => !scene.landingPage.activeSelf);
        Assert.False(scene.landingPage.activeSelf);
        var next = new Scene();
        Frames(1);
        Assert.Equal("localhost", next.addressField.text);
    }

    [Fact]
    public void DedicatedServerGivesEachClientAPlayerUpToMaxConnections()
    {
        Application.isBatchMode = true;
        // The handler singleton is cleared again because the constructor's scene has already set
        // it, and a batch-mode scene has to build its own dedicated server.
        NetworkHandler.inst = null;
        scene = new Scene();
        Frames(1);
        for (int i = 0; i < 5; i++) clients.Add(new TcpClient("127.0.0.1", 7777));
        Frames(2);
        // Of the five connections only four get a player at a spawnpoint, and none of them is
        // local because a dedicated server has no player of its own.
        Assert.Equal(4, All<PlayerData>().Count(p => AtSpawnpoint(p.transform) && !p.isLocalPlayer));
        Socket refused = clients[4].Client;
        // A socket that becomes readable with nothing to read has been closed by the server, which
        // shows that the fifth client was turned away.
        Assert.True(refused.Poll(1000000, SelectMode.SelectRead) && refused.Available == 0);
        clients[0].Close();
        // Closing one accepted client removes its player, leaving three.
        FramesUntil(() => All<PlayerData>().Length == 3);
        Assert.Equal(3, All<PlayerData>().Length);
    }

    [Fact]
    public void KeysAndMouseTurnTheShipAndItsNameTagFollows()
    {
        var player = Host("Ada");
        // The camera is stopped so that the screen point computed below still matches when the
        // frame runs.
        scene.camera.GetComponent<SmoothCamera2D>().enabled = false;
        Input.axes["Horizontal"] = -1;
        Input.axes["Vertical"] = 1;
        Frames(1);
        // Left plus up turns the ship to face the normalized diagonal (-0.7071, 0.7071).
        Assert.True(Near(player.transform.up, new Vector3(-0.7071f, 0.7071f)));
        Input.axes["Horizontal"] = 0;
        // The mouse is placed 100 pixels below the ship on screen, and with no horizontal key held
        // the ship turns to face it, straight down.
        Input.mousePosition = scene.camera.WorldToScreenPoint(player.transform.position) - new Vector3(0, 100);
        Frames(1);
        Assert.True(Near(player.transform.up, new Vector3(0, -1)));
        // The name tag sits at the screen point of the ship's position raised by nameTagOffset.
        Assert.True(Near(player.nameTagText.transform.position, scene.camera.WorldToScreenPoint(player.transform.position + new Vector3(0, player.nameTagOffset))));
    }

    [Theory]
    [InlineData("Fire1", AttackMode.Shot, true)]
    [InlineData("Fire2", AttackMode.Beam, false)]
    [InlineData("Fire3", AttackMode.Wave, true)]
    public void EachFireButtonLaunchesItsProjectileOncePerCooldown(string button, AttackMode mode, bool recoil)
    {
        var player = Host("Ada");
        var attack = player.GetComponent<PlayerAttack>();
        Input.axes[button] = 1;
        Frames(2);
        var first = All<Shoot>().Single();
        // The projectile carries the chosen mode, the author's name and the player's color.
        Assert.Equal((mode, "Ada", player.color), (first.Mode, first.Author, first.GetComponent<SpriteRenderer>().color));
        // Shot and Wave push the ship downward as recoil; Beam leaves its y velocity at zero.
        Assert.Equal(recoil, player.GetComponent<Rigidbody2D>().velocity.y < 0);
        // The mana bar's x scale is the remaining cooldown divided by MaxAttackDelay, compared to
        // three decimals.
        Assert.Equal((attack.NextAttack - Time.time) / scene.ui.MaxAttackDelay, scene.ui.ManaBar.localScale.x, 3);
        // While the button stays held, no second projectile may appear before NextAttack, and one
        // must appear on the frame after it.
        for (float next = attack.NextAttack; Time.time < next;)
        {
            Assert.DoesNotContain(All<Shoot>(), s => s != first);
            Frames(1);
        }
        Frames(1);
        Assert.Contains(All<Shoot>(), s => s != first);
    }

    [Fact]
    public void ShotHurtsOthersPushesItsAuthorLateCancelsShotsAndVanishesWhenSlow()
    {
        var player = Host("Ada");
        var attack = player.GetComponent<PlayerAttack>();
        // Bob's shot, fired two units below Ada, costs her 17 HP within five frames and disappears
        // on impact.
        Remote(player.transform.position - new Vector3(0, 2)).GetComponent<PlayerAttack>().CmdShootShot1("Bob", default);
        Frames(5);
        Assert.Equal(83, player.HP);
        Assert.Empty(All<Shoot>());
        var body = player.GetComponent<Rigidbody2D>();
        body.velocity = Vector2.zero;
        attack.CmdShootShot1("Ada", default);
        Frames(1);
        var shot = All<Shoot>().Single();
        shot.transform.position = player.transform.position;
        Frames(1);
        // A fresh own shot placed on its author does not push it on the first frame.
        Assert.Equal(0, body.velocity.y);
        Frames(5);
        shot.transform.position = player.transform.position;
        Frames(1);
        // Five frames later the same shot does push its author down, yet deals no damage to it.
        Assert.True(body.velocity.y < 0 && player.HP == 83);
        attack.CmdShootShot1("Ada", default);
        attack.CmdShootShot1("Ada", default);
        Frames(1);
        // Two more shots fired while this one is still flying leave only the existing shot.
        Assert.Equal(shot, All<Shoot>().Single());
        // A stopped shot disappears on the next frame.
        shot.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Frames(1);
        Assert.Empty(All<Shoot>());
    }

    [Fact]
    public void BeamFollowsItsAuthorEndsAtTheWallAndHurtsUntilItsLivetime()
    {
        var player = Host("Ada");
        var bob = Remote(new Vector3(0, 3));
        player.transform.position = new Vector3(0, 6);
        bob.GetComponent<PlayerAttack>().CmdShootShot2("Bob", default, bob.transform);
        Frames(2);
        var beam = All<Shoot>().Single();
        // Beam length is checked to lie between 6.05 and 6.15.
        Assert.InRange(beam.transform.localScale.y, 6.05f, 6.15f);
        Frames(20);
        // Twenty frames of beam cost between 4 and 10 HP.
        Assert.InRange(player.HP, 90, 96);
        bob.transform.position = new Vector3(1, 3);
        // This is checked without running a frame, so the beam follows its author's transform at
        // once.
        Assert.Equal(1, beam.transform.position.x, 3);
        Frames(30);
        Assert.Empty(All<Shoot>());
    }

    [Fact]
    public void WaveHurtsLessWithAgeAndEndsAfterItsLivetime()
    {
        var player = Host("Ada");
        var wave = Remote(new Vector3(0, -5)).GetComponent<PlayerAttack>();
        // Resets HP, parks Ada away from the wave, fires, waits the given number of frames, moves
        // her onto the last Shoot found, and returns the damage taken in one frame.
        int Hit(int age)
        {
            player.HP = 100;
            player.transform.position = new Vector3(-8, 8);
            wave.CmdShootShot3("Bob", default);
            Frames(age);
            player.transform.position = All<Shoot>().Last().transform.position;
            Frames(1);
            return 100 - player.HP;
        }
        int young = Hit(2), old = Hit(30);
        // An older wave must still hurt, but by at least one point less than a young one.
        Assert.InRange(old, 1, young - 1);
        Frames(50);
        Assert.Empty(All<Shoot>());
    }

    [Fact]
    public void DeathRespawnsWithFullHpAndScoresTheKillerAndHealingStopsAtMaxHp()
    {
        var player = Host("Ada");
        Remote(new Vector3(0, 0)).GetComponent<ScoreboardUpdater>().CmdAddToDict("Bob");
        // 30 damage with force (50, 0) leaves 70 HP, a push toward +x and a health bar scaled to
        // 0.7.
        player.Damage(30, new Vector2(50, 0), "Bob");
        Frames(1);
        Assert.Equal(70, player.HP);
        Assert.True(player.GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.Equal(0.7f, player.healthBarTransform.localScale.x, 3);
        Assert.Equal(player.color, player.Spriterenderer.material.color);
        // Negative damage heals: 70 + 50 is capped at 100.
        player.Damage(-50, Vector2.zero, "Heal");
        Assert.Equal(100, player.HP);
        player.transform.position = new Vector3(1, 1);
        // A lethal hit respawns Ada at a spawnpoint with full HP and leaves the static Scores
        // array holding only Bob's 1.
        player.Damage(100, Vector2.zero, "Bob");
        Assert.True(player.HP == 100 && AtSpawnpoint(player.transform));
        Assert.Equal(new[] { 1 }, ScoreboardUpdater.Scores);
    }

    [Fact]
    public void ScoreboardListsEachNameWithItsScore()
    {
        var board = Host("Ada").GetComponent<ScoreboardUpdater>();
        board.CmdAddToDict("Bob");
        board.CmdAddScore("Bob");
        Frames(110);
        Assert.Equal("Bob: 1\nAda: 0\n", board.ScoreboardText.text);
        // Adding Bob again resets his score to 0 instead of adding a second line for him.
        board.CmdAddToDict("Bob");
        Frames(30);
        Assert.Equal("Bob: 0\nAda: 0\n", board.ScoreboardText.text);
    }

    [Fact]
    public void ItemAppearsAfterSpawnrateHealsThePlayerAndItemsThatTouchVanish()
    {
        var player = Host("Ada");
        // No item exists after 295 frames, but one exists ten frames later.
        Frames(295);
        Assert.Empty(All<Item>());
        Frames(10);
        player.Damage(50, Vector2.zero, "Bob");
        // Touching the item heals 25 of the 50 HP lost and uses the item up.
        player.transform.position = All<Item>().Single().transform.position;
        Frames(2);
        Assert.Equal(75, player.HP);
        Assert.Empty(All<Item>());
        // Two items spawned together touch each other and both vanish within two frames.
        scene.spawner.Spawn(scene.spawner.spawnableItems[0]);
        scene.spawner.Spawn(scene.spawner.spawnableItems[0]);
        Frames(2);
        Assert.Empty(All<Item>());
    }

    [Fact]
    public void F3OpensTheConsoleThatStopsAimingAndAttackingAndAnswersCommands()
    {
        var player = Host("Ada");
        var console = player.GetComponent<DebugConsole>();
        Input.keysDown.Add(KeyCode.F3);
        Frames(1);
        // Fire1 is held while the console is open, yet no shot appears because attacking is
        // switched off.
        Input.axes["Fire1"] = 1;
        Frames(1);
        Assert.True(console.debugConsole.activeSelf);
        Assert.False(player.GetComponent<PlayerAttack>().enabled || player.GetComponent<PlayerMovement>().enabled);
        Assert.Empty(All<Shoot>());
        console.OnCommandSend("tp 3 4");
        Assert.True(Near(player.transform.position, new Vector3(3, 4)));
        // These run in order: a teleport with a bad coordinate, a heal, a kill that respawns Ada
        // at a spawnpoint, and an unknown command.
        foreach (var command in new[] { "tp x 4", "heal", "kill", "fly" }) console.OnCommandSend(command);
        Assert.True(AtSpawnpoint(player.transform));
        // The log lists the newest answer first.
        Assert.Equal("fly ->   Kommando wurde nicht gefunden\nkill ->   Kill Erfolgreich\nheal ->   Heilen Erfolgreich\n" +
            "Fehler beim Teleportieren\ntp ->   Teleport Erfolgreich\n", console.debugConsoleLog.text);
        Input.keysDown.Add(KeyCode.F3);
        Frames(1);
        Assert.True(!console.debugConsole.activeSelf && player.GetComponent<PlayerAttack>().enabled && player.GetComponent<PlayerMovement>().enabled);
    }

    [Fact]
    public void HudShowsRoundedCoordinatesAndLeaveStopsTheHost()
    {
        var player = Host("Ada");
        player.transform.position = new Vector3(2.6f, -3.2f);
        Frames(1);
        // Coordinates are rounded, so (2.6, -3.2) is shown as 3 / -3.
        Assert.Equal("3 / -3", scene.ui.Cords.text);
        scene.ui.Leave();
        Frames(1);
        Assert.False(NetworkServer.active || All<PlayerData>().Any());
    }
}
