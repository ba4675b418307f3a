using System;
using System.Collections.Generic;

namespace App.Launcher
{
    /// <summary>
    /// The player's profile (Config.apv / Config.Progress).
    /// </summary>
    public class Session
    {
        /// <summary>Name.</summary>
        public string arb;
        /// <summary>Id.</summary>
        public string arc;
        public int ard;
        public int are;
        /// <summary>Achievement bits 1 to 20.</summary>
        public int arf;
        public bool arh;
        internal int unlockedCount;
        internal Dictionary<string, int> values = new Dictionary<string, int>();
        internal Dictionary<string, int> ranks = new Dictionary<string, int>();
        internal Dictionary<string, double> bestTimes = new Dictionary<string, double>();

        /// <summary>
        /// True when a profile has been created.
        /// </summary>
        public bool art()
        {
            return !string.IsNullOrEmpty(arc);
        }

        public void asj(string key, int value)
        {
            values[key] = value;
        }

        /// <summary>
        /// The name, as the author of the levels saved in the editor.
        /// </summary>
        public string Category
        {
            get { return arb; }
        }

        /// <summary>
        /// The id, as the owner of the levels saved in the editor.
        /// </summary>
        public string Owner
        {
            get { return arc; }
        }

        public int UnlockedCount
        {
            get { return unlockedCount; }
        }

        /// <summary>
        /// Unlocks the pages below count; pages once unlocked stay so.
        /// </summary>
        public void SetUnlockedCount(int count)
        {
            unlockedCount = Math.Max(unlockedCount, count);
        }

        public int GetRank(string id)
        {
            int rank;
            return ranks.TryGetValue(id, out rank) ? rank : 0;
        }

        public double GetBestTime(string id)
        {
            double time;
            return bestTimes.TryGetValue(id, out time) ? time : 0d;
        }

        /// <summary>
        /// Keeps a finished level's time and rank when no time is kept yet or the time beats it.
        /// </summary>
        public void SetBestTime(string id, double time, int rank)
        {
            double best;
            if (bestTimes.TryGetValue(id, out best) && best <= time)
                return;
            bestTimes[id] = time;
            ranks[id] = rank;
        }
    }
}
