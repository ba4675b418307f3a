/*
 * Provides static helpers for checking connectivity and posting form data over HTTP. HasConnection
 * tries a TCP connection on port 80 to a host string returned by StringDecryptor. TryPHP uses that
 * check to return an empty string instead of sending the request.
 */
using System.IO;
using System.Net;
using App.Security;

namespace Elder.Core.Network
{
	public class NetworkManager
	{
		public static bool HasConnection
		{
			get
			{
				try
				{
					var cloud = new System.Net.Sockets.TcpClient(StringDecryptor.DecryptString2(11932), 80);
					cloud.Close();
					return true;
				}
				catch
				{
					return false;
				}
			}
		}


		public static string PHP(string url, params string[] arguments)
		{
			WebRequest request = WebRequest.Create(url);
			request.Method = StringDecryptor.DecryptString2(11936);
			request.ContentType = StringDecryptor.DecryptString2(11940);

			string s = string.Empty;
			for (int i = 0; i < arguments.Length; i++)
			{
				s += arguments[i];
				// This condition holds for every index, so the separator follows each argument,
				// the last included.
				if (i <= arguments.Length - 1) s += StringDecryptor.DecryptString2(11944);
			}
			byte[] data = System.Text.Encoding.UTF8.GetBytes(s);
			request.ContentLength = data.Length;
			var write = request.GetRequestStream();
			write.Write(data, 0, data.Length);
			write.Close();

			using (var resp = request.GetResponse())
			using (var stream = new StreamReader(resp.GetResponseStream()))
			{
				return stream.ReadToEnd();
			}
		}

		public static string TryPHP(string url, params string[] arguments)
		{
			if (!HasConnection) return string.Empty;
			return PHP(url, arguments);
		}
	}
}
