/*
 * A waypoint in a room's navigation graph: enemy pathfinding follows its connections list, and in
 * the editor each link is drawn as a blue line.
 */
using System.Collections.Generic;
using UnityEngine;

public class Node : MonoBehaviour
{
    public float gScore;  // Distance from start
    public float hScore;  // Distance to goal
    public float fScore() => gScore + hScore; // Total cost
    public Node cameFrom; // Used to reconstruct path
    
    [HideInInspector]
    public EnemyAI occupiedBy;

    /// <summary>
    /// Links are one-way; search reaches a node only from nodes that list it.
    /// </summary>
    public List<Node> connections;

    private void OnDrawGizmos()
    {
        if (connections.Count > 0)
        {
            Gizmos.color = Color.blue;
            for (int i = 0; i < connections.Count; i++)
            {
                Gizmos.DrawLine(transform.position, connections[i].transform.position);
            }
        }
    }
}
