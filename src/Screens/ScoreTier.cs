/*
 * A value type for one scoring tier that holds descriptive strings, an enabled flag and a weight,
 * plus bonuses derived from the weight at fixed percentages. A shared Default has empty strings
 * and zero weight.
 */
using System;

using App.Security;

namespace Screens
{
    internal struct ScoreTier
    {
        public string Name;
        public string ShortName;
        public string Title;
        public string Category;
        public string Owner;
        public string Summary;
        public double Weight;
        public string Notes;
        public string Link;
        public bool Enabled;

        /// <summary>
        /// The static is built once, and because the type is a struct, Default hands out a copy, so
        /// edits to the returned value leave it unchanged.
        /// </summary>
        private static ScoreTier _default = new ScoreTier(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0d);

        public ScoreTier(string name, string title, string category, string owner, string summary, string link, double weight)
        {
            Name = name;
            // ShortName is the text before the first dot plus a fixed suffix, so "a.b" gives "a"
            // plus the suffix. A name without a dot keeps the whole name, and a null name throws.
            ShortName = name == string.Empty ? string.Empty : name.Split('.')[0] + StringDecryptor.DecryptString2(988);
            Title = title;
            Category = category;
            Owner = owner;
            Summary = summary;
            Weight = weight;
            Notes = string.Empty;
            Link = link;
            Enabled = false;
        }

        public static ScoreTier Default { get { return _default; } }

        public double CurrentWeight { get { return Weight; } }

        /// <summary>
        /// A weight of 200 gives bonuses of 220, 250 and 300.
        /// </summary>
        public double LowBonus { get { return Weight / 100d * 110d; } }

        public double MidBonus { get { return Weight / 100d * 125d; } }

        public double HighBonus { get { return Weight / 100d * 150d; } }
    }
}
