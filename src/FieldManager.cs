/*
 * Holds the field's areas as a grid of columns, each a GridPair of FieldArea cells, and answers
 * neighbourhood queries by coordinate. GetAdjacent returns either the whole square of cells around
 * (x, y) or, when strict, only that square's outer ring, in both cases clipped to the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldManager : MonoBehaviour
{
    [SerializeField]
    FieldArea _areaTemplate;
    [SerializeField]
    FieldArea[] _areas;
    [SerializeField]
    GridPair[] _areaGrid = new GridPair[0];

    [System.Serializable]
    public class GridPair
    {
        [SerializeField]
        FieldArea[] _pairs;
        public FieldArea[] Pairs { get { return _pairs; } set { _pairs = value; } }
    }

    public FieldArea[] Areas { get { return _areas; } set { _areas = value; } }
    public GridPair[] AreaGrid { get { return _areaGrid; } set { _areaGrid = value; } }

    public int Width { get { return _areaGrid.Length; } }
    /// <summary>
    /// Reads the first column, so the grid needs at least one column.
    /// </summary>
    public int Lenght { get { return _areaGrid[0].Pairs.Length; } }

    public FieldArea[] GetAdjacent(int x, int y, int level = 1, bool strict = false)
    {
        if(level < 1)
        {
            // A level below 1 returns just the cell itself.
            return new FieldArea[1] { _areaGrid[x].Pairs[y] };
        }
        
        int xMin = x - level;
        int yMin = y - level;
        int xMax = x + level;
        int yMax = y + level;
        
        List<FieldArea> areas = new List<FieldArea>();
        if (Manager.Instance)
        {
            // Only presizes the list; it does not limit the result.
            areas.Capacity = Manager.Instance.Allies.Count + Manager.Instance.Enemies.Count;
        }
        for (int h = xMin; h < xMax + 1; h++)
        {
            if (h < 0)
            {
                continue;
            }
            if(h >= _areaGrid.Length)
            {
                continue;
            }
            for (int v = yMin; v < yMax + 1; v++)
            {
                if (v < 0)
                {
                    continue;
                }
                // Each column is bounds-checked on its own, so columns may differ in length.
                if (v >= _areaGrid[h].Pairs.Length)
                {
                    continue;
                }
                // Strict keeps only cells on the square's border. At (2,2) with level 1 on a 5 by
                // 5 grid, that gives 8 cells instead of 9, because the centre is not on the
                // border.
                if (strict)
                {
                    if (h == xMin || h == xMax || v == yMin || v == yMax)
                    {
                        areas.Add(_areaGrid[h].Pairs[v]);
                    }
                }
                else
                {
                    areas.Add(_areaGrid[h].Pairs[v]);
                }
            }
        }
        return areas.ToArray();
    }
}
