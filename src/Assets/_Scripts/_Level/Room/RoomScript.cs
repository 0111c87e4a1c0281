/*
 * Builds a pathfinding graph from the room's ground tilemap and runs the room's one encounter.
 * Awake creates a Node for each painted tile and links neighbouring nodes. When the player first
 * enters the trigger, regular enemies, a boss or a mini-boss spawn, and each gets this room
 * through EnemyAI.Init. Update keeps the doors active while any spawned enemy still exists. Once
 * all are gone, it deactivates the doors and disables the room's trigger collider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomScript : MonoBehaviour
{
    public bool isBoss;
    public bool isMiniBoss;

    [Header("Tilemap Reference")]
    public Tilemap groundTilemap;

    [Header("Node Settings")]
    public GameObject nodePrefab; 
    public GameObject enemyPrefab; 
    public GameObject bossPrefab;
    public GameObject miniBossPrefab;

    [HideInInspector] public List<Node> nodes = new List<Node>();
    /// <summary>
    /// On 1-unit cells, orthogonal neighbours are 1 apart and diagonal ones about 1.414, so both
    /// fit under 1.42.
    /// </summary>
    public float maxNeighborDistance = 1.42f;

    [Header("Room Settings")]
    public int enemyNumber = 3;

    /// <summary>
    /// Tracks spawned enemies. Update prunes destroyed entries, since Unity objects compare equal
    /// to null once destroyed.
    /// </summary>
    private List<GameObject> enemiesFolder = new List<GameObject>();
    /// <summary>
    /// Blocks a second spawn on later trigger entries and gates the door logic in Update.
    /// </summary>
    private bool enemiesSpawned = false;

    [SerializeField] private GameObject doors;

    [Header("Enemy Stats")]
    public int maxHealth = 100;
    public int damage = 40;
    public int droppedGold = 10;

    private void Awake()
    {
        if (groundTilemap != null)
        {
            GenerateNodes();
        }
    }

    private void Update()
    {
        if (!enemiesSpawned) { return; }

        if (enemiesFolder.Count > 0)
        {
            // Pruning happens only in this branch, so the doors deactivate on the frame after the
            // last enemy is gone.
            enemiesFolder.RemoveAll(e => e == null);
            doors.SetActive(true);
        }
        else
        {
            doors.SetActive(false);
            // Disabling the trigger keeps OnTriggerEnter2D from spawning again once enemiesSpawned
            // is reset below.
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            enemiesSpawned = false;
        }
    }




    void GenerateNodes()
    {
        // Destroys nodes from an earlier build so that rebuilding does not duplicate them.
        foreach (var n in nodes)
        {
            if (n != null)
            {
                Destroy(n.gameObject);
            }
        }

        nodes.Clear();

        BoundsInt bounds = groundTilemap.cellBounds;
        // cellBounds maxima are exclusive, so the loops visit each cell inside the bounds once.
        for (int x = bounds.xMin; x < bounds.xMax; x++)
        {
            for (int y = bounds.yMin; y < bounds.yMax; y++)
            {
                Vector3Int cellPos = new Vector3Int(x, y, 0);
                if (groundTilemap.HasTile(cellPos))
                {
                    // Adding tileAnchor places the node at the tile's anchor point instead of its
                    // cell corner.
                    Vector3 worldPos = groundTilemap.CellToWorld(cellPos) + groundTilemap.tileAnchor;

                    Node newNode;
                    if (nodePrefab != null)
                    {
                        GameObject go = Instantiate(nodePrefab, worldPos, Quaternion.identity, transform);
                        newNode = go.GetComponent<Node>();
                    }
                    else
                    {
                        GameObject go = new GameObject($"Node_{x}_{y}");
                        go.transform.position = worldPos;
                        go.transform.parent = transform;
                        newNode = go.AddComponent<Node>();
                    }

                    nodes.Add(newNode);
                }
            }
        }

        // Linking waits until every node exists, because ConnectNodes compares all pairs.
        ConnectNodes();
    }

    void ConnectNodes()
    {
        foreach (var nodeA in nodes)
        {
            // Clearing first makes a repeated build start from no links.
            nodeA.connections.Clear();

            foreach (var nodeB in nodes)
            {
                if (nodeB == nodeA) continue;

                float dist = Vector3.Distance(nodeA.transform.position, nodeB.transform.position);
                if (dist <= maxNeighborDistance)
                {
                    // Bu node'un arasında diğer bir node var mı (çapraz engelleme)
                    Vector3 diff = nodeB.transform.position - nodeA.transform.position;

                    // Diagonal links need extra checking so a path cannot cut a corner between two
                    // tiles.
                    if (Mathf.Abs(diff.x) > 0.01f && Mathf.Abs(diff.y) > 0.01f) // çapraz mı?
                    {
                        Vector3 horizontalMiddle = nodeA.transform.position + new Vector3(diff.x, 0, 0);
                        Vector3 verticalMiddle = nodeA.transform.position + new Vector3(0, diff.y, 0);

                        // Example: with A at (0,0) and B at (1,1), the midpoints are (1,0) and
                        // (0,1). The link is kept if a node lies within 0.1 of either one, and
                        // skipped if neither has a node.
                        bool blocked = true;
                        foreach (var mid in nodes)
                        {
                            if (Vector3.Distance(mid.transform.position, horizontalMiddle) < 0.1f ||
                                Vector3.Distance(mid.transform.position, verticalMiddle) < 0.1f)
                            {
                                blocked = false;
                                break;
                            }
                        }

                        if (blocked) continue; 
                    }

                    nodeA.connections.Add(nodeB);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (enemiesSpawned) { return; }
        if (other.CompareTag("Player"))
        {
            // If both flags are set, the boss branch wins.
            if(!isBoss && !isMiniBoss)
            {
                SpawnEnemies();
                enemiesSpawned = true;
            }
            else if(isBoss)
            {
                Debug.Log("Spawning boss");
                SpawnBoss();
                enemiesSpawned = true;
            }
            else
            {
                Debug.Log("Spawning mini boss");
                SpawnMiniBoss();
                enemiesSpawned = true;
            }
        }
    }

    void SpawnEnemies()
    {
        if (nodes.Count == 0 || enemyPrefab == null) return;

        HashSet<Node> selected = new HashSet<Node>();

        // Each of the enemyNumber picks retries duplicates up to 50 times, then accepts whatever
        // node it drew.
        for (int i = 0; i < enemyNumber; i++)
        {
            Node node;
            int safeCheck = 0;
            do
            {
                // The upper bound is exclusive and the lower bound is 1, so nodes[0] is never
                // chosen.
                node = nodes[Random.Range(1, nodes.Count)];
                safeCheck++;
            }
            while (selected.Contains(node) && safeCheck < 50);

            selected.Add(node);

            // A jitter of up to 0.1 units keeps enemies on the same node from stacking exactly.
            Vector3 pos = node.transform.position + (Vector3)(Random.insideUnitCircle * 0.1f);
            GameObject enemy = Instantiate(enemyPrefab, pos, Quaternion.identity, this.transform);

            EnemyAI ai = enemy.GetComponent<EnemyAI>();
            if (ai != null)
            {
                ai.Init(this);
            }
            BasicEnemy enemyS = enemy.GetComponent<BasicEnemy>();
            // Room-level stats overwrite the prefab's BasicEnemy values, so each room can set its
            // own difficulty.
            enemyS.maxHealth = this.maxHealth;
            enemyS.damage = this.damage;
            enemyS.droppedGold = this.droppedGold;
            enemiesFolder.Add(enemy);
        }
    }

    void SpawnBoss()
    {
        // The boss is not parented to the room, unlike regular enemies. It drops 300 gold.
        GameObject boss = Instantiate(bossPrefab, this.transform.position + Vector3.right * -1.85f, bossPrefab.transform.rotation);
        EnemyAI ai = boss.GetComponent<EnemyAI>();
        ai.Init(this);
        BasicEnemy enemy = boss.GetComponent<BasicEnemy>();
        enemy.droppedGold = 300;
        enemiesFolder.Add(boss);

    }

    void SpawnMiniBoss()
    {
        // The same placement as the boss, with 100 gold dropped.
        GameObject boss = Instantiate(miniBossPrefab, this.transform.position + Vector3.right * -1.85f, miniBossPrefab.transform.rotation);
        EnemyAI ai = boss.GetComponent<EnemyAI>();
        ai.Init(this);
        BasicEnemy enemy = boss.GetComponent<BasicEnemy>();
        enemy.droppedGold = 100;
        enemiesFolder.Add(boss);

    }


}
