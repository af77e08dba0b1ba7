using System;

namespace GOLib.Tool
{
    /// <summary>
    /// Random whole numbers for the game's effects and choices.
    /// </summary>
    public class RandomTool
    {
        private static Random random = new Random();

        /// <summary>
        /// A number from min to max, max excluded.
        /// </summary>
        public static int Int(int min, int max)
        {
            return random.Next(min, max);
        }

        /// <summary>
        /// A number from min to max, both included.
        /// </summary>
        public static int IntRange(int min, int max)
        {
            return random.Next(min, max + 1);
        }
    }
}
