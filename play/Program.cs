// The start: does Unity's part for this game. Builds the main scene in code, points the game at the
// server stand-in, runs the frame loop in real time and reads typed commands from standard input.
using System;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("play: scene builder not yet in");
            return 0;
        }
    }
}
