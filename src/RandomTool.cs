using System;

namespace GOLib.Tool
{
    /// <summary>
    /// Random numbers.
    /// </summary>
    public class RandomTool
    {
        private static Random random = new Random();

        /// <summary>
        /// A number from min up to max, max excluded.
        /// </summary>
        public static int Int(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
