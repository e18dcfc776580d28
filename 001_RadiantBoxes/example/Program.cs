/*
 * Demonstrates the rules library end to end: it parses a board layout and prints it, and parses
 * programs in the code and the compact form, printing them back or the parser's refusal. It then
 * runs programs on boards step by step and gives a verdict for each, and writes a log entry with
 * logging on and then off. Each run parses its own board. Perform never changes the board it is
 * given, so one board serves both the run and the verdict.
 */
using System;
using System.Linq;
using Radiant;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core.ActionTree;

/// <summary>
/// The rules library at work: a board layout, programs in both printed forms, runs with the game
/// rules and logging.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.WriteLine("== 1. Board layout");
        var layout = ". . V\n. D .\nP . .";
        Console.WriteLine(layout);
        var parsed = BoardFactory.ParseBoard(layout);
        Console.WriteLine("parses to a " + parsed.BoardWidth + "x" + parsed.BoardHeight + " board:");
        Console.Write(parsed);

        Console.WriteLine();
        Console.WriteLine("== 2. Programs");
        // Code form with line breaks, semicolons and empty parentheses. Size is 5: MoveNorth 1,
        // the If block 1, its MoveEast 1, RepeatTimes 1 and its MoveWest 1.
        ShowProgram("MoveNorth();\nIf (OnRed)\n{\n    MoveEast();\n}\nRepeatTimes (2)\n{\n    MoveWest();\n}");
        ShowProgram("MoveNorth If(OnRedTile){MoveEast}RepeatTimes(2){MoveWest}");
        ShowProgram("RepeatUntil(OnYellow) { MoveWest }");
        ShowProgram("MoveNorth If(OnPurple){MoveEast}");
        // Refused because the inside branch reaches the end of the text, so the expected '}' finds
        // no token and the message says the program ends too early.
        ShowProgram("RepeatUntil(OnYellow) { MoveWest");

        Console.WriteLine();
        Console.WriteLine("== 3. Runs");
        Run("wins", layout, "MoveEast(); MoveEast(); MoveNorth(); MoveNorth();");
        Run("walks into a trap", layout, "MoveEast MoveNorth MoveNorth");
        Run("the enemy at the top right looks 2 tiles south and sees the hero", ". . . E2S\nP . . .\n. . . .\n. . . .", "MoveEast MoveEast MoveEast");
        Run("pushes a box into a trap", ". . . .\nP # . D\n. . . V\n. . . .", "MoveEast MoveEast MoveSouth MoveEast");
        Run("If", ". . V\n. . Y\nP . .", "MoveEast MoveEast MoveNorth If(OnYellow){MoveNorth}");
        Run("RepeatUntil", ". . . .\nP . . YV\n. . . .\n. . . .", "RepeatUntil(OnYellow) { MoveEast }");

        Console.WriteLine();
        Console.WriteLine("== 4. Logging");
        Logger.Enabled = true;
        var tree = new BoxesActionTree(BoxesParser.ParseTree("MoveEast MoveEast MoveNorth MoveNorth"));
        var board = BoardFactory.ParseBoard(layout);
        // Perform and IsCorrectSolution both get the same starting board, which Perform leaves
        // unchanged.
        Logger.Info("Run finished", new { Program = tree.ToCompactString(), Steps = tree.Perform(board).Count(), Won = tree.IsCorrectSolution(board) });
        Console.WriteLine("enabled: " + Logger.Log.Count() + " entry");
        Console.Write(Logger.Log.Last());
        Logger.Enabled = false;
        Logger.Info("Run finished", new { Program = tree.ToCompactString() });
        Console.WriteLine("disabled: still " + Logger.Log.Count() + " entry");
    }

    private static void ShowProgram(string code)
    {
        Console.WriteLine("-- " + code.Replace("\n", " "));
        IActionTreeNode<BoxesGameBoard, ABoxesAction> root;
        // TryParseTree drops the exception, so on failure ParseTree is called again only to get
        // the message to print.
        if (!BoxesParser.TryParseTree(code, out root))
        {
            try
            {
                BoxesParser.ParseTree(code);
            }
            catch (FormatException e)
            {
                Console.WriteLine("refused: " + e.Message);
            }
            return;
        }
        var tree = new BoxesActionTree(root);
        Console.WriteLine("code form:");
        Console.WriteLine(tree);
        Console.WriteLine("compact form: " + tree.ToCompactString());
        Console.WriteLine("size: " + tree.Size);
    }

    private static void Run(string title, string layout, string code)
    {
        var board = BoardFactory.ParseBoard(layout);
        var tree = new BoxesActionTree(BoxesParser.ParseTree(code));
        Console.WriteLine("-- " + title + ": " + tree.ToCompactString());
        Console.Write(board);
        int step = 1;
        foreach (var pair in tree.Perform(board))
        {
            // Blocks record a step for each test with the board unchanged, so an If or each loop
            // pass shows as its own numbered step; step++ numbers from 1.
            Console.WriteLine("step " + step++ + ": " + pair.Action.Name + (pair.GameBoard.HeroKilled ? " (hero killed)" : ""));
            Console.Write(pair.GameBoard);
        }
        // The verdict is asked of the starting board, not of the last step's board.
        Console.WriteLine("verdict: " + (tree.IsCorrectSolution(board) ? "solved" : "not solved"));
    }
}
