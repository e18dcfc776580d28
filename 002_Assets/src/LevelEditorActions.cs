/*
 * Turns a click on an editor tile into a TileChanges value. That value says whether to paint a
 * tile type or place a board object. A TileManipulator is set up once with either a tile type or
 * an object type, which chooses its mode. After that, each Manipulate call returns the matching
 * change.
 */
using Radiant.Core;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using Radiant.Commands;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Each factory sets PlacingBoardObject, which tells tile painting apart from object placement.
/// </summary>
public struct TileChanges
{
    public TileType TileType { get; set; }

    public ABoxesBoardObject BoardObject { get; set; }

    public bool PlacingBoardObject { get; set; }

    public bool PlacingHero { get; set; }

    public bool PlacingVictoryObject { get; set; }

    public static TileChanges PlacingObject(ABoxesBoardObject BoardObject)
    {
        return new TileChanges { PlacingBoardObject = true, BoardObject = BoardObject, PlacingHero = false };
    }

    /// <summary>
    /// BoardObject is left null here; the victory flag marks the case instead.
    /// </summary>
    public static TileChanges PlaceVictoryObject()
    {
        return new TileChanges { PlacingBoardObject = true, PlacingVictoryObject = true, PlacingHero = false };
    }

    public static TileChanges PlacingTile(TileType tileType)
    {
        return new TileChanges { PlacingBoardObject = false, TileType = tileType, PlacingHero = false };
    }
}

public class TileManipulator : MonoBehaviour, IManipulator
{
    public TileType TileType { get; protected set; }

    public BoardObjectType ObjectToPlace { get; protected set; }

    public bool IsPlacingObject { get; protected set; }

    /// <summary>
    /// The cases are tested in order. PlayerCharacter gives the hero singleton, Victory gives the
    /// victory flag, and any other type except None gives a new object from BoardFactory. None
    /// gives an object change with a null object.
    /// </summary>
    public virtual TileChanges Manipulate(Tile tile)
    {
        if (IsPlacingObject)
        {
            if (ObjectToPlace == BoardObjectType.PlayerCharacter)
            {
                return new TileChanges
                {
                    PlacingBoardObject = true,
                    PlacingHero = true,
                    BoardObject = BoxesHero.Instance,
                };
            }
            if (ObjectToPlace == BoardObjectType.Victory)
            {
                return TileChanges.PlaceVictoryObject();
            }
            if (ObjectToPlace != BoardObjectType.None)
            {
                return TileChanges.PlacingObject(BoardFactory.Get(ObjectToPlace));
            }
            return TileChanges.PlacingObject(null);
        }
        return TileChanges.PlacingTile(TileType);
    }

    /// <summary>
    /// Turning the Toggle on marks this manipulator as the current choice in the UI.
    /// </summary>
    public virtual void Select()
    {
        GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// Setting up with a tile type puts the manipulator into tile mode, and the tile type's enum
    /// name becomes the label.
    /// </summary>
    public virtual void Setup(TileType tileType)
    {
        IsPlacingObject = false;
        TileType = tileType;
        GetComponentInChildren<Text>().text = tileType.ToString();
    }

    /// <summary>
    /// Setting up with an object type puts the manipulator into object mode, and the object type's
    /// enum name becomes the label.
    /// </summary>
    public virtual void Setup(BoardObjectType objectToPlace)
    {
        IsPlacingObject = true;
        ObjectToPlace = objectToPlace;
        GetComponentInChildren<Text>().text = objectToPlace.ToString();
    }
}
