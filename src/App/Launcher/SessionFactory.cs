/*
 * Creates, writes and reads back a profile as flat string entries in a Database. Create fills a
 * new Session and hands it to Save. Save writes each field and every dictionary entry under its
 * own key, and Load rebuilds a Session by parsing those keys. Numbers are written and parsed with
 * the invariant culture, so a value round-trips whatever the machine's locale.
 */
using System;
using System.Globalization;
using Elder.Core.Storage;

namespace App.Launcher
{
    /// <summary>
    /// Makes the profile and keeps it in the database.
    /// </summary>
    public static class SessionFactory
    {
        /// <summary>
        /// Makes a new profile with the first page unlocked and stores it in the database.
        /// </summary>
        public static Session Create(Database database, string name, int option, int option2)
        {
            Session session = new Session();
            session.Name = name;
            session.Id = Guid.NewGuid().ToString();
            // The stored value is one higher than the option passed in, so option 0 is kept as 1.
            // Load returns the stored value without subtracting.
            session.ard = option + 1;
            session.are = option2;
            session.SetUnlockedCount(1);
            Save(database, ref session);
            return session;
        }

        /// <summary>
        /// Stores the profile in the database; Flush writes it.
        /// </summary>
        public static void Save(Database database, ref Session session)
        {
            database["arb"] = session.Name;
            database["arc"] = session.Id;
            database["ard"] = session.ard.ToString(CultureInfo.InvariantCulture);
            database["are"] = session.are.ToString(CultureInfo.InvariantCulture);
            database["arf"] = session.Achievements.ToString(CultureInfo.InvariantCulture);
            // bool.ToString gives "True" or "False", which bool.TryParse in Load reads back
            // case-insensitively.
            database["arh"] = session.arh.ToString();
            database["unlocked"] = session.unlockedCount.ToString(CultureInfo.InvariantCulture);
            // Each dictionary entry gets a prefixed key: for example, ranks["3"] = 2 becomes
            // "rank.3" = "2".
            foreach (var pair in session.values)
                database["value." + pair.Key] = pair.Value.ToString(CultureInfo.InvariantCulture);
            foreach (var pair in session.ranks)
                database["rank." + pair.Key] = pair.Value.ToString(CultureInfo.InvariantCulture);
            // The "R" round-trip format keeps every significant digit of the double, so Load
            // parses back the same time.
            foreach (var pair in session.bestTimes)
                database["time." + pair.Key] = pair.Value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The profile stored in the database; an empty one when none is stored.
        /// </summary>
        public static Session Load(Database database)
        {
            Session session = new Session();
            session.Name = database["arb"];
            session.Id = database["arc"];
            // A failed TryParse still sets its out field, to 0 or false, so a missing or malformed
            // entry loads as zero rather than throwing.
            int.TryParse(database["ard"], NumberStyles.Integer, CultureInfo.InvariantCulture, out session.ard);
            int.TryParse(database["are"], NumberStyles.Integer, CultureInfo.InvariantCulture, out session.are);
            int.TryParse(database["arf"], NumberStyles.Integer, CultureInfo.InvariantCulture, out session.Achievements);
            bool.TryParse(database["arh"], out session.arh);
            int.TryParse(database["unlocked"], NumberStyles.Integer, CultureInfo.InvariantCulture, out session.unlockedCount);
            // The prefix lengths drive the Substring calls: "value." has six characters and
            // "rank." and "time." five, so "time.a" yields key "a". Entries whose text does not
            // parse are skipped.
            foreach (string key in database.Keys)
            {
                int number;
                double time;
                if (key.StartsWith("value.") && int.TryParse(database[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    session.values[key.Substring(6)] = number;
                else if (key.StartsWith("rank.") && int.TryParse(database[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    session.ranks[key.Substring(5)] = number;
                else if (key.StartsWith("time.") && double.TryParse(database[key], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                    session.bestTimes[key.Substring(5)] = time;
            }
            return session;
        }
    }
}
