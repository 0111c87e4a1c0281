using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Each test plays the example's scenes from MainMenu, seeded, through the example's commands.
public class GameTests
{
    public GameTests()
    {
        Scenes.Register();
        UnityEngine.Random.InitState(1);
        Engine.Start("MainMenu");
    }

    private static GameManager Game => GameManager.Instance;

    private static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.DoesNotContain("error", Program.Execute(command));
        }
    }

    private static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    private static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    private static string Scene => SceneManager.GetActiveScene().name;

    private static float EnemyDistance() =>
        Vector2.Distance(GameObject.Find("Enemy(Clone)").transform.position, GameObject.Find("Player").transform.position);

    [Fact]
    public void SoulShopSellsUpgradesForSoulCoins()
    {
        Game.soulCoin = 60;
        Play("click Hub", "key A 40", "wait 1");
        Assert.Equal("SoulShop", Scene);
        Assert.Equal("HP (50)", Find<TextMeshProUGUI>("HP").text);
        Assert.False(Find<Button>("Speed").interactable);
        Play("click Speed");
        Assert.Equal(0, Game.levelSP);
        Play("click HP");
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
        var log = new StringWriter();
        Console.SetOut(log);
        Play("key E");
        Assert.Contains("Not enough gold!", log.ToString());
        Assert.Equal("Kilic", Find<PlayerController>("Player").weapon);
        Game.gold = 60;
        Play("key E", "wait 1");
        Assert.Equal(10, Game.gold);
        Assert.Equal(("Balta", 70), (Find<PlayerController>("Player").weapon, Find<PlayerController>("Player").damage));
        Assert.Null(GameObject.Find("Balta"));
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
        Assert.Equal((170, 170), (Get<int>(player, "maxHealth"), Get<int>(player, "currentHealth")));
        Assert.Equal((10f, 35), (player.speed, player.damage));
        Assert.Equal(200, Game.gold);
    }

    [Fact]
    public void DeathPaysSoulCoinsAndRetryStartsARunWhereEnemiesChase()
    {
        Play("click Play", "wait 1");
        (Game.enemiesKilled, Game.miniBossesKilled, Game.bossesKilled) = (3, 1, 1);
        Find<PlayerController>("Player").Damage(1000, Vector2.zero, 0f);
        Assert.Equal(131, Game.soulCoin);
        Assert.Equal((0, 0), (Game.enemiesKilled, Game.gold));
        Assert.NotNull(GameObject.Find("Retry"));
        Play("wait 5");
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
        Assert.Equal(room.enemyNumber, enemies.Length);
        Assert.All(enemies, e => Assert.Equal((120, 50, 25), (e.maxHealth, e.damage, e.droppedGold)));
        Play("key D 80", "wait 1");
        GameObject miniBossRoom = GameObject.Find("MiniBossRoom(Clone)");
        Assert.True(miniBossRoom.transform.Find("Doors").gameObject.activeSelf);
        Find<BasicEnemy>("MiniBoss(Clone)").Damage(1000, Vector2.zero, 0f);
        Play("wait 3");
        Assert.False(miniBossRoom.transform.Find("Doors").gameObject.activeSelf);
        Assert.False(miniBossRoom.GetComponent<BoxCollider2D>().enabled);
    }
}
