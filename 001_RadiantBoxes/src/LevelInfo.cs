/*
 * Bundles a level: a saved board snapshot, a toolbox setup mapping action types to counts, and two
 * token-count thresholds. The parameterless constructor leaves SavedGameBoard null, so
 * GetGameBoard fails until it is set. Each call builds a new board from the snapshot.
 */
using System.Collections.Generic;
using Radiant.Boxes.Action;

namespace Radiant.Boxes
{
    public class LevelInfo
    {
        public LevelInfo()
        {
        }

        public LevelInfo(BoxesGameBoard gameBoard, Dictionary<ActionType,int> toolBoxSetup, int optimalTokenCount, int subOptimalTokenCount)
        {
            SavedGameBoard = new SavedGameBoard(gameBoard);
            ToolBoxSetup = toolBoxSetup;
            OptimalTokenCount = optimalTokenCount;
            SubOptimalTokenCount = subOptimalTokenCount;
        }

        public SavedGameBoard SavedGameBoard { get; set; }

        public int OptimalTokenCount { get; set; }

        public int SubOptimalTokenCount { get; set; }

        public BoxesGameBoard GetGameBoard()
        {
            return SavedGameBoard.ToGameBoard();
        }

        public Dictionary<ActionType,int> ToolBoxSetup { get; set; }
    }
}
