namespace Radiant.Core.Conditon
{
    /// <summary>
    /// A test on a game state. Name identifies it; CodeRepresentation is how program text writes it.
    /// </summary>
    public abstract class AConditional<T>
    {
        protected AConditional(string name, string codeRepresentation)
        {
            Name = name;
            CodeRepresentation = codeRepresentation;
        }

        public string Name { get; private set; }

        public string CodeRepresentation { get; private set; }

        public abstract bool CheckCondition(T gameState);
    }
}
