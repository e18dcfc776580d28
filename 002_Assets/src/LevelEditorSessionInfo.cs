/*
 * Holds the data of a level editor session: past boards, past operations, the toolbox selection
 * and the camera position.
 */
using System.Collections.Generic;
using Radiant.Core;
using Radiant.Boxes;
using UnityEngine;
using Radiant.Boxes.Action;

public class LevelEditorSessionInfo
{
	public IEnumerable<SavedGameBoard> BoardHistory { get; set; }

    public IEnumerable<LevelEditorOperation> OperationHistory { get; set; }

    public Dictionary<ToolboxComponentType, IEnumerable<ActionType>> ToolBoxSelection { get; set; }

	public Vector3 CameraPosition { get; set; }
}
