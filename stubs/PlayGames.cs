// Stand-in for the Play Games plug-in (GooglePlayGames): activating it makes it the platform behind
// the engine's Social API, whose calls the engine stand-in reports.
using UnityEngine;

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static void Activate()
        {
            Engine.Report("play games: activated");
        }
    }
}
