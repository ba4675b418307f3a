using System;
using System.Collections.Generic;

namespace App.Launcher
{
    /// <summary>
    /// The player's profile (Config.Profile / Config.Progress).
    /// </summary>
    public class Session
    {
        public string Name;
        public string Id;
        public int ard;
        public int are;
        /// <summary>Achievement bits 1 to 20.</summary>
        public int Achievements;
        public bool arh;
        internal int unlockedCount;
        internal Dictionary<string, int> values = new Dictionary<string, int>();
        internal Dictionary<string, int> ranks = new Dictionary<string, int>();
        internal Dictionary<string, double> bestTimes = new Dictionary<string, double>();

        /// <summary>
        /// True when a profile has been created.
        /// </summary>
        public bool IsCreated()
        {
            return !string.IsNullOrEmpty(Id);
        }

        public void SetValue(string key, int value)
        {
            values[key] = value;
        }

        /// <summary>
        /// The name, as the author of the levels saved in the editor.
        /// </summary>
        public string Category
        {
            get { return Name; }
        }

        /// <summary>
        /// The id, as the owner of the levels saved in the editor.
        /// </summary>
        public string Owner
        {
            get { return Id; }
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
