// Stand-in for the Dorteria analytics SDK front (Dorteria.Analytics.AppEventManager): records each
// event with its parameters in a public list and prints one line per event; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorteria.Analytics
{
	public static class AppEventManager
	{
		public static readonly List<(string name, Dictionary<string, object> parameters)> events =
			new List<(string name, Dictionary<string, object> parameters)>();

		public static void sendAppEvent(string name, Dictionary<string, object> parameters = null)
		{
			events.Add((name, parameters));
			string details = parameters == null ? "" : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value));
			Console.WriteLine("[event] " + name + details);
		}

		/// <summary>Forgets the recorded events; for Engine.Reset.</summary>
		internal static void Reset()
		{
			events.Clear();
		}
	}
}
