// Stand-in for CreativeSpore.SuperTilemapEditor.STETilemap (Super Tilemap Editor): a grid of tile data with a cell size, a material and the bounds of the tiles laid; the host lays the tiles.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class STETilemap : MonoBehaviour
    {
        /// <summary>The tile data of an empty cell.</summary>
        private const uint Empty = uint.MaxValue;

        [Serializable]
        private struct Tile
        {
            public int x, y;
            public uint data;
        }

        // The tiles are kept in a list, which Instantiate copies; the index by cell is rebuilt on use.
        private List<Tile> m_tiles = new List<Tile>();
        [NonSerialized]
        private Dictionary<long, int> m_index;
        private int m_minGridX, m_minGridY, m_maxGridX, m_maxGridY;

        public Vector2 CellSize { get; set; } = new Vector2(1f, 1f);
        public Material Material { get; set; } = new Material((Shader)null) { name = "Sprites-Default" };

        /// <summary>The lowest and highest cell, in each axis, that holds a tile (all 0 when none does).</summary>
        public int MinGridX { get { return m_minGridX; } }
        public int MinGridY { get { return m_minGridY; } }
        public int MaxGridX { get { return m_maxGridX; } }
        public int MaxGridY { get { return m_maxGridY; } }

        /// <summary>The data of the tile in the cell holding that point of the map's local space (the
        /// point divided by CellSize, floored), or uint.MaxValue for an empty cell.</summary>
        public uint GetTileData(Vector2 vLocalPos)
        {
            return GetTileData(Mathf.FloorToInt(vLocalPos.x / CellSize.x), Mathf.FloorToInt(vLocalPos.y / CellSize.y));
        }

        public uint GetTileData(int gridX, int gridY)
        {
            int i = IndexOf(gridX, gridY);
            return i < 0 ? Empty : m_tiles[i].data;
        }

        /// <summary>Host side: lays a tile; uint.MaxValue erases the cell.</summary>
        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            if (tileData == Empty)
            {
                Erase(gridX, gridY);
                return;
            }
            var tile = new Tile { x = gridX, y = gridY, data = tileData };
            int i = IndexOf(gridX, gridY);
            if (i >= 0)
            {
                m_tiles[i] = tile;
                return;
            }
            m_index[Key(gridX, gridY)] = m_tiles.Count;
            m_tiles.Add(tile);
            Include(tile, m_tiles.Count == 1);
        }

        /// <summary>Host side: empties the cell.</summary>
        public void Erase(int gridX, int gridY)
        {
            int i = IndexOf(gridX, gridY);
            if (i < 0)
            {
                return;
            }
            Tile last = m_tiles[m_tiles.Count - 1];
            m_tiles[i] = last;
            m_index[Key(last.x, last.y)] = i;
            m_tiles.RemoveAt(m_tiles.Count - 1);
            m_index.Remove(Key(gridX, gridY));
            m_minGridX = m_minGridY = m_maxGridX = m_maxGridY = 0;
            for (int t = 0; t < m_tiles.Count; t++)
            {
                Include(m_tiles[t], t == 0);
            }
        }

        private static long Key(int gridX, int gridY)
        {
            return ((long)gridX << 32) | (uint)gridY;
        }

        private int IndexOf(int gridX, int gridY)
        {
            if (m_index == null)
            {
                m_index = new Dictionary<long, int>();
                for (int t = 0; t < m_tiles.Count; t++)
                {
                    m_index[Key(m_tiles[t].x, m_tiles[t].y)] = t;
                }
            }
            int i;
            return m_index.TryGetValue(Key(gridX, gridY), out i) ? i : -1;
        }

        private void Include(Tile tile, bool first)
        {
            m_minGridX = first ? tile.x : Math.Min(m_minGridX, tile.x);
            m_minGridY = first ? tile.y : Math.Min(m_minGridY, tile.y);
            m_maxGridX = first ? tile.x : Math.Max(m_maxGridX, tile.x);
            m_maxGridY = first ? tile.y : Math.Max(m_maxGridY, tile.y);
        }
    }
}
