// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): the event calls, each recorded with its values.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public class GA_Resource
	{
		public enum GAResourceFlowType { GAResourceFlowTypeSource, GAResourceFlowTypeSink }
	}

	public class GA_Error
	{
		public enum GAErrorSeverity { GAErrorSeverityDebug, GAErrorSeverityInfo, GAErrorSeverityWarning, GAErrorSeverityError, GAErrorSeverityCritical }
	}

	public static class GameAnalytics
	{
		/// <summary>One event sent: its kind ("design", "business", "business-googleplay", "resource", "error") and its arguments in call order.</summary>
		public class Event
		{
			public string Kind;
			public object[] Values;
			public override string ToString() { return Kind + ": " + string.Join(", ", Values); }
		}

		/// <summary>Every event sent, in order.</summary>
		public static readonly List<Event> Events = new List<Event>();

		/// <summary>
		/// Each call only appends its values to Events, with no check of the arguments and nothing
		/// sent, unlike the GameAnalytics SDK, which queues events to send to its servers.
		/// </summary>
		static void Record(string kind, params object[] values) { Events.Add(new Event { Kind = kind, Values = values }); }

		public static void NewDesignEvent(string eventName) { Record("design", eventName); }
		public static void NewDesignEvent(string eventName, float eventValue) { Record("design", eventName, eventValue); }

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Record("business", currency, amount, itemType, itemId, cartType);
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Record("business-googleplay", currency, amount, itemType, itemId, cartType, receipt, signature);
		}

		public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("resource", flowType, currency, amount, itemType, itemId);
		}

		public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message) { Record("error", severity, message); }
	}
}
