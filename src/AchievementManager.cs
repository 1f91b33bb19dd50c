/*
 * Keeps the names of unlocked achievements in a set, adding one per call. Unlocking the same
 * achievement again leaves a single entry.
 */
using System.Collections.Generic;

namespace Achievements
{
    /// <summary>
    /// Records the achievements the player unlocks.
    /// </summary>
    public class AchievementManager : SingletonMonoBehaviour<AchievementManager>
    {
        public readonly HashSet<string> Unlocked = new HashSet<string>();

        public void CompleteStatue(int statueNumber)
        {
            // For example, statue number 2 gives "CompleteStatue2"; the number is used exactly as
            // passed.
            Unlocked.Add("CompleteStatue" + statueNumber);
        }

        public void UnlockEndlessCity()
        {
            Unlocked.Add("EndlessCity");
        }

        public void UnlockEndlessWreck()
        {
            Unlocked.Add("EndlessWreck");
        }

        public void UnlockEndlessRuins()
        {
            Unlocked.Add("EndlessRuins");
        }

        public void UnlockEndlessMines()
        {
            Unlocked.Add("EndlessMines");
        }
    }
}
