/*
 * Conditions that are evaluated on a boxes board. BoxesConditional passes the condition type's
 * text as the base name and also keeps the type. StandsOnTile holds when the tile at the hero's
 * location matches the tile type it was given.
 */
using System;
using Radiant.Boxes.Condition;

namespace Radiant.Boxes
{
    public abstract class BoxesConditional : Core.Conditon.AConditional<BoxesGameBoard>
    {
        protected BoxesConditional(ConditionType type, string codeRepresentation)
            : base(type.ToString(), codeRepresentation)
        {
            Type = type;
        }

        public ConditionType Type { get; set; }
    }

    public class StandsOnTile : BoxesConditional
    {
        private readonly TileType _tiletype;

        public StandsOnTile(ConditionType type, TileType tiletype, string codeRepresentation)
            : base(type, codeRepresentation)
        {
            _tiletype = tiletype;
        }

        public TileType Color
        {
            get { return _tiletype; }
        }

        /// <summary>
        /// Compares the tile at the hero's current location with the stored tile type; the
        /// condition type plays no part in the check.
        /// </summary>
        public override Boolean CheckCondition(BoxesGameBoard gameState)
        {
            return gameState.Tiles[gameState.HeroLocation] == _tiletype;
        }
    }
}
