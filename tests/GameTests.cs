/*
 * Drives the game end to end with xUnit. Each test sends text commands through Program.Execute and
 * then checks public fields on GameManager and on scene components, or reaches private fields
 * through reflection. Objects are looked up by their scene names, such as "Player" or
 * "Room(Clone)", so a test only works if that object is active when it is searched for.
 * GameManager.Instance carries coins, gold, kill counts and the current floor across scene loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Each test plays the example's scenes from MainMenu, seeded, through the example's commands.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test restarts from the menu with the
    /// random seed set to 1. Scenes are registered before Engine.Start so that the named scene can
    /// be resolved.
    /// </summary>
    public GameTests()
    {
        Scenes.Register();
        UnityEngine.Random.InitState(1);
        Engine.Start("MainMenu");
    }

    /// <summary>
    /// Read anew on each access rather than cached, so a test sees whichever instance is current
    /// after a scene load.
    /// </summary>
    private static GameManager Game => GameManager.Instance;

    /// <summary>
    /// Runs the commands in order and fails at the first one whose reply contains "error". A bad
    /// command therefore fails the test instead of being skipped.
    /// </summary>
    private static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.DoesNotContain("error", Program.Execute(command));
        }
    }

    /// <summary>
    /// GameObject.Find returns null for missing or inactive objects, so an absent name throws here
    /// instead of returning a component.
    /// </summary>
    private static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Finds only non-public fields declared on the runtime type, and a missing field throws. The
    /// unboxing cast needs T to be the field's exact type, so reading an int as a float fails.
    /// </summary>
    private static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    private static string Scene => SceneManager.GetActiveScene().name;

    private static PlayerController Player => Find<PlayerController>("Player");

    /// <summary>
    /// Works for both PlayerController and BasicEnemy, so each must declare its own private
    /// currentHealth field.
    /// </summary>
    private static int Health(object target) => Get<int>(target, "currentHealth");

    /// <summary>
    /// Order is unspecified, so callers that index this array only need distinct enemies, not
    /// particular ones.
    /// </summary>
    private static BasicEnemy[] Enemies => UnityEngine.Object.FindObjectsByType<BasicEnemy>(FindObjectsSortMode.None);

    /// <summary>
    /// Unsubscribes after the click so a later quit cannot write into this closure. The result is
    /// true only if quitting fired during the click.
    /// </summary>
    private static bool Quits(string button)
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Play("click " + button);
        Application.quitting -= onQuit;
        return quit;
    }

    /// <summary>
    /// The Vector3 positions convert to Vector2, so z is ignored and only the 2D gap counts.
    /// </summary>
    private static float EnemyDistance() =>
        Vector2.Distance(GameObject.Find("Enemy(Clone)").transform.position, Player.transform.position);

    [Fact]
    public void SoulShopSellsUpgradesForSoulCoins()
    {
        Game.soulCoin = 60;
        // Walking 40 steps left from the entrance reaches the shop door, and the wait lets the
        // shop scene load.
        Play("click Hub", "key A 40", "wait 1");
        Assert.Equal("SoulShop", Scene);
        Assert.Equal("HP (50)", Find<TextMeshProUGUI>("HP").text);
        Assert.False(Find<Button>("Speed").interactable);
        // Speed is not interactable at 60 coins, and clicking it anyway must leave levelSP at 0.
        Play("click Speed");
        Assert.Equal(0, Game.levelSP);
        Play("click HP");
        // Spending 50 of 60 coins leaves 10, and the label then shows the next level's cost of
        // 250.
        Assert.Equal((10, 1), (Game.soulCoin, Game.levelHp));
        Assert.Equal("HP (250)", Find<TextMeshProUGUI>("HP").text);
        Play("click Back");
        Assert.Equal("MainEnterance", Scene);
    }

    [Fact]
    public void ShopItemNeedsGoldThenGivesItsReward()
    {
        Play("click Play", "key A 25", "key W 20");
        Assert.NotNull(GameObject.Find("BaltaPopup"));
        // Console output is captured only around the E press, then restored before asserting on
        // the log.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Play("key E");
        Console.SetOut(console);
        Assert.Contains("Not enough gold!", log.ToString());
        Assert.Equal("Kilic", Find<PlayerController>("Player").weapon);
        Game.gold = 60;
        Play("key E", "wait 1");
        // 60 gold minus the 50-gold price leaves 10, and the axe raises damage to 70 while its
        // pickup object disappears.
        Assert.Equal(10, Game.gold);
        Assert.Equal(("Balta", 70), (Find<PlayerController>("Player").weapon, Find<PlayerController>("Player").damage));
        Assert.Null(GameObject.Find("Balta"));
        // The weapon must survive the floor change and the level reload that follows it.
        Game.NextFloor();
        Play("wait 2");
        Assert.Equal("Balta", Find<PlayerController>("Player").weapon);
    }

    [Fact]
    public void BoughtUpgradesCountInTheNextRun()
    {
        Game.soulCoin = 1000;
        foreach (GameManager.UpgradeType type in new[] { GameManager.UpgradeType.HP, GameManager.UpgradeType.HP,
            GameManager.UpgradeType.DMG, GameManager.UpgradeType.Speed, GameManager.UpgradeType.StarterGold })
        {
            Assert.True(Game.BuyUpgrade(type));
        }
        Play("click Play", "wait 1");
        PlayerController player = Find<PlayerController>("Player");
        // Other tests start a run with 100 health, 20 damage and 5 speed. Two HP levels, one DMG
        // level and one Speed level raise these to 170, 35 and 10, and starter gold gives 200.
        Assert.Equal((170, 170), (Get<int>(player, "maxHealth"), Get<int>(player, "currentHealth")));
        Assert.Equal((10f, 35), (player.speed, player.damage));
        Assert.Equal(200, Game.gold);
    }

    [Fact]
    public void DeathPaysSoulCoinsAndRetryStartsARunWhereEnemiesChase()
    {
        Play("click Play", "wait 1");
        (Game.enemiesKilled, Game.miniBossesKilled, Game.bossesKilled) = (3, 1, 1);
        // Fatal damage ends the run. The counts set above pay 131 soul coins, and run gold and
        // kills are reset.
        Find<PlayerController>("Player").Damage(1000, Vector2.zero, 0f);
        Assert.Equal(131, Game.soulCoin);
        Assert.Equal((0, 0), (Game.enemiesKilled, Game.gold));
        Assert.NotNull(GameObject.Find("Retry"));
        Play("wait 5");
        // The player object is gone a few seconds after death, so Retry must build a new one.
        Assert.Null(GameObject.Find("Player"));
        Play("click Retry", "key D 40", "wait 5");
        float distance = EnemyDistance();
        Play("wait 20");
        Assert.True(EnemyDistance() < distance - 0.5f);
    }

    [Fact]
    public void RoomSpawnsItsEnemiesAndKeepsItsDoorsWhileAnyLives()
    {
        Play("click Play");
        Game.NextFloor();
        Play("wait 1", "key D 40", "wait 1");
        RoomScript room = Find<RoomScript>("Room(Clone)");
        BasicEnemy[] enemies = UnityEngine.Object.FindObjectsByType<BasicEnemy>(FindObjectsSortMode.None);
        // One BasicEnemy per the room's enemyNumber, all carrying the room's floor-2 stats. On
        // floor 1, other tests show 100 health and 10 gold per kill.
        Assert.Equal(room.enemyNumber, enemies.Length);
        Assert.All(enemies, e => Assert.Equal((120, 50, 25), (e.maxHealth, e.damage, e.droppedGold)));
        Play("key D 80", "wait 1");
        GameObject miniBossRoom = GameObject.Find("MiniBossRoom(Clone)");
        Assert.True(miniBossRoom.transform.Find("Doors").gameObject.activeSelf);
        Find<BasicEnemy>("MiniBoss(Clone)").Damage(1000, Vector2.zero, 0f);
        Play("wait 3");
        // The doors only switch off after the mini boss dies, and the room's trigger collider is
        // disabled with them.
        Assert.False(miniBossRoom.transform.Find("Doors").gameObject.activeSelf);
        Assert.False(miniBossRoom.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void MainMenuReloadsQuitsAndPlaysANewRun()
    {
        GameManager gameManager = Game;
        Play("click Menu", "wait 1");
        Assert.Equal("MainMenu", Scene);
        // Going back to the menu keeps the same GameManager, and the menu scene adds no second
        // copy.
        Assert.Same(gameManager, Game);
        Assert.Single(UnityEngine.Object.FindObjectsByType<GameManager>(FindObjectsSortMode.None));
        Assert.True(Quits("Quit"));
        (Game.gold, Game.enemiesKilled, Game.currentFloor) = (5, 3, 4);
        Play("click Play");
        // Play resets gold and kills and restarts at floor 1.
        Assert.Equal(("LevelScene", 0, 0, 1), (Scene, Game.gold, Game.enemiesKilled, Game.currentFloor));
    }

    [Fact]
    public void HubDoorsLeadToTheLevelAndTheShop()
    {
        Play("click Hub", "key D 40");
        Assert.Equal("LevelScene", Scene);
        Game.GoToHub();
        Play("wait 1", "key A 40");
        Assert.Equal("SoulShop", Scene);
    }

    [Fact]
    public void LevelChainsItsRoomsAndGrowsWithTheFloor()
    {
        Play("click Play");
        Game.NextFloor();
        Play("wait 2");
        string[] rooms = { "StartRoom(Clone)", "Room(Clone)", "MiniBossRoom(Clone)", "BossRoom(Clone)" };
        for (int i = 1; i < rooms.Length; i++)
        {
            // Each room's EndPoint sits exactly on the next room's StartPoint, so the rooms form
            // an unbroken chain.
            Assert.Equal(GameObject.Find(rooms[i - 1]).transform.Find("EndPoint").position,
                GameObject.Find(rooms[i]).transform.Find("StartPoint").position);
        }
        Assert.True(Find<RoomScript>("MiniBossRoom(Clone)").isMiniBoss);
        Assert.True(Find<RoomScript>("BossRoom(Clone)").isBoss);
        RoomScript room = Find<RoomScript>("Room(Clone)");
        // After NextFloor the plain room holds 7 or 8 enemies, a range the fixed seed keeps
        // repeatable.
        Assert.InRange(room.enemyNumber, 7, 8);
        Assert.Equal((120, 50, 25), (room.maxHealth, room.damage, room.droppedGold));
    }

    [Fact]
    public void RoomGridJoinsNeighboursButNotAcrossTwoMissingCorners()
    {
        Play("click Play", "wait 1");
        RoomScript room = Find<RoomScript>("Room(Clone)");
        Node Node(int x, int y) => room.nodes.Find(n => n.name == $"Node_{x}_{y}");
        Assert.Equal(30, room.nodes.Count);
        // Cell (3,1) is blocked, so it has no node.
        Assert.Null(Node(3, 1));
        Assert.Equal(new Vector3(4.5f, -1.5f, 0f), Node(0, 0).transform.position);
        // The corner node joins its two orthogonal neighbours and one diagonal.
        Assert.Equal(3, Node(0, 0).connections.Count);
        // The diagonal from (2,1) to (3,2) is kept although corner (3,1) is missing. The one from
        // (3,2) to (4,1) has both shared corners, (3,1) and (4,2), missing per this test's name,
        // so it is left out.
        Assert.Contains(Node(3, 2), Node(2, 1).connections);
        Assert.DoesNotContain(Node(4, 1), Node(3, 2).connections);
    }

    [Fact]
    public void EnemiesChaseThePlayerUntilTheRunIsOver()
    {
        Play("click Play", "key D 40", "wait 5");
        float distance = EnemyDistance();
        Play("wait 20");
        Assert.True(EnemyDistance() < distance - 0.5f);
        // Once gameOver is set, enemies must not move at all, so the distance is compared exactly.
        Game.gameOver = true;
        distance = EnemyDistance();
        Play("wait 20");
        Assert.Equal(distance, EnemyDistance());
    }

    [Fact]
    public void EnemyWithNoPathToThePlayerStaysPut()
    {
        Play("click Play", "wait 1");
        // Without connections no path exists, so every enemy must stay exactly where it stood.
        Find<RoomScript>("Room(Clone)").nodes.ForEach(n => n.connections.Clear());
        Play("key D 45");
        Vector3[] positions = Enemies.Select(e => e.transform.position).ToArray();
        Play("wait 50");
        Assert.Equal(positions, Enemies.Select(e => e.transform.position).ToArray());
    }

    [Fact]
    public void EnemyInRangeHitsThePlayerWithKnockbackAndStun()
    {
        Play("click Play", "key D 45");
        // Only one enemy is left, so the single hit counted below comes from one source.
        foreach (BasicEnemy enemy in Enemies.Skip(1))
        {
            enemy.Damage(1000, Vector2.zero, 0f);
        }
        // Waits up to 300 steps for the first hit; one hit takes 40 of the 100 health.
        for (int i = 0; i < 300 && Health(Player) == 100; i++)
        {
            Play("wait 1");
        }
        Assert.Equal(60, Health(Player));
        // A stun above 0.9 shows the timer was set just now, and nonzero velocity shows knockback.
        Assert.True(Get<float>(Player, "stunTimer") > 0.9f);
        Assert.NotEqual(Vector2.zero, Player.GetComponent<Rigidbody2D>().linearVelocity);
        // Each enemy flips its sprite exactly when it stands left of the player.
        Assert.All(Enemies, e => Assert.Equal(e.transform.position.x < Player.transform.position.x,
            e.GetComponent<SpriteRenderer>().flipX));
    }

    [Fact]
    public void PlayerWalksWithWasdAndFacesTheMouse()
    {
        Play("click Play", "key D 10", "key W 10");
        Assert.True(Player.GetComponent<Animator>().GetBool("isMoving"));
        // Ten steps on D and then ten on W put the player at (1, 1) within three decimals, so each
        // key moves only along its own axis.
        Assert.Equal(1f, Player.transform.position.x, 3);
        Assert.Equal(1f, Player.transform.position.y, 3);
        Play("aim -3 0", "wait 1");
        Assert.False(Player.GetComponent<Animator>().GetBool("isMoving"));
        Assert.True(Player.GetComponent<SpriteRenderer>().flipX);
        Play("aim 3 0", "wait 1");
        Assert.False(Player.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void AttackHitsEnemiesInFrontOnceACooldown()
    {
        Play("click Play", "key D 45", "aim 9 0", "wait 1");
        Vector3 at = Player.transform.position;
        BasicEnemy inFront = Enemies[0];
        BasicEnemy behind = Enemies[1];
        inFront.transform.position = at + new Vector3(1f, 0f, 0f);
        behind.transform.position = at + new Vector3(-1.5f, 0f, 0f);
        Play("attack 1");
        // With the aim to the right, only the enemy in front loses 20 health; the one behind stays
        // at 100.
        Assert.Equal((80, 100), (Health(inFront), Health(behind)));
        Assert.True(Get<float>(inFront, "stunTimer") > 0.9f);
        // Attacks inside the cooldown must not hit again.
        Play("attack 5");
        Assert.Equal(80, Health(inFront));
    }

    [Fact]
    public void KilledEnemiesPayGoldAndTheBossLoadsTheNextFloor()
    {
        Play("click Play", "key D 45");
        Enemies[0].Damage(100, Vector2.zero, 0f);
        // A plain enemy pays 10 gold.
        Assert.Equal((10, 1), (Game.gold, Game.enemiesKilled));
        Player.transform.position = new Vector3(12.5f, 0f, 0f);
        Play("wait 2");
        Find<BasicEnemy>("MiniBoss(Clone)").Damage(1000, Vector2.zero, 0f);
        // The mini boss pays 100 gold, for 110, and it is counted apart from enemiesKilled.
        Assert.Equal((110, 1), (Game.gold, Game.miniBossesKilled));
        Player.transform.position = new Vector3(20.5f, 0f, 0f);
        Play("wait 2");
        GameObject bossRoom = GameObject.Find("BossRoom(Clone)");
        Find<BasicEnemy>("Boss(Clone)").Damage(1000, Vector2.zero, 0f);
        Play("wait 2");
        Assert.Equal((1, 2), (Game.bossesKilled, Game.currentFloor));
        // The boss adds 300 gold, for 410, and enemiesKilled stays 1 because bosses are counted
        // separately.
        Assert.Equal((410, 1), (Game.gold, Game.enemiesKilled));
        // Unity's == reports a destroyed object as null, so the old boss room is gone while a new
        // one exists for floor 2.
        Assert.True(bossRoom == null && GameObject.Find("BossRoom(Clone)") != null);
    }

    [Fact]
    public void AbilitiesWorkOnQOnceEveryThirtySeconds()
    {
        Play("click Play", "key Q", "wait 1");
        // Q does nothing before an ability is set.
        Assert.Equal(5f, Player.speed);
        AbilityManager abilities = Player.GetComponent<AbilityManager>();
        abilities.SetAbility(AbilityManager.AbilityType.Berserk);
        Play("key Q");
        // Berserk raises speed from 5 to 15 and damage from 20 to 70 until it wears off.
        Assert.Equal((15f, 70), (Player.speed, Player.damage));
        Play("wait 500");
        Assert.Equal((5f, 20), (Player.speed, Player.damage));
        abilities.SetAbility(AbilityManager.AbilityType.Heal);
        Play("key Q");
        // Health stays 100 although a later Heal reaches 130, so this press fell inside the
        // cooldown Berserk started.
        Assert.Equal(100, Health(Player));
        Play("wait 1010", "key Q");
        Assert.Equal(130, Health(Player));
        abilities.SetAbility(AbilityManager.AbilityType.Shield);
        Play("wait 1510", "key Q");
        Player.Damage(1000, Vector2.zero, 0f);
        // The shield blocks all 1000 damage, and invincibility ends after the wait.
        Assert.Equal(130, Health(Player));
        Play("wait 100");
        Assert.False(Player.invincible);
    }

    [Fact]
    public void EscapePausesTheGameAndItsButtonsSuitTheScene()
    {
        Play("click Play", "key Escape", "key D 10");
        // With timeScale at 0, held keys no longer move the player.
        Assert.Equal((0f, 0f), (Time.timeScale, Player.transform.position.x));
        Assert.True(Find<Button>("PauseRetry").interactable && Find<Button>("PauseHub").interactable);
        Play("key Escape", "key D 10", "key Escape", "click Resume", "key D 10");
        // Only the two D presses made while unpaused count, one after Escape closed the menu and
        // one after Resume, giving x = 2.
        Assert.Equal(2f, Player.transform.position.x, 3);
        Play("key Escape", "click PauseRetry", "wait 1");
        // Retry reloads the level with the player at x 0 and restores timeScale to 1.
        Assert.Equal(("LevelScene", 0f, 1f), (Scene, Player.transform.position.x, Time.timeScale));
        Play("key Escape", "click PauseHub", "key Escape");
        Assert.Equal("MainEnterance", Scene);
        // In the hub, the pause menu's Retry and Hub buttons are disabled.
        Assert.False(Find<Button>("PauseRetry").interactable || Find<Button>("PauseHub").interactable);
        Assert.True(Quits("PauseQuit"));
        Play("key Escape", "click PauseMenu");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void UpgradesCostMoreEachLevelStopAtTheMaxAndNeedEnoughCoins()
    {
        Game.soulCoin = 99;
        Assert.False(Game.BuyUpgrade(GameManager.UpgradeType.StarterGold));
        Assert.Equal((99, 0), (Game.soulCoin, Game.levelStarter));
        Game.soulCoin = 1000;
        Assert.True(Game.BuyUpgrade(GameManager.UpgradeType.StarterGold));
        Assert.Equal(500, Game.GetNextCost(GameManager.UpgradeType.StarterGold));
        Assert.True(Game.BuyUpgrade(GameManager.UpgradeType.StarterGold));
        Assert.Equal(-1, Game.GetNextCost(GameManager.UpgradeType.StarterGold));
        Assert.False(Game.BuyUpgrade(GameManager.UpgradeType.StarterGold));
        // The first level costs 100 and the second 500, so 1000 − 100 − 500 leaves 400. A third
        // level returns −1 and cannot be bought.
        Assert.Equal((400, 2), (Game.soulCoin, Game.levelStarter));
    }

    [Fact]
    public void SoulCoinsDoubleFromFloorEleven()
    {
        // The same kill counts pay 127 coins on floor 10 and double to 254 on floor 11.
        foreach ((int floor, int coins) in new[] { (10, 127), (11, 254) })
        {
            // Coins are reset on each pass so that each pass reads only its own payout.
            Game.soulCoin = 0;
            (Game.currentFloor, Game.enemiesKilled, Game.miniBossesKilled, Game.bossesKilled) = (floor, 1, 1, 1);
            Game.EndRun();
            Assert.Equal(coins, Game.soulCoin);
        }
    }
}
