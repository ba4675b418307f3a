namespace App.Security
{
	/// <summary>
	/// The hidden strings: each id stands for the opaque key "S" + id.
	/// </summary>
	public static class StringDecryptor
	{
		public static string DecryptString2(int id)
		{
			return "S" + id;
		}
	}
}
