// Stand-ins for the outside services the game talks to, none of them rebuilt: the Android device
// (AndroidJavaClass/AndroidJavaObject), the sign-in and leaderboard service (Social: nobody is signed in,
// every report answers false), Unity Analytics (UnityEngine.Analytics, UnityEngine.Cloud.Analytics) and
// the Chartboost ad plug-in (Prime31). Each call is written as a line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) => Write(methodName, args);
		public T Call<T>(string methodName, params object[] args) => Answer<T>(Write(methodName, args));
		/// <summary>
		/// GetStatic and the Call overloads never reach Java in this stub: they print the call and
		/// answer with the member's name or a new object named after the call, where Unity returns
		/// the real field or method result.
		/// </summary>
		public T GetStatic<T>(string fieldName) => Answer<T>(Write(fieldName, null));
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(Write(methodName, args));

		string Write(string member, object[] args)
		{
			string call = className + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")");
			Console.WriteLine("device " + call);
			return call;
		}

		/// <summary>A string answer is the member's own name; an object answer stands for what the call returned.</summary>
		static T Answer<T>(string call) => (T)(typeof(T) == typeof(string) ? call.Split('.').Last() : (object)new AndroidJavaObject(call));
		public override string ToString() => className;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Social
	{
		static readonly Nobody service = new Nobody();
		public static ILocalUser localUser => service;
		public static ISocialPlatform Active => service;
		public static void ReportScore(long score, string board, Action<bool> callback) => service.ReportScore(score, board, callback);
		/// <summary>
		/// Both reports here print and answer false at once, where Unity passes on the active
		/// platform's real success.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Console.WriteLine("social ReportProgress " + achievementID + " " + progress);
			callback(false);
		}

		class Nobody : ILocalUser, ISocialPlatform
		{
			public bool authenticated => false;
			public void ReportScore(long score, string board, Action<bool> callback)
			{
				Console.WriteLine("social ReportScore " + board + " " + score);
				callback(false);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { bool authenticated { get; } }
	public interface ISocialPlatform { void ReportScore(long score, string board, Action<bool> callback); }
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
			Console.WriteLine("analytics " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
	}
}

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		public static void StartSDK(string appId) => Console.WriteLine("analytics StartSDK " + appId);
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
			UnityEngine.Analytics.Analytics.CustomEvent(customEventName, eventData);
	}
}

namespace Prime31
{
	public static class ChartboostAndroid
	{
		public static void cacheInterstitial(string location) => System.Console.WriteLine("ads cacheInterstitial " + location);
		public static void showInterstitial(string location) => System.Console.WriteLine("ads showInterstitial " + location);
	}
}
