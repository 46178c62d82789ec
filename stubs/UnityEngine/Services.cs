// Part of the stand-in for the Unity 4.x engine (not available here): WWW (a real HTTP GET) and AndroidJavaClass (the store's billing, not rebuilt).
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Starts a GET at once (10 s timeout); a coroutine yielding it resumes when it is done.</summary>
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task m_Request;
		string m_Error;
		string m_Text;

		public WWW(string url) { m_Request = Get(url); }

		async Task Get(string url)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(url))
				{
					m_Text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}

		public bool isDone { get { return m_Request.IsCompleted; } }

		/// <summary>Null on success (and while not done).</summary>
		public string error { get { return isDone ? m_Error : null; } }

		public string text { get { return isDone && m_Text != null ? m_Text : ""; } }
	}

	/// <summary>
	/// CallStatic("purchase", productId, objectName, methodName) answers at the next frame by
	/// calling methodName(answer) on the object of that name; other calls only log.
	/// </summary>
	public class AndroidJavaClass : IDisposable
	{
		/// <summary>The purchase answer: "1" (failed) unless a test sets another.</summary>
		public static string answer = "1";

		readonly string m_ClassName;

		public AndroidJavaClass(string className) { m_ClassName = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "purchase" && args.Length == 3)
			{
				string objectName = (string)args[1], method = (string)args[2];
				EnginePlayer.NextFrame(() => Answer(objectName, method));
				return;
			}
			EnginePlayer.log("AndroidJavaClass " + m_ClassName + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		static void Answer(string objectName, string method)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null)
			{
				EnginePlayer.log("SendMessage: object " + objectName + " not found!");
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				MethodInfo m = ReferenceEquals(b, null) ? null : EnginePlayer.FindMethod(b.GetType(), method, 1);
				if (m != null)
				{
					EnginePlayer.Call(b, m, new object[] { answer });
					return;
				}
			}
		}

		public void Dispose() { }
	}
}
