// Stand-in for the engine's web access (UnityEngine.WWW) and for the game's server
// behind it. No request leaves the machine: the server is played here, on the files of the folder that the setting
// PROJECT3D_SERVER names on this machine (EngineLoop.ServerPath); without the setting every request fails as on a closed
// network. The one request the program makes is the boot's data check (gameSystem.coroutine_data_chk), which asks for the
// 16-byte MD5 digest of a data set: the server holds nothing newer than its files and answers with the digest of the file
// that the URL names (its part after the last '/'; a file the folder lacks has no bytes).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	// Done as soon as it is made: the server's answer, or the closed-network error.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public const string CannotConnect = "Cannot connect to destination host";

		readonly byte[] m_Bytes = new byte[0];

		public WWW(string url)
		{
			string store = EngineLoop.ServerPath;
			if (store == null)
			{
				error = CannotConnect;
				return;
			}
			string file = Path.Combine(store, url.Substring(url.LastIndexOf('/') + 1));
			m_Bytes = MD5.HashData(File.Exists(file) ? File.ReadAllBytes(file) : new byte[0]);
		}

		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; private set; }
		public byte[] bytes { get { return m_Bytes; } }
		public int bytesDownloaded { get { return m_Bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }

		public override bool keepWaiting { get { return !isDone; } }

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		// Form encoding: letters, digits and -_.* stay, space becomes +, every other byte %xx.
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.Length == 0) return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
