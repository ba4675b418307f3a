using System;
using System.IO;

namespace Elder.Core.Storage
{
	/// <summary>
	/// The game's storage: the folder &lt;LocalApplicationData&gt;/&lt;name&gt;.
	/// </summary>
	public class StorageManager : IDisposable
	{
		public StorageManager(string name)
		{
			this.Name = name;
			this.Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
		}

		public string Name { get; private set; }

		/// <summary>
		/// Absolute path of the storage folder.
		/// </summary>
		public string Path { get; private set; }

		public void Dispose()
		{
		}
	}
}
