// Stand-in for the GameAnalytics service, not the service: keeps the events sent and prints each.
using System.Collections.Generic;
using UnityEngine;

public static class GA
{
	public static readonly List<string> sent = new List<string>();

	static GA()
	{
		Host.reset += sent.Clear;
	}

	static void Send(string line)
	{
		sent.Add(line);
		Debug.Log("GA: " + line);
	}

	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName) { Send(eventName); }
			public static void NewEvent(string eventName, float eventValue) { Send(eventName + " = " + eventValue); }
		}

		public static class Business
		{
			public static void NewEvent(string eventName, string currency, int amount) { Send("Business " + eventName + " " + amount + " " + currency); }
		}
	}
}
