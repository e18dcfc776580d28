using Radiant.Boxes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tile manipulator for the line of sight enemies.
/// </summary>
public class LevelEditorLineOfSigthtEnemyPlacer : TileManipulator
{
    private const float EXPANDED_HEIGHT = 64f;
    private const float COLLAPSED_HEIGHT = 21f;

    private Direction _visionDirection;
    private LayoutElement _layoutElement;

    /// <summary>
    /// Gets or sets the lenth of the viuin of the enemy.
    /// </summary>
    public float VisionLength { get; set; }

    private void Awake()
    {
        _visionDirection = Direction.North;
        // Default range of 2 tiles, facing north.
        VisionLength = 2;
        _layoutElement = GetComponent<LayoutElement>();
    }

    /// <summary>
    /// Returns the changes to the given Tile that should be executed
    /// by the level editor.
    /// </summary>
    /// <param name="tile">The tile to determine changes for</param>
    /// <returns>The changes to execute on the level editor.</returns>
    public override TileChanges Manipulate(Tile tile)
    {
        return new TileChanges()
        {
            PlacingBoardObject = true,
            BoardObject = new LineOfSightEnemy((int)VisionLength, _visionDirection)
        };
    }

    public void SetDirectionNorth(bool isSelected)
    {
        // Direction toggles also fire when switched off; only the newly selected one sets the
        // direction.
        if (isSelected)
        {
            _visionDirection = Direction.North;
        }
    }

    public void SetDirectionSouth(bool isSelected)
    {
        if (isSelected)
        {
            _visionDirection = Direction.South;
        }
    }

    public void SetDirectionEast(bool isSelected)
    {
        if (isSelected)
        {
            _visionDirection = Direction.East;
        }
    }

    public void SetDirectionWest(bool isSelected)
    {
        if (isSelected)
        {
            _visionDirection = Direction.West;
        }
    }

    public override void Select()
    {
        base.Select();
        // Expands the panel to 64 so the direction and range controls show; collapsed it is 21.
        ToggleValueChanged(true);
    }

    public void ToggleValueChanged(bool value)
    {
        _layoutElement.preferredHeight = value ? EXPANDED_HEIGHT : COLLAPSED_HEIGHT;
    }
}
