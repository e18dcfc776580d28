using Radiant.Boxes;

/// <summary>
/// Set up by PrefabRegistry with the key a prefab was instantiated for.
/// </summary>
public interface IPrefabInitializer<T>
{
    void Setup(T key);
}

/// <summary>
/// A level editor tool: what a click on a tile changes.
/// </summary>
public interface IManipulator
{
    TileChanges Manipulate(Tile tile);
}

public interface IUnityEnemy
{
    BoardObjectType Type { get; }

    void KillHeroPhysical(UnityHero hero);
}
