/*
 * Runs the command line: boots with the first argument as the data folder, prints that folder and
 * the help, then sends each trimmed input line to Run and prints its reply. The loop stops when
 * World.QuitRequested turns true or input ends. Run splits a line into a lower-cased verb and the
 * rest as its argument, then hands the work to Game, World or Input.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: boots the game, then reads one command a line from standard input until quit or
    /// the end of input.
    /// </summary>
    public static class Program
    {
        private const string Help = "commands: tap NAME | wait SECONDS | key escape | look [NAME] | quit";

        public static int Main(string[] args)
        {
            // With no arguments Boot gets null and the default data folder is kept.
            Game.Boot(args.Length > 0 ? args[0] : null);
            Console.WriteLine("data folder: " + Application.persistentDataPath);
            Console.WriteLine(Help);

            string line;
            // QuitRequested is tested before each read, so a quit caused by one command ends the
            // loop without waiting for another line.
            while (!World.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine(Run(line.Trim()));
            }
            // When input ends without a quit, Quit is still called here, so both ways out end with
            // a quit request.
            if (!World.QuitRequested)
            {
                Application.Quit();
            }
            return 0;
        }

        /// <summary>
        /// Runs one command and returns what to print.
        /// </summary>
        public static string Run(string command)
        {
            // Split at most once, so "look Chapters/x y" keeps "Chapters/x y" whole. The remainder
            // can keep leading spaces, which is why the argument is trimmed below.
            string[] parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // Only the verb is lower-cased; the argument keeps its case because Find compares
            // names exactly.
            string verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : string.Empty;
            string argument = parts.Length > 1 ? parts[1].Trim() : null;
            float seconds;

            switch (verb)
            {
                case "tap":
                    // A bare "tap" asks nothing of Game and prints the message with an empty name.
                    GameObject hit = argument == null ? null : Game.Tap(argument);
                    return hit == null ? "nothing to tap named " + argument : "tapped " + Game.PathOf(hit);
                case "wait":
                    // Invariant culture, so "2.5" reads as two and a half seconds whatever the
                    // machine's locale.
                    if (argument == null || !float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return "wait needs seconds, e.g. wait 2";
                    }
                    World.Wait(seconds);
                    return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
                case "key":
                    if (argument == null || argument.ToLowerInvariant() != "escape")
                    {
                        return "the only key is escape";
                    }
                    // Escape is released and then one step runs; the reply tells whether that
                    // frame asked to quit.
                    Input.ReleaseKey(KeyCode.Escape);
                    World.Step();
                    return World.QuitRequested ? "quit" : "escape";
                case "look":
                    return Game.Look(argument);
                case "quit":
                    Application.Quit();
                    return "quit";
                default:
                    // An empty or unknown verb prints the help again.
                    return Help;
            }
        }
    }
}
