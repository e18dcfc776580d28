/*
 * Maps each of the four tile-colour condition types to one shared StandsOnTile check, so
 * conditions are looked up rather than built.
 */
namespace Radiant.Boxes.Condition
{
    using System.Collections.Generic;

    public static class ConditionalFactory
    {
        /// <summary>
        /// Uses the dictionary indexer, so a ConditionType outside the four entries throws
        /// KeyNotFoundException.
        /// </summary>
        public static BoxesConditional GetCondition(ConditionType conditionType)
        {
            return s_conditions[conditionType];
        }

        public static readonly StandsOnTile OnBlue = new StandsOnTile(ConditionType.OnBlueTile, TileType.BlueTile, "OnBlue");
        public static readonly StandsOnTile OnGreen = new StandsOnTile(ConditionType.OnGreenTile, TileType.GreenTile, "OnGreen");
        public static readonly StandsOnTile OnRed = new StandsOnTile(ConditionType.OnRedTile, TileType.RedTile, "OnRed");
        public static readonly StandsOnTile OnYellow = new StandsOnTile(ConditionType.OnYellowTile, TileType.YellowTile, "OnYellow");
                
        /// <summary>
        /// Declared after the four fields because static initializers run in order; placed first,
        /// it would store null values.
        /// </summary>
        private static readonly Dictionary<ConditionType, BoxesConditional> s_conditions = new Dictionary<ConditionType, BoxesConditional>
        {
            { ConditionType.OnBlueTile, OnBlue },
            { ConditionType.OnGreenTile, OnGreen },
            { ConditionType.OnRedTile, OnRed },
            { ConditionType.OnYellowTile, OnYellow }
        };
    }
}
