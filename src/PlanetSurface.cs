/*
 * Models a planet's surface as a grid of tiles, each with an efficiency level, and finds the
 * Factory children placed on it by their Position. Awake generates a random grid from global
 * settings by drawing tiles from a weighted pool; Load, when a save exists, replaces that grid and
 * restores factory positions. Factory lookups scan the planet's children every time through one
 * static buffer shared by all surfaces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlanetTile
{
    /// <summary>
    /// Tiles keep a link to their surface and a fixed grid position; only Efficiency can change.
    /// </summary>
    public readonly PlanetSurface Planet;
    public readonly Vector2Int Position;
    public EfficiencyLevel Efficiency;

    public PlanetTile(PlanetSurface planet, Vector2Int position, EfficiencyLevel efficiency)
    {
        Planet = planet;
        Position = position;
        Efficiency = efficiency;
    }
}

public struct FactoryMovedEventArgs
{
    public readonly Factory Factory;
    public readonly Vector2Int OldPosition;
    public readonly Vector2Int NewPosition;

    public FactoryMovedEventArgs(Factory factory, Vector2Int oldPos, Vector2Int newPos)
    {
        Factory = factory;
        OldPosition = oldPos;
        NewPosition = newPos;
    }
}

public class PlanetSurface : PeriodicBehavior, ISaveLoadable
{
    /// <summary>
    /// Shared by every surface and cleared before each use, so a caller must not keep its contents
    /// across another lookup.
    /// </summary>
    private static List<Factory> s_factoryBuffer = new List<Factory>();

    /// <summary>
    /// Indexed [x][y]; made by Generate in Awake.
    /// </summary>
    private PlanetTile[][] m_tiles;

    private Planet m_planet;
    public Planet Planet { get { return m_planet; } }

    public event Action<PlanetSurface, FactoryMovedEventArgs> OnFactoryMoved;

    public int Width { get { return m_tiles.Length; } }
    /// <summary>
    /// Taken from the first column, since each column is built with the same length; an empty grid
    /// has height 0.
    /// </summary>
    public int Height { get { return m_tiles.Length > 0 ? m_tiles[0].Length : 0; } }
    #region Save/Load

    /// <summary>
    /// Format: width, height, each tile's efficiency level column by column, then the factory
    /// count and each factory's reference and tile.
    /// </summary>
    public void Save(SaveWriter writer)
    {
        writer.Write(Width);
        writer.Write(Height);
        foreach (PlanetTile[] column in m_tiles)
            foreach (PlanetTile tile in column)
                writer.Write(tile.Efficiency.Level);
        s_factoryBuffer.Clear();
        GetComponentsInChildren<Factory>(s_factoryBuffer);
        writer.Write(s_factoryBuffer.Count);
        foreach (Factory factory in s_factoryBuffer)
        {
            writer.WriteReference(factory);
            writer.Write(factory.Position.x);
            writer.Write(factory.Position.y);
        }
    }

    public void Load(SaveReader reader)
    {
        // The first int is the width and sizes the outer array; every column is then built with
        // the saved height.
        m_tiles = new PlanetTile[reader.ReadInt32()][];
        int height = reader.ReadInt32();
        for (int x = 0; x < m_tiles.Length; ++x)
        {
            m_tiles[x] = new PlanetTile[height];
            for (int y = 0; y < height; ++y)
                m_tiles[x][y] = new PlanetTile(this, new Vector2Int(x, y), new EfficiencyLevel(reader.ReadInt32()));
        }
        // Factories are matched through the save's references; positions are read even when a
        // reference is missing so the stream stays aligned.
        int factoryCount = reader.ReadInt32();
        for (int i = 0; i < factoryCount; i++)
        {
            Factory factory = reader.ReadReference<Factory>();
            Vector2Int position = new Vector2Int(reader.ReadInt32(), reader.ReadInt32());
            if (factory)
                factory.Position = position;
        }
    }

    public void PostLoad()
    {
    }
    #endregion


    protected override void Awake()
    {
        base.Awake();
        m_planet = GetComponent<Planet>();
        // A loaded surface replaces this grid in Load.
        Generate();
    }

    public bool IsInRange(Vector2Int position)
    {
        // Check this before GetTile, which indexes the arrays directly.
        return position.x >= 0 && position.y >= 0
            && position.x < Width && position.y < Height;
    }

    public void NotifyFactoryMoved(Factory factory, Vector2Int oldPos, Vector2Int newPos)
    {
        if (OnFactoryMoved != null)
            OnFactoryMoved(this, new FactoryMovedEventArgs(factory, oldPos, newPos));
    }

    public Vector2Int GetPositionForNewFactory()
    {
        List<Vector2Int> availablePositions = new List<Vector2Int>();

        for (int x = 0; x < m_tiles.Length; ++x)
        {
            for (int y = 0; y < m_tiles[x].Length; ++y)
            {
                // Each call rescans every child factory, so this loop costs tiles times factories.
                if(GetFactoryAt(x, y) == null)
                    availablePositions.Add(new Vector2Int(x, y));
            }
        }

        // Picks one free tile at random from those collected.
        return RandomUtility.Element(availablePositions);
    }

    public Factory GetFactoryAt(Vector2Int position)
    {
        s_factoryBuffer.Clear();
        GetComponentsInChildren<Factory>(s_factoryBuffer);

        foreach (Factory f in s_factoryBuffer)
        {
            if (f.Position == position)
                return f;
        }

        return null;
    }

    public Factory GetFactoryAt(int x, int y)
    {
        return GetFactoryAt(new Vector2Int(x, y));
    }

    public void Generate()
    {
        // A pool of efficiency levels that tiles draw from without replacement.
        List<EfficiencyLevel> efficiencyBuffers = new List<EfficiencyLevel>();

        // Generate array containing valid efficiencies.
        int planetArea = GlobalManager.Instance.GlobalData.PlanetArea;
        int efficiencyWeight = GlobalManager.Instance.GlobalData.TotalEfficiencyWeight;
        // Starts at Spotty and walks each efficiency level defined in global data.
        for (EfficiencyLevel level = EfficiencyLevel.Spotty; level < GlobalManager.Instance.GlobalData.FactoryEfficiencies.Length; level++)
        {
            EfficiencyLevelData data = GlobalManager.Instance.GlobalData.FactoryEfficiencies[level];
            if (data.OccurenceWeight > 0)
            {
                // Each level with a positive weight gets at least one entry. Example: area 10 and
                // three levels weighted 1 each (total 3) give floor(10 * 1 / 3) = 3 entries
                // apiece, 9 in all, and the padding loop adds one Spotty to reach 10.
                int expectedCount = Mathf.Max(1, Mathf.FloorToInt(planetArea * data.OccurenceWeight / efficiencyWeight));
                for (int i = 0; i < expectedCount; i++)
                    efficiencyBuffers.Add(level);
            }
        }

        // Complement the list if there are too many cells.
        while (efficiencyBuffers.Count < planetArea)
            efficiencyBuffers.Add(EfficiencyLevel.Spotty);

        // Generate random tile data.
        m_tiles = new PlanetTile[GlobalManager.Instance.GlobalData.PlanetTileSize.x][];
        for (int x = 0; x < m_tiles.Length; ++x)
        {
            m_tiles[x] = new PlanetTile[GlobalManager.Instance.GlobalData.PlanetTileSize.y];
            for (int y = 0; y < m_tiles[x].Length; ++y)
            {
                // Drawing a random entry and removing it makes the grid's mix of levels follow the
                // pool rather than independent rolls.
                int effiecencyIndex = RandomUtility.Index(efficiencyBuffers);
                m_tiles[x][y] = new PlanetTile(this, new Vector2Int(x, y), efficiencyBuffers[effiecencyIndex]);
                efficiencyBuffers.RemoveAt(effiecencyIndex);
            }
        }
    }

    public PlanetTile GetTile(Vector2Int position)
    {
        // No bounds check; an out-of-range position throws, so test with IsInRange first.
        return m_tiles[position.x][position.y];
    }

    public PlanetTile GetTile(int x, int y)
    {
        return m_tiles[x][y];
    }
}
