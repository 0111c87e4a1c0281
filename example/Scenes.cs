// Builds the game's four scenes in code, from the project's own components with plain inspector values:
// what the editor's scene files would hold.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The enemy layer and the player's attackableLayer mask are both derived from this value: 1
    /// &lt;&lt; 8 = 256 selects only layer 8.
    /// </summary>
    public const int EnemyLayer = 8;

    /// <summary>
    /// These names are the keys SceneManager.LoadScene looks up. The builder runs again on every
    /// load, so each load creates fresh objects.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("MainEnterance", Hub);
        Engine.AddScene("SoulShop", SoulShop);
        Engine.AddScene("LevelScene", Level);
    }

    /// <summary>
    /// Of the four builders, only this one creates a GameManager.
    /// </summary>
    private static void MainMenu()
    {
        MakeCamera();
        GameManager gameManager = Make("GameManager").AddComponent<GameManager>();
        gameManager.currentFloor = 1;
        // The weapon string matches the one MakePlayer gives the PlayerController.
        gameManager.weapon = "Kilic";
        MenuFuncs menu = Make("MenuFuncs").AddComponent<MenuFuncs>();
        // These object names are the ones the host's click command finds.
        MakeButton("Play", menu.Retry);
        MakeButton("Hub", menu.ToTheHub);
        MakeButton("Menu", menu.ToTheMenu);
        MakeButton("Quit", gameManager.Quit);
    }

    private static void Hub()
    {
        MakeCamera();
        // In the hub, the player gets no game-over canvas.
        MakePlayer(null);
        // The two doors are 1 x 2 triggers, 4 units to the right and left of the player's start at
        // the origin.
        MakeTrigger("LevelDoor", null, 4f, 0f, new Vector2(1f, 2f)).AddComponent<LevelDoor>();
        MakeTrigger("ShopDoor", null, -4f, 0f, new Vector2(1f, 2f)).AddComponent<ShopDoor>();
        MakePauseMenu();
    }

    private static void SoulShop()
    {
        MakeCamera();
        // There is one object per upgrade type, named after the type, carrying the button, the
        // title text and the upgrade component together. The listener is wired here in place of
        // the inspector's OnClick list.
        foreach (GameManager.UpgradeType type in Enum.GetValues<GameManager.UpgradeType>())
        {
            GameObject go = Make(type.ToString());
            UpgradeButton upgrade = go.AddComponent<UpgradeButton>();
            upgrade.type = type;
            upgrade.button = go.AddComponent<Button>();
            upgrade.titleText = go.AddComponent<TextMeshProUGUI>();
            upgrade.button.onClick.AddListener(upgrade.Buy);
        }
        MakeButton("Back", Make("QuitShop").AddComponent<QuitShop>().Quit);
    }

    private static void Level()
    {
        MakeCamera();
        GameObject gameOver = Make("GameOver");
        GameOverFuncs gameOverFuncs = gameOver.AddComponent<GameOverFuncs>();
        MakeButton("Retry", gameOverFuncs.Retry, gameOver.transform);
        MakeButton("Hub", gameOverFuncs.ToTheHub, gameOver.transform);
        MakeButton("Menu", gameOverFuncs.ToTheMenu, gameOver.transform);
        // The game-over object is deactivated after its buttons are added, so the buttons stay
        // hidden from click until it is activated. The player receives it below as gameOverCanvas.
        gameOver.SetActive(false);
        MakePlayer(gameOver);
        MakePauseMenu();

        Transform prefabs = Make("Prefabs").transform;
        // Templates live under an inactive root, so their behaviours get no Awake or Update. A
        // copy made with Instantiate keeps each template's own activeSelf (true) and is detached
        // from this root, so the copy runs.
        prefabs.gameObject.SetActive(false);
        GameObject startRoom = Make("StartRoom", prefabs);
        Make("StartPoint", startRoom.transform, -4f);
        Make("EndPoint", startRoom.transform, 4f);
        // The shop items stand in a row at y 2, one unit apart: the first at x -3.5, the next at
        // -2.5, and so on.
        float x = -3.5f;
        foreach (ShopItem.RewardType reward in Enum.GetValues<ShopItem.RewardType>())
        {
            GameObject item = MakeTrigger(reward.ToString(), startRoom.transform, x++, 2f, new Vector2(0.8f, 0.8f));
            ShopItem shopItem = item.AddComponent<ShopItem>();
            shopItem.reward = reward;
            // Each popup is a child of its item, named from the reward, for example a reward value
            // followed by "Popup".
            shopItem.popup = Make(reward + "Popup", item.transform);
        }

        RoomManager roomManager = Make("RoomManager").AddComponent<RoomManager>();
        roomManager.roomNumber = 2;
        roomManager.miniBossFrequency = 2;
        roomManager.minEnemies = 2;
        roomManager.maxEnemies = 4;
        // These fields are private, so they are set by reflection; the names must match
        // RoomManager's declared fields exactly.
        Set(roomManager, "startRoom", startRoom);
        Set(roomManager, "roomPrefabs", new[] { MakeRoom("Room", prefabs) });
        Set(roomManager, "bossRoom", MakeRoom("MiniBossRoom", prefabs));
        Set(roomManager, "endRoom", MakeRoom("BossRoom", prefabs));
        Set(roomManager, "enemyPrefab", MakeEnemy("Enemy", prefabs, 100));
        GameObject miniBoss = MakeEnemy("MiniBoss", prefabs, 200);
        // The flag is set on the template, so every Instantiate copy of it carries the flag too.
        miniBoss.GetComponent<BasicEnemy>().isMiniBoss = true;
        Set(roomManager, "miniBossPrefab", miniBoss);
        GameObject boss = MakeEnemy("Boss", prefabs, 300);
        boss.GetComponent<BasicEnemy>().isBoss = true;
        Set(roomManager, "bossPrefab", boss);
    }

    // A room of 8 x 4 ground tiles around its centre, two tiles missing inside, corner to corner.
    private static GameObject MakeRoom(string name, Transform parent)
    {
        // The room's trigger is 8 x 4, centred on the room's position.
        GameObject room = MakeTrigger(name, parent, 0f, 0f, new Vector2(8f, 4f));
        // With the tilemap at (-4, -2), cells x 0..7 and y 0..3 cover -4..4 by -2..2 around the
        // room centre.
        Tilemap ground = Make("Ground", room.transform, -4f, -2f).AddComponent<Tilemap>();
        // A single tile instance is shared by all cells.
        var tile = new Tile();
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                // Cell (3, 1) spans x -1..0, y -1..0, and cell (4, 2) spans x 0..1, y 0..1, so the
                // two gaps touch diagonally at the centre. The bounds stay 0..8 by 0..4.
                ground.SetTile(new Vector3Int(x, y, 0), (x == 3 && y == 1) || (x == 4 && y == 2) ? null : tile);
            }
        }
        RoomScript roomScript = room.AddComponent<RoomScript>();
        roomScript.groundTilemap = ground;
        GameObject doors = Make("Doors", room.transform);
        // Doors start inactive.
        doors.SetActive(false);
        Set(roomScript, "doors", doors);
        // The start and end points sit on the room's left and right edges, at x -4 and 4.
        Make("StartPoint", room.transform, -4f);
        Make("EndPoint", room.transform, 4f);
        return room;
    }

    private static GameObject MakeEnemy(string name, Transform parent, int maxHealth)
    {
        GameObject enemy = Make(name, parent);
        // The layer must be EnemyLayer so the player's attack mask selects these enemies.
        enemy.layer = EnemyLayer;
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        enemy.AddComponent<BasicEnemy>().maxHealth = maxHealth;
        enemy.AddComponent<EnemyAI>();
        return enemy;
    }

    private static void MakePlayer(GameObject gameOverCanvas)
    {
        GameObject player = Make("Player");
        // The tag marks the player for tag lookups, and the name "Player" is what the host's
        // status line finds.
        player.tag = "Player";
        // Gravity is off, so the body does not fall.
        player.AddComponent<Rigidbody2D>().gravityScale = 0f;
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Animator>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        PlayerController playerController = player.AddComponent<PlayerController>();
        playerController.weapon = "Kilic";
        Set(playerController, "attackableLayer", (LayerMask)(1 << EnemyLayer));
        // This is null in the hub, where MakePlayer receives no canvas.
        Set(playerController, "gameOverCanvas", gameOverCanvas);
        player.AddComponent<AbilityManager>();
    }

    private static void MakePauseMenu()
    {
        PauseMenu pauseMenu = Make("Pause").AddComponent<PauseMenu>();
        pauseMenu.panel = Make("PausePanel", pauseMenu.transform);
        Transform panel = pauseMenu.panel.transform;
        MakeButton("Resume", pauseMenu.Resume, panel);
        // The pause menu keeps these three buttons in fields. Resume and PauseQuit are only wired
        // to their handlers.
        pauseMenu.retryButton = MakeButton("PauseRetry", pauseMenu.Retry, panel);
        pauseMenu.hubButton = MakeButton("PauseHub", pauseMenu.ToHub, panel);
        pauseMenu.menuButton = MakeButton("PauseMenu", pauseMenu.ToMenu, panel);
        MakeButton("PauseQuit", pauseMenu.Quit, panel);
        // The panel starts hidden, so its buttons are not found by click until it is shown.
        pauseMenu.panel.SetActive(false);
    }

    private static void MakeCamera()
    {
        GameObject camera = Make("Main Camera");
        // The camera sits at z -10, in front of the z 0 plane, where the host's aim command
        // projects points.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        // This tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    private static GameObject MakeTrigger(string name, Transform parent, float x, float y, Vector2 size)
    {
        GameObject go = Make(name, parent, x, y);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        // Trigger colliders report overlaps instead of blocking movement.
        box.isTrigger = true;
        box.size = size;
        return go;
    }

    private static Button MakeButton(string name, Action onClick, Transform parent = null)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        // The parent is set before localPosition, so x and y are relative to the parent, or are
        // world coordinates when there is no parent.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    // Sets a serialized field, private ones too, as the inspector does.
    private static void Set(object target, string field, object value)
    {
        // Only non-public instance fields declared on the target's own type are found. For a
        // public or misspelled name, GetField returns null, and SetValue throws
        // NullReferenceException while the scene is being built.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
