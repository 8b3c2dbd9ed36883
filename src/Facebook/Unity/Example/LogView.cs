/*
 * Collects log lines in one static list that MenuBase.HandleResult appends to and Player.Show
 * prints in full.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;

    internal static class LogView
    {
        public static List<string> texts = new List<string>();

        public static void AddLog(string log)
        {
            texts.Add(log);
        }
    }
}
