/*
 * Builds a floor as a chain of rooms at scene start: a start room, roomNumber generated rooms and
 * an end room holding the boss. Each new room is shifted so its StartPoint child sits on the
 * previous room's EndPoint, and lastRoom tracks the chain's tail. Generated rooms get an enemy
 * count and floor-scaled stats on their RoomScript; InitFromGameManager affects them only if it
 * runs before Start.
 */
using UnityEngine;

public class RoomManager : MonoBehaviour
{
    public int roomNumber;
    [SerializeField]
    private int floor = 1;
 
    [SerializeField] private GameObject[] roomPrefabs;
    [SerializeField] private GameObject startRoom;
    [SerializeField] private GameObject bossRoom;
    [SerializeField] private GameObject endRoom;
    
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private GameObject miniBossPrefab;
    [SerializeField] private GameObject bossPrefab;
    
    public int miniBossFrequency;
    
    // For enemy
    [Header("EnemyStats")]
    private int maxHealth = 100;
    private int damage = 40;
    private int droppedGold =10;
    public int minEnemies;
    public int maxEnemies;

    private GameObject lastRoom;
    
    private void Start()
    {
        lastRoom = Instantiate(startRoom);

        for (int i = 0; i < roomNumber; i++)
        {
            // Only the index where i + 1 equals miniBossFrequency becomes a mini-boss room; e.g.
            // frequency 3 makes the third generated room one, and 0 or a value above roomNumber
            // makes none.
            if (i + 1 == miniBossFrequency)
            {
                MakeMiniBossRoom();
            }
            else
            {
                GenerateRandomRoom();
            }
        }
        MakeEndRoom();
        
    }
    
    public void InitFromGameManager(GameManager gm)
    {
        // floor is zero-based here, so the first floor adds nothing; e.g. currentFloor 3 gives
        // floor 2: +10 to both enemy bounds, +40 health, +20 damage, +30 gold.
        floor = gm.currentFloor - 1;
        minEnemies += 5 * floor;
        maxEnemies += 5 * floor;
        maxHealth += 20 * floor;
        damage += 10 * floor;
        droppedGold += 15 * floor;
    }

    void GenerateRandomRoom()
    {
        Transform pointer = lastRoom.gameObject.transform.Find("EndPoint");

        GameObject instance = Instantiate(roomPrefabs[Random.Range(0, roomPrefabs.Length)]);

        Transform entrancePoint = instance.gameObject.transform.Find("StartPoint");
        instance.gameObject.transform.position += pointer.position - entrancePoint.position;
        
        // Enemy number
        RoomScript roomScript = instance.GetComponent<RoomScript>();
        // The int overload of Random.Range excludes its maximum, so minEnemies 3 and maxEnemies 6
        // yield 3 to 5 enemies.
        roomScript.enemyNumber = Random.Range(minEnemies, maxEnemies);
        roomScript.enemyPrefab = enemyPrefab;
        roomScript.maxHealth += 20 * floor;
        roomScript.damage += 10 * floor;
        roomScript.droppedGold += 15 * floor;

        lastRoom = instance;
    }
    
    void MakeEndRoom()
    {
        GameObject instance = Instantiate(endRoom);

        Transform entrancePoint = instance.gameObject.transform.Find("StartPoint");
        Transform pointer = lastRoom.gameObject.transform.Find("EndPoint");
        instance.gameObject.transform.position += pointer.position - entrancePoint.position;
        
        RoomScript roomScript = instance.GetComponent<RoomScript>();
        // The end room holds one boss and leaves lastRoom unchanged, as nothing follows it.
        roomScript.enemyNumber = 1;
        roomScript.isBoss = true;
        roomScript.bossPrefab = bossPrefab;
       
    }
    
    void MakeMiniBossRoom()
    {
        // Make boss room
        GameObject instance = Instantiate(bossRoom);

        Transform entrancePoint = instance.gameObject.transform.Find("StartPoint");
        Transform pointer = lastRoom.gameObject.transform.Find("EndPoint");
        instance.gameObject.transform.position += pointer.position - entrancePoint.position;
        instance.gameObject.transform.position += pointer.position - entrancePoint.position;

        
        
        RoomScript roomScript = instance.GetComponent<RoomScript>();
        roomScript.enemyNumber = 1;
        roomScript.isMiniBoss = true;
        roomScript.miniBossPrefab = miniBossPrefab;


        
        lastRoom = instance;
    }
}
