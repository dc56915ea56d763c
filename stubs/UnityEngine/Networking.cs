// Stand-in for the engine's web access (UnityEngine.WWW; namespace UnityEngine.Networking). No request leaves the machine: a URL is answered only by what the host or a test registered in WebAnswers; any other request fails as on a closed network.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
	// The host's/tests' answers for URLs, tried newest first.
	public static class WebAnswers
	{
		internal sealed class Answer
		{
			public Func<string, bool> match;
			public byte[] body;
			public int status;
		}

		static readonly List<Answer> s_Answers = new List<Answer>();

		// Answer every URL that match accepts with body and HTTP status.
		public static void Register(Func<string, bool> match, byte[] body, int status = 200)
		{
			if (match == null) throw new ArgumentNullException("match");
			s_Answers.Add(new Answer { match = match, body = body ?? new byte[0], status = status });
		}

		// Answer every URL that starts with urlPrefix.
		public static void Register(string urlPrefix, byte[] body, int status = 200)
		{
			if (urlPrefix == null) throw new ArgumentNullException("urlPrefix");
			Register(u => u != null && u.StartsWith(urlPrefix, StringComparison.Ordinal), body, status);
		}

		public static void Clear()
		{
			s_Answers.Clear();
		}

		internal static Answer Find(string url)
		{
			for (int i = s_Answers.Count - 1; i >= 0; i--)
			{
				if (s_Answers[i].match(url)) return s_Answers[i];
			}
			return null;
		}
	}
}

namespace UnityEngine
{
	// Done as soon as it is made: the registered answer (an HTTP status of 400 or more is an error), or the
	// closed-network error.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public const string CannotConnect = "Cannot connect to destination host";

		readonly byte[] m_Bytes;

		public WWW(string url)
		{
			WebAnswers.Answer a = WebAnswers.Find(url);
			if (a == null)
			{
				error = CannotConnect;
				m_Bytes = new byte[0];
				return;
			}
			m_Bytes = (byte[])a.body.Clone();
			if (a.status >= 400) error = a.status + " " + (HttpStatusCode)a.status;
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
