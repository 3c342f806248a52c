// The start: one command a line, read from standard input until quit or its end.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var game = new Game();
            Console.WriteLine(game.Display());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Console.WriteLine(game.Execute(line));
        }
    }
}
