/*
 * Finds a shortest walkable route on a grid of nodes built from the scene's tiles. FindBestPath
 * rebuilds the grid, runs A* (FindPath) to the target from every walkable node in column 7, and
 * keeps the route with the fewest steps. FindPath explores four-way neighbours with a Manhattan
 * cost and stores costs and parent links on the shared Node objects. RetracePath then follows
 * those links back to produce the route.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinder : MonoBehaviour
{
    public int gridSizeX = 8;
    public int gridSizeY = 8;
    public Node[,] grid;
    public List<Node> path = new List<Node>();
    public void InitializeGrid()
    {
        grid = new Node[gridSizeX, gridSizeY];

        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                // A node is walkable when x is 16 or its tile at the same coordinates is
                // connectible. IsPathTile expects a "Tile x y" object for every cell.
                bool isWalkable = (x == 16) || IsPathTile(x, y);
                grid[x, y] = new Node(x, y, isWalkable);
            }
        }
    }
    bool IsPathTile(int x, int y)
    {
        return GameObject.Find($"Tile {x} {y}").GetComponent<TileScript>().connectible;
    }
    public List<Node> FindBestPath(int target_x, int target_y)
    {
        // Rebuilt on each search so walkability reflects the tiles as they are now.
        InitializeGrid();

        Node targetNode = grid[target_x, target_y];
        List<Node> shortestPath = null;
        Node bestStartNode = null;

        for (int y = 0; y < gridSizeY; y++)
        {
            Node startNode = grid[7, y];
            if (startNode.isWalkable)
            {
                List<Node> currentPath = FindPath(startNode, targetNode);
                if (currentPath != null)
                {
                    // Strict less-than keeps the lowest y when two start nodes give equally long
                    // routes.
                    if (shortestPath == null || currentPath.Count < shortestPath.Count)
                    {
                        shortestPath = currentPath;
                        bestStartNode = startNode;
                    }
                }
            }
        }

        if (shortestPath != null)
        {
            Debug.Log($"Best Start Tile: [7, {bestStartNode.y}]");
            Debug.Log(shortestPath);
            // The returned list runs from the first step after the start tile up to and including
            // the target.
            return shortestPath;
        }
        else
        {
            Debug.Log("No valid path found from file 8 to the target.");
            return null;
        }
    }
    public List<Node> FindPath(Node startNode, Node targetNode)
    {
        List<Node> openSet = new List<Node>();
        HashSet<Node> closedSet = new HashSet<Node>();
        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            // A linear scan picks the open node with the lowest fCost; ties go to the lower hCost,
            // meaning the node nearer the target.
            Node currentNode = openSet[0];
            for (int i = 1; i < openSet.Count; i++)
            {
                if (openSet[i].fCost < currentNode.fCost || (openSet[i].fCost == currentNode.fCost && openSet[i].hCost < currentNode.hCost))
                {
                    currentNode = openSet[i];
                }
            }

            openSet.Remove(currentNode);
            closedSet.Add(currentNode);

            if (currentNode == targetNode)
            {
                return RetracePath(startNode, targetNode);
            }

            foreach (Node neighbor in GetNeighbors(currentNode))
            {
                if (!neighbor.isWalkable || closedSet.Contains(neighbor))
                {
                    continue;
                }

                int newMovementCostToNeighbor = currentNode.gCost + GetDistance(currentNode, neighbor);
                // A neighbour is updated when it is reached more cheaply or seen for the first
                // time. Its parent link is what RetracePath later follows.
                if (newMovementCostToNeighbor < neighbor.gCost || !openSet.Contains(neighbor))
                {
                    neighbor.gCost = newMovementCostToNeighbor;
                    neighbor.hCost = GetDistance(neighbor, targetNode);
                    neighbor.parent = currentNode;

                    if (!openSet.Contains(neighbor))
                    {
                        openSet.Add(neighbor);
                    }
                }
            }
        }

        return null; // No path found
    }

    public class Node
    {
        public int x;
        public int y;
        public bool isWalkable;
        public int gCost;
        public int hCost;
        public Node parent;

        /// <summary>
        /// Estimated total cost that orders the open set: the cost so far plus the heuristic to the
        /// target.
        /// </summary>
        public int fCost
        {
            get { return gCost + hCost; }
        }

        public Node(int x, int y, bool isWalkable)
        {
            this.x = x;
            this.y = y;
            this.isWalkable = isWalkable;
        }
    }
    List<Node> GetNeighbors(Node node)
    {
        List<Node> neighbors = new List<Node>();

        if (node.x - 1 >= 0)
        {
            neighbors.Add(grid[node.x - 1, node.y]);
        }
        if (node.x + 1 < gridSizeX)
        {
            neighbors.Add(grid[node.x + 1, node.y]);
        }
        if (node.y - 1 >= 0)
        {
            neighbors.Add(grid[node.x, node.y - 1]);
        }
        if (node.y + 1 < gridSizeY)
        {
            neighbors.Add(grid[node.x, node.y + 1]);
        }
        return neighbors;
    }

    /// <summary>
    /// Walks parent links from the end back to the start, leaving out the start itself, then
    /// reverses the list. If start and end are the same node the result is empty.
    /// </summary>
    List<Node> RetracePath(Node startNode, Node endNode)
    {
        List<Node> path = new List<Node>();
        Node currentNode = endNode;

        while (currentNode != startNode)
        {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }
        path.Reverse();

        return path;
    }

    /// <summary>
    /// Manhattan distance scaled by 10, matching the four-way moves: nodes (1,2) and (4,0) are 10 *
    /// (3 + 2) = 50 apart.
    /// </summary>
    int GetDistance(Node nodeA, Node nodeB)
    {
        int dstX = Mathf.Abs(nodeA.x - nodeB.x);
        int dstY = Mathf.Abs(nodeA.y - nodeB.y);

        return 10 * (dstX + dstY);
    }
}
