/*
 * Turns program text into an action tree in two passes. First a regular expression splits the text
 * into tokens and rejects stray characters; then recursive descent builds nodes through
 * ActionFactory. ParseSequence reads one action and parses the rest as that action's next node or,
 * for a block, as its outside branch. It stops at a closing brace or at the end, so each nested
 * sequence ends where its block's '}' is expected. Every syntax error surfaces as a
 * FormatException, which TryParseTree turns into false.
 */
namespace Radiant.Boxes.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Radiant.Boxes.Action;
    using Radiant.Boxes.Condition;
    using Radiant.Core.ActionTree;

    /// <summary>
    /// Reads a program in the code or the compact form that BoxesActionTree prints. Whitespace does
    /// not count and names ignore case:
    ///   sequence := item*
    ///   item     := Move ["(" ")"] [";"]  |  If "(" condition ")" "{" sequence "}"
    ///             | RepeatUntil "(" condition ")" "{" sequence "}"  |  RepeatTimes "(" number ")" "{" sequence "}"
    /// A condition is written by its Name (OnYellowTile) or its CodeRepresentation (OnYellow).
    /// What follows a block becomes its outside branch.
    /// </summary>
    public static class BoxesParser
    {
        /// <summary>
        /// \G ties each match to the end of the previous one, so tokens are contiguous and the
        /// whitespace between them is skipped. A name, a number or one of ( ) { } ; makes a token,
        /// and any other non-space character is captured as bad. Example: "MoveEast();" gives
        /// MoveEast, (, ), ;.
        /// </summary>
        private static readonly Regex s_tokenMatcher = new Regex(@"\G\s*(?:(?<token>[A-Za-z_]\w*|\d+|[(){};])|(?<bad>\S))");

        /// <summary>
        /// Throws FormatException for text that is no program, the empty text included.
        /// </summary>
        public static IActionTreeNode<BoxesGameBoard, ABoxesAction> ParseTree(string code)
        {
            var tokens = new List<string>();
            // Null reads as empty text, which gives no tokens and so fails below as a program with
            // no action.
            foreach (Match match in s_tokenMatcher.Matches(code ?? ""))
            {
                if (match.Groups["bad"].Success)
                {
                    throw new FormatException("Unexpected character '" + match.Groups["bad"].Value + "'");
                }
                tokens.Add(match.Groups["token"].Value);
            }
            int position = 0;
            var root = ParseSequence(tokens, ref position);
            if (root == null)
            {
                throw new FormatException("The program has no action");
            }
            // ParseSequence stops at '}', so a brace with no open block stays unread: "MoveEast }"
            // is refused with Unexpected '}'.
            if (position < tokens.Count)
            {
                throw new FormatException("Unexpected '" + tokens[position] + "'");
            }
            return root;
        }

        public static bool TryParseTree(string code, out IActionTreeNode<BoxesGameBoard, ABoxesAction> node)
        {
            try
            {
                // Only FormatException becomes false; any other exception still propagates to the
                // caller.
                node = ParseTree(code);
                return true;
            }
            catch (FormatException)
            {
                node = null;
                return false;
            }
        }

        private static IActionTreeNode<BoxesGameBoard, ABoxesAction> ParseSequence(List<string> tokens, ref int position)
        {
            // An empty sequence yields null, which becomes a missing next node or an empty branch,
            // as in If(OnYellow){}.
            if (position >= tokens.Count || tokens[position] == "}") return null;

            var name = tokens[position++];
            ActionType type;
            // Enum.TryParse ignores case and also accepts numeric text, so a token starting with a
            // digit is refused here rather than read as an enum value.
            if (!Enum.TryParse(name, true, out type) || char.IsDigit(name[0]))
            {
                throw new FormatException("Unknown action '" + name + "'");
            }
            switch (type)
            {
                case ActionType.MoveNorth:
                case ActionType.MoveEast:
                case ActionType.MoveSouth:
                case ActionType.MoveWest:
                    // Parentheses after a move are optional but must be empty, and the semicolon
                    // after it is optional too.
                    if (Peek(tokens, position) == "(")
                    {
                        Expect(tokens, ref position, "(");
                        Expect(tokens, ref position, ")");
                    }
                    if (Peek(tokens, position) == ";") position++;
                    // The rest of the sequence is parsed first and passed in as the next node, so
                    // the recursion goes as deep as the program is long.
                    return ActionFactory.MakeSimpleNode(type, ParseSequence(tokens, ref position));
                case ActionType.If:
                case ActionType.RepeatUntil:
                case ActionType.RepeatTimes:
                    Expect(tokens, ref position, "(");
                    // Any single token is taken here; whether it is a condition or a count is
                    // checked only after both branches are read.
                    var argument = Next(tokens, ref position);
                    Expect(tokens, ref position, ")");
                    Expect(tokens, ref position, "{");
                    var inside = ParseSequence(tokens, ref position);
                    Expect(tokens, ref position, "}");
                    // The outside branch is parsed before the argument is checked, so an error
                    // later in the text wins: in "If(OnPurple){MoveEast} Jump" the message names
                    // Jump.
                    var outside = ParseSequence(tokens, ref position);
                    if (type == ActionType.If) return ActionFactory.MakeIfNode(ParseCondition(argument), inside, outside);
                    if (type == ActionType.RepeatUntil) return ActionFactory.MakeRepeatUntilNode(ParseCondition(argument), inside, outside);
                    int count;
                    // Only digit tokens can be numbers, so a count is never negative; a name, or
                    // digits beyond the int range, fail to parse and are refused.
                    if (!int.TryParse(argument, out count))
                    {
                        throw new FormatException("RepeatTimes needs a number, not '" + argument + "'");
                    }
                    return ActionFactory.MakeRepeatTimesNode(count, inside, outside);
                // OnStart, MOVE and PARAMETER parse as enum names but are no program action.
                default:
                    throw new FormatException("'" + name + "' is no program action");
            }
        }

        private static BoxesConditional ParseCondition(string text)
        {
            // Tries each condition type in enum order, skipping Unset, and returns the first whose
            // Name or CodeRepresentation matches, ignoring case.
            foreach (ConditionType type in Enum.GetValues(typeof(ConditionType)))
            {
                if (type == ConditionType.Unset) continue;
                var condition = ConditionalFactory.GetCondition(type);
                if (string.Equals(text, condition.Name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(text, condition.CodeRepresentation, StringComparison.OrdinalIgnoreCase))
                {
                    return condition;
                }
            }
            throw new FormatException("Unknown condition '" + text + "'");
        }

        private static string Peek(List<string> tokens, int position)
        {
            // Returns null past the end, so the checks for '(' or ';' simply fail there.
            return position < tokens.Count ? tokens[position] : null;
        }

        private static string Next(List<string> tokens, ref int position)
        {
            // Running out of tokens where more are required is reported here, for example when a
            // block lacks its '}'.
            if (position >= tokens.Count) throw new FormatException("The program ends too early");
            return tokens[position++];
        }

        private static void Expect(List<string> tokens, ref int position, string expected)
        {
            var token = Next(tokens, ref position);
            if (token != expected)
            {
                throw new FormatException("Expected '" + expected + "' but found '" + token + "'");
            }
        }
    }
}
