/*
 * Holds one game-state object that persists across scene loads. It keeps run counters (floor,
 * kills, gold), permanent upgrades bought with soul coins, and the current weapon. Each upgrade
 * type maps to a bonus array, a cost array and a level field. Level n means the first n bonuses
 * are owned and costs[n] is the next price, and the length of the bonus array is the maximum
 * level. Every scene load clears gameOver and passes this object to a RoomManager. EndRun turns
 * kills into soul coins and resets the run, while StartNewRun and NextFloor reload the level
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public enum UpgradeType
    {
        HP,
        DMG,
        Speed,
        StarterGold
    }

    [Header("Upgrades")]

    public int[] bonusHP = { 20, 50, 100 };
    public int[] hpCost = { 50, 250, 500 };

    public int[] bonusDMG = { 15, 30, 80 };
    public int[] dmgCost = { 50, 200, 600 };

    public int[] bonusSP = { 5, 5, 5 };
    public int[] speedCost = { 100, 200, 300 };

    public int[] starterGOLD = { 200, 500 };
    public int[] starterCost = { 100, 500 };
    
    [Header("Run Data")]
    public int currentFloor;
    public int enemiesKilled;
    public int miniBossesKilled;
    public int bossesKilled;
    public int gold;
    public bool gameOver;

    [Header("Meta Data")]
    public int soulCoin;
    public int levelHp;
    public int levelDMG;
    public int levelSP;
    public int levelStarter;

    [Header("Weapon")]
    public string weapon;

    public int damage;
    public float attackCooldown;
    public float attackRange;

    public static GameManager Instance;

    private void Awake()
    {
        // A GameManager that arrives with a later scene destroys itself, so the first instance and
        // its counters survive.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so that a disabled or destroyed manager leaves no
        // handler behind.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        gameOver = false;
        // Her yeni sahne geldiğinde RoomManager'ı bul ve init et
        RoomManager rm = FindAnyObjectByType<RoomManager>();
        if (rm != null)
        {
            rm.InitFromGameManager(this);
        }
    }

    //--------------------- BUTTONS ---------------------

    public bool BuyUpgrade(UpgradeType type)
    {
        // CanAfford also rejects maxed types, so the GetCost call below never indexes past the
        // cost array.
        if (!CanAfford(type)) return false;

        int lvl = GetLevel(type);
        int cost = GetCost(type, lvl);

        soulCoin -= cost;
        SetLevel(type, lvl + 1);

        return true;
    }

    public bool CanAfford(UpgradeType type)
    {
        int lvl = GetLevel(type);
        if (lvl >= GetMaxLevel(type)) return false;

        int cost = GetCost(type, lvl);
        return soulCoin >= cost;
    }

    public int GetNextCost(UpgradeType type)
    {
        int lvl = GetLevel(type);
        // Returns -1 as a "fully upgraded" marker instead of a price.
        if (lvl >= GetMaxLevel(type)) return -1;

        return GetCost(type, lvl);
    }

    public int GetBonus(UpgradeType type)
    {
        int[] bonuses = type switch
        {
            UpgradeType.HP => bonusHP,
            UpgradeType.DMG => bonusDMG,
            UpgradeType.Speed => bonusSP,
            UpgradeType.StarterGold => starterGOLD,
            _ => new int[0]
        };

        int bonus = 0;
        // Sums the first level entries; for example, levelDMG 2 gives 15+30=45. An unknown type
        // reads level 0, so the loop never touches the empty array.
        for (int i = 0; i < GetLevel(type); i++)
        {
            bonus += bonuses[i];
        }
        return bonus;
    }

    private int GetLevel(UpgradeType type)
    {
        return type switch
        {
            UpgradeType.HP => levelHp,
            UpgradeType.DMG => levelDMG,
            UpgradeType.Speed => levelSP,
            UpgradeType.StarterGold => levelStarter,
            _ => 0
        };
    }

    private void SetLevel(UpgradeType type, int value)
    {
        switch (type)
        {
            case UpgradeType.HP:
                levelHp = value;
                break;
            case UpgradeType.DMG:
                levelDMG = value;
                break;
            case UpgradeType.Speed:
                levelSP = value;
                break;
            case UpgradeType.StarterGold:
                levelStarter = value;
                break;
        }
    }

    private int GetCost(UpgradeType type, int level)
    {
        return type switch
        {
            UpgradeType.HP => hpCost[level],
            UpgradeType.DMG => dmgCost[level],
            UpgradeType.Speed => speedCost[level],
            UpgradeType.StarterGold => starterCost[level],
            _ => int.MaxValue
        };
    }

    private int GetMaxLevel(UpgradeType type)
    {
        return type switch
        {
            UpgradeType.HP => bonusHP.Length,
            UpgradeType.DMG => bonusDMG.Length,
            UpgradeType.Speed => bonusSP.Length,
            UpgradeType.StarterGold => starterGOLD.Length,
            _ => 0
        };
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void GoToHub()
    {
        SceneManager.LoadScene("MainEnterance");
    }

    public void GoToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void StartNewRun()
    {
        ResetStats();
        SceneManager.LoadScene("LevelScene");
    }

    public void NextFloor()
    {
        currentFloor += 1;
        SceneManager.LoadScene("LevelScene");
    }

    public void EndRun()
    {
        gameOver = true;

        // For example, 10 enemies, 1 mini-boss and 0 bosses give 20+25=45; on floor 11 the
        // multiplier is 1+10/10=2, which adds 90 soul coins.
        int earnedSoulCoins = enemiesKilled * 2 + miniBossesKilled * 25 + bossesKilled * 100;

        // integer division makes floors 1–10 identical and jumps at 11, 21, 31…
        soulCoin += earnedSoulCoins * (1 + (currentFloor - 1) / 10);
        Debug.Log("You died but earned " + earnedSoulCoins + " soul coins but lost " + gold + " gold");

        // Gold is replaced by the starter bonus here. gameOver stays true until the next scene
        // load clears it.
        ResetStats();
    }

    private void ResetStats()
    {
        currentFloor = 1;
        // Starting gold is the summed StarterGold bonus; for example, levelStarter 1 gives 200 and
        // levelStarter 2 gives 700.
        gold = GetBonus(UpgradeType.StarterGold);
        enemiesKilled = 0;
        miniBossesKilled = 0;
        bossesKilled = 0;
        weapon = "Kilic";
    }

    public void GetWeapon(PlayerController player, string name)
    {
        // An unrecognised name changes neither the player nor the stored weapon.
        switch (name)
        {
            case "Kilic":
                SetWeapon(player, name, 20, 0.3f, 1f);
                break;
            case "Mizrak":
                SetWeapon(player, name, 50, 0.6f, 2.5f);
                break;
            case "Balta":
                SetWeapon(player, name, 70, 0.6f, 1.5f);
                break;
        }
    }

    private void SetWeapon(PlayerController player, string name, int damage, float cooldown, float range)
    {
        player.weapon = name;
        weapon = name;
        // The DMG bonus is read at the time of this call, so upgrades bought later take effect
        // only on the next GetWeapon. For example, "Mizrak" with levelDMG 1 gives 50+15=65.
        player.damage = damage + GetBonus(UpgradeType.DMG);
        player.attackCooldown = cooldown;
        player.attackRange = range;
    }
}
