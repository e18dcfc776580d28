/*
 * Defines the program's actions and what each does to a board. A move returns a new board with the
 * hero one tile on and any pushed row shifted, marking the hero killed when the move ends badly.
 * Blocks inherit a Perform that returns the board unchanged. Instead, before each pass they tell
 * the tree whether to enter their inside branch. If asks once; RepeatUntil and RepeatTimes are
 * loops.
 */
namespace Radiant.Boxes.Action
{
    using System;
    using Radiant.Core;
    using Radiant.Core.Actions;

    /// <summary>
    /// Actions keep reference equality: the game maps each action instance to its block.
    /// </summary>
    public abstract class ABoxesAction : IAction<BoxesGameBoard>
    {
        protected ABoxesAction(ActionType type)
        {
            Type = type;
        }

        public ActionType Type { get; private set; }

        public string Name
        {
            get { return Type.ToString(); }
        }

        public virtual BoxesGameBoard Perform(BoxesGameBoard board)
        {
            return board;
        }
    }

    public abstract class SimpleAction : ABoxesAction
    {
        protected SimpleAction(ActionType type)
            : base(type)
        {
        }
    }

    public class MoveAction : SimpleAction
    {
        /// <summary>
        /// One offset is plus or minus 1 and the other stays 0; North is +Y and East is +X.
        /// </summary>
        private readonly int _dx;
        private readonly int _dy;

        public MoveAction(ActionType moveType)
            : base(moveType)
        {
            switch (moveType)
            {
                case ActionType.MoveNorth: _dy = 1; break;
                case ActionType.MoveSouth: _dy = -1; break;
                case ActionType.MoveEast: _dx = 1; break;
                case ActionType.MoveWest: _dx = -1; break;
                default: throw new ArgumentException("Not a move: " + moveType, "moveType");
            }
        }

        /// <summary>
        /// The hero steps one tile. A row of movable objects in front that does not kill is pushed
        /// one tile; the last one is removed when it leaves the board or lands on a trap. The hero
        /// dies off the board, on a trap, on an enemy or on a tile an enemy covers after the move.
        /// </summary>
        public override BoxesGameBoard Perform(BoxesGameBoard board)
        {
            // Without a hero, or once the game is over, the move does nothing and returns the same
            // board.
            if (!board.ContainsHero || board.IsGameOver) return board;

            var from = board.HeroLocation;
            var to = Next(from);
            // An editable copy; the given board stays unchanged and the result is built from this
            // copy.
            var objects = board.BoardObjects.ToDictionary();
            // BoardObjects reads null both for an empty cell and for a cell off the board.
            var hit = board.BoardObjects[to];
            if (hit != null && hit.IsMovable && !hit.KillsHero)
            {
                // Pushing before the hero is placed matters, because otherwise the hero's entry at
                // to would be moved along with the row.
                Push(board, objects, to);
            }
            objects.Remove(from);
            objects[to] = board.BoardObjects[from];

            var moved = board.WithBoardObjects(objects);
            // Tiles are the same on both boards, so the old board is asked for the target tile.
            // The enemy check uses the moved board, which already holds the pushed objects and the
            // hero in their new cells.
            if (!board.WithinBoardBounds(to) || BoxesGameBoard.IsDeathTile(board.Tiles[to]) ||
                (hit != null && hit.KillsHero) || moved.IsTileCoveredByEnemy(to))
            {
                return moved.SetHeroIsKilled();
            }
            return moved;
        }

        private void Push(BoxesGameBoard board, System.Collections.Generic.Dictionary<Location, ABoxesBoardObject> objects, Location first)
        {
            // Walks forward from first while the next cell holds a movable object; an empty or
            // off-board cell reads null and ends the row.
            var last = first;
            while (board.BoardObjects[Next(last)] != null && board.BoardObjects[Next(last)].IsMovable)
            {
                last = Next(last);
            }

            var end = Next(last);
            // The last object of the row survives only if the cell past it is on the board and no
            // death tile.
            var lands = board.WithinBoardBounds(end) && !BoxesGameBoard.IsDeathTile(board.Tiles[end]);
            // Shifts from the far end back toward the hero, so no object is written over before it
            // moves. Example: moving east with boxes at (1,0) and (2,0) on a board 3 wide, end is
            // (3,0), off the board, so the box at (2,0) is removed and the one at (1,0) moves to
            // (2,0).
            for (var location = last; ; location = new Location(location.X - _dx, location.Y - _dy))
            {
                var pushed = objects[location];
                objects.Remove(location);
                if (location != last || lands)
                {
                    objects[Next(location)] = pushed;
                }
                if (location == first) break;
            }
        }

        private Location Next(Location location)
        {
            return new Location(location.X + _dx, location.Y + _dy);
        }
    }

    public class IfAction : ABoxesAction, IConditionalAction<BoxesGameBoard, BoxesConditional>, ITwoBranchAction<BoxesGameBoard>
    {
        public IfAction(BoxesConditional condition)
            : base(ActionType.If)
        {
            Condition = condition;
        }

        public BoxesConditional Condition { get; private set; }

        public bool IsLoop
        {
            get { return false; }
        }

        public bool EnterInside(BoxesGameBoard board, int passesDone)
        {
            // passesDone is ignored; IsLoop is false, so the tree asks only once.
            return Condition.CheckCondition(board);
        }
    }

    /// <summary>
    /// Tests before every pass and stops once the condition holds.
    /// </summary>
    public class RepeatUntilAction : ABoxesAction, IConditionalAction<BoxesGameBoard, BoxesConditional>, ITwoBranchAction<BoxesGameBoard>
    {
        public RepeatUntilAction(BoxesConditional condition)
            : base(ActionType.RepeatUntil)
        {
            Condition = condition;
        }

        public BoxesConditional Condition { get; private set; }

        public bool IsLoop
        {
            get { return true; }
        }

        public bool EnterInside(BoxesGameBoard board, int passesDone)
        {
            // Enters while the condition is false; if it already holds at the first test, the
            // inside never runs.
            return !Condition.CheckCondition(board);
        }
    }

    public class RepeatTimesAction : ABoxesAction, ITwoBranchAction<BoxesGameBoard>
    {
        public RepeatTimesAction(int repeatCount)
            : base(ActionType.RepeatTimes)
        {
            RepeatCount = repeatCount;
        }

        public int RepeatCount { get; private set; }

        public bool IsLoop
        {
            get { return true; }
        }

        public bool EnterInside(BoxesGameBoard board, int passesDone)
        {
            // Example for RepeatCount 2: passes 0 and 1 enter and pass 2 stops, so the block
            // records three steps around its two passes.
            return passesDone < RepeatCount;
        }
    }
}
