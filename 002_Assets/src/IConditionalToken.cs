using Radiant.Boxes;
using Radiant.Boxes.Condition;

namespace Assets.Code.Token
{
    /// <summary>
    /// A token with a colour condition, which the colour picker sets.
    /// </summary>
    public interface IConditionalToken
    {
        ConditionType ConditionType { get; set; }

        BoxesConditional Condition { get; }

        void ShowGlow();

        void HideGlow();
    }
}
