/*
 * Moves a physics-driven enemy through its room's waypoint graph toward the player. Init, run once
 * by the room, caches the player by tag, sets up the Rigidbody2D for top-down motion and builds a
 * first path. FixedUpdate then steps toward the current waypoint and rebuilds the path every
 * pathRecalcInterval seconds. Paths come from a breadth-first search between the waypoints nearest
 * the enemy and nearest the player, so they minimise hops, not distance.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class EnemyAI : MonoBehaviour
{
    [HideInInspector]
    public RoomScript currentRoom;
    public float speed = 3f;
    public float nodeSwitchDistance = 0.05f;
    public float pathRecalcInterval = 0.5f;

    private Rigidbody2D rb;
    private List<Node> path = new List<Node>();
    private int currentNodeIndex;
    private Transform player;
    private float pathTimer;

    // RoomScript bunu çağırır
    public void Init(RoomScript room)
    {
        currentRoom = room;
        // Looked up once; if no object is tagged Player, FixedUpdate never moves this enemy.
        player = GameObject.FindWithTag("Player")?.transform;

        rb = GetComponent<Rigidbody2D>();
        // No gravity and frozen rotation keep the body going only where MovePosition sends it.
        rb.gravityScale = 0f;
        rb.freezeRotation = true;
        rb.interpolation = RigidbodyInterpolation2D.Interpolate;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        if (player != null && currentRoom.nodes.Count > 0)
        {
            RecalculatePath();
        }
    }

    void FixedUpdate()
    {
        // GAME OVER olursa tüm hareketleri kes
        if (GameManager.Instance != null && GameManager.Instance.gameOver)
            return;
        
        if (player == null || currentRoom == null || currentRoom.nodes.Count == 0)
            return;

        MoveAlongPath();

        pathTimer += Time.fixedDeltaTime;
        if (pathTimer >= pathRecalcInterval)
        {
            pathTimer = 0f;
            RecalculatePath();
        }
    }

    void MoveAlongPath()
    {
        if (path.Count == 0 || currentNodeIndex >= path.Count)
            return;

        Vector2 targetPos = path[currentNodeIndex].transform.position;

        rb.MovePosition(Vector2.MoveTowards(rb.position, targetPos, speed * Time.fixedDeltaTime));

        if (Vector2.Distance(rb.position, targetPos) < nodeSwitchDistance)
        {
            currentNodeIndex++;
            // Clamping keeps the index on the last node once it is reached, so the enemy waits
            // there until the next recalculation.
            currentNodeIndex = Mathf.Clamp(currentNodeIndex, 0, path.Count - 1);
        }
    }

    void RecalculatePath()
    {
        Node startNode = FindClosestNode(currentRoom.nodes, transform.position);
        Node goalNode = FindClosestNode(currentRoom.nodes, player.position);

        if (startNode == null || goalNode == null) return;

        path = FindPath(startNode, goalNode);
        // Each rebuild restarts at index 0, the node closest to the enemy.
        currentNodeIndex = 0;
    }

    Node FindClosestNode(List<Node> nodesList, Vector3 pos)
    {
        // Linear scan; an empty list yields null and ties keep the earlier node.
        Node closest = null;
        float minDist = Mathf.Infinity;

        foreach (Node node in nodesList)
        {
            float dist = Vector3.Distance(node.transform.position, pos);
            if (dist < minDist)
            {
                minDist = dist;
                closest = node;
            }
        }

        return closest;
    }

    List<Node> FindPath(Node start, Node goal)
    {
        Queue<Node> queue = new Queue<Node>();
        Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();

        queue.Enqueue(start);

        while (queue.Count > 0)
        {
            Node current = queue.Dequeue();

            if (current == goal) break;

            foreach (Node neighbor in current.connections)
            {
                // cameFrom serves as the visited set, so a node already reached is not queued
                // again.
                if (!cameFrom.ContainsKey(neighbor))
                {
                    queue.Enqueue(neighbor);
                    cameFrom[neighbor] = current;
                }
            }
        }

        List<Node> finalPath = new List<Node>();
        Node temp = goal;
        // Walks back from goal to start. A goal never reached has no cameFrom entry and yields an
        // empty path, which MoveAlongPath treats as nothing to do; when start equals goal the path
        // is that single node.
        while (temp != start)
        {
            finalPath.Insert(0, temp);
            if (!cameFrom.ContainsKey(temp)) return new List<Node>();
            temp = cameFrom[temp];
        }
        finalPath.Insert(0, start);
        return finalPath;
    }
}
