/*
 * Generates a room as a grid of solid cells by smoothing random noise with a cellular-automaton
 * rule, then builds its walls from prefab edge segments. makeMap runs the steps in order: a random
 * fill inside a solid frame, several smoothing passes, a cross of corridors carved through the
 * middle to all four sides, and edge placement wherever a solid cell meets an empty one. The edge
 * objects hang under one holder, which the next makeMap destroys, so GameManager can call it again
 * for each new room.
 */
using UnityEngine;


public class MapGenerator : MonoBehaviour
{
    
    public class Point
    {
        // Point positon
        public Vector3 pos;
        // Which mesh vertex does point correspond to
        public int meshVertex = -1;

        public Point(Vector3 _pos)
        {
            pos = _pos;
        }
    }

    /// <summary>
    /// true marks a solid cell, indexed [x, y].
    /// </summary>
    bool[,] map;
    /// <summary>
    /// Marks solid cells with at least one in-bounds empty orthogonal neighbour, filled by
    /// findEdges.
    /// </summary>
    bool[,] isEdge;
    public GameObject edge;
    GameObject edgeHolder;
    public GameObject edgeUp, edgeRight, edgeDown, edgeLeft;
    public int width = 100;
    public int height = 75;
    /// <summary>
    /// Thickness in cells of the solid frame. Smoothing starts at this ring and reads one cell
    /// outward, so it must be at least 1.
    /// </summary>
    public int border = 3;
    public int smoothingIterations = 5;
    [Range(0, 1)]
    public float fillPercent = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        makeMap();
    }

    public void makeMap()
    {
        if (edgeHolder != null)
            Destroy(edgeHolder);
        edgeHolder = (GameObject)Instantiate(edge, Vector3.zero, Quaternion.identity);
        map = new bool[width, height];
        makeNoise();
        for (int i = 0; i < smoothingIterations; i++)
        {
            smoothNoise();
        }
        carveEntrances();
        // Carving runs before edge placement, so corridor cells count as empty when the walls are
        // built.
        findEdges();
    }

    void makeNoise()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Each cell starts solid with probability fillPercent.
                map[x, y] = Random.Range(0.0f, 1.0f) < fillPercent;
            }
        }
        // Forces a frame that is border cells thick on all four sides, overriding the noise.
        for (int x = 0; x < width; x++)
        {
            for (int i = 0; i < border; i++)
            {
                map[x, i] = true;
                map[x, height - 1 - i] = true;
            }

        }
        for (int y = 0; y < height; y++)
        {
            for (int i = 0; i < border; i++)
            {
                map[i, y] = true;
                map[width - 1 - i, y] = true;
            }
        }
    }

    /// <summary>
    /// Updates the grid in place, ring by ring, from the border inward up to height/2. Each ring
    /// visits its left column upward, its top row, its right column downward and its bottom row, so
    /// later cells see values already changed in this pass. A cell turns solid when more than 4 of
    /// its 8 neighbours are solid: 5 solid neighbours make it solid, and 4 clear it.
    /// </summary>
    void smoothNoise()
    {
        for (int i = border; i <= height / 2 ; i++)
        {
            for (int y = i; y < height - i; y++)
            {
                int count = 0;
                for (int dx = -1; dx < 2; dx++)
                {
                    for (int dy = -1; dy < 2; dy++)
                    {
                        if (dx != 0 || dy != 0)
                        {
                            if (map[i + dx, y + dy])
                            {
                                count++;
                            }
                        }
                    }
                }
                if (count > 4)
                {
                    map[i, y] = true;
                }
                else
                {
                    map[i, y] = false;
                }
            }
            // The top row of ring i is y = height - i - 1, and the bottom row handled last is y =
            // i.
            for (int x = i; x < width - i; x++)
            {
                int count = 0;
                for (int dx = -1; dx < 2; dx++)
                {
                    for (int dy = -1; dy < 2; dy++)
                    {
                        if (dx != 0 || dy != 0)
                        {
                            if (map[x + dx, height - i - 1 + dy])
                            {
                                count++;
                            }
                        }
                    }
                }
                if (count > 4)
                {
                    map[x, height - i - 1] = true;
                }
                else
                {
                    map[x, height - i - 1] = false;
                }
            }
            for (int y = height - i - 1; y >= i; y--)
            {
                int count = 0;
                for (int dx = -1; dx < 2; dx++)
                {
                    for (int dy = -1; dy < 2; dy++)
                    {
                        if (dx != 0 || dy != 0)
                        {
                            if (map[width - i - 1 + dx, y + dy])
                            {
                                count++;
                            }
                        }
                    }
                }
                if (count > 4)
                {
                    map[width - i - 1, y] = true;
                }
                else
                {
                    map[width - i - 1, y] = false;
                }
            }
            for (int x = width - i - 1; x >= i; x--)
            {
                int count = 0;
                for (int dx = -1; dx < 2; dx++)
                {
                    for (int dy = -1; dy < 2; dy++)
                    {
                        if (dx != 0 || dy != 0)
                        {
                            if (map[x + dx, i + dy])
                            {
                                count++;
                            }
                        }
                    }
                }
                if (count > 4)
                {
                    map[x, i] = true;
                }
                else
                {
                    map[x, i] = false;
                }
            }
        }
        
    }

    /// <summary>
    /// Clears full-length horizontal and vertical corridors through the centre, cutting through the
    /// frame so each room opens on all four sides. Even sizes clear 6 lines (height 74 gives rows
    /// 34-39), and odd sizes clear 5 centred ones (height 75 gives rows 35-39).
    /// </summary>
    void carveEntrances()
    {
        if (height % 2 == 0)
        {
            for (int x = 0; x < width; x++)
            {
                for (int i = 0; i < 3; i++)
                {
                    map[x, height / 2 + i] = false;
                    map[x, height / 2 - i - 1] = false;
                }
            }
        }
        else
        {
            for (int x = 0; x < width; x++)
            {
                map[x, height / 2] = false;
                for (int i = 1; i < 3; i++)
                {
                    map[x, height / 2 + i] = false;
                    map[x, height / 2 - i] = false;
                }
            }
        }
        if (width % 2 == 0)
        {
            for (int y = 0; y < height; y++)
            {
                for (int i = 0; i < 3; i++)
                {
                    map[width / 2 + i, y] = false;
                    map[width / 2 - i - 1, y] = false;
                }
            }
        }
        else
        {
            for (int y = 0; y < height; y++)
            {
                map[width / 2, y] = false;
                for (int i = 1; i < 3; i++)
                {
                    map[width / 2 + i, y] = false;
                    map[width / 2 - i, y] = false;
                }
            }
        }
    }

    /// <summary>
    /// Treats cell (x, y) as a unit square whose lower-left corner sits at (x, y). For each solid
    /// cell it places one segment on every side that faces an in-bounds empty cell: below at
    /// (x+0.5, y), above at (x+0.5, y+1), left at (x, y+0.5) and right at (x+1, y+0.5). Neighbours
    /// outside the grid produce no segment.
    /// </summary>
    void findEdges()
    {
        isEdge = new bool[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (map[x, y])
                {
                    for (int j = x - 1; j < x + 2; j++)
                    {
                        for (int i = y - 1; i < y + 2; i++)
                        {
                            // Keeps the cell and its four orthogonal neighbours; the cell itself
                            // is solid, so it never adds a segment.
                            if (j == x || i == y)
                            {
                                if (j >= 0 && j < width && i >= 0 && i < height)
                                {
                                    if (!map[j, i])
                                    {
                                        if (j == x)
                                        {
                                            if (i == y - 1)
                                            {
                                                GameObject tmp = (GameObject)Instantiate(edgeDown, new Vector3(x + 0.5f, y, 0), Quaternion.identity);
                                                // Parenting to edgeHolder lets makeMap remove the
                                                // whole wall set with one Destroy.
                                                tmp.transform.parent = edgeHolder.transform;
                                            }
                                            else if (i == y + 1)
                                            {
                                                GameObject tmp = (GameObject)Instantiate(edgeUp, new Vector3(x + 0.5f, y + 1, 0), Quaternion.identity);
                                                tmp.transform.parent = edgeHolder.transform;
                                            }
                                        }
                                        else if (i == y)
                                        {
                                            if (j == x - 1)
                                            {
                                                GameObject tmp = (GameObject)Instantiate(edgeLeft, new Vector3(x, y + 0.5f, 0), Quaternion.identity);
                                                tmp.transform.parent = edgeHolder.transform;
                                            }
                                            else if (j == x + 1)
                                            {
                                                GameObject tmp = (GameObject)Instantiate(edgeRight, new Vector3(x + 1, y + 0.5f, 0), Quaternion.identity);
                                                tmp.transform.parent = edgeHolder.transform;
                                            }
                                        }
                                    }
                                    if (!isEdge[x, y] && !map[j, i])
                                    {
                                        isEdge[x, y] = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    isEdge[x, y] = false;
                }
            }
        }
    }
}
