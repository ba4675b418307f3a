using System.Collections.Generic;
using System.IO;

namespace Elder.Core.Storage
{
	/// <summary>
	/// A table of named values kept in one file of the storage folder; Flush writes it.
	/// </summary>
	public class Database
	{
		private string path;
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public Database(string path)
		{
			this.path = path;
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				int index = line.IndexOf('=');
				if (index > 0)
					values[line.Substring(0, index)] = line.Substring(index + 1);
			}
		}

		/// <summary>
		/// The value stored under key, or null.
		/// </summary>
		public string this[string key]
		{
			get { string value; return values.TryGetValue(key, out value) ? value : null; }
			set { values[key] = value; }
		}

		public IEnumerable<string> Keys
		{
			get { return values.Keys; }
		}

		public void Flush()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines.ToArray());
		}
	}
}
