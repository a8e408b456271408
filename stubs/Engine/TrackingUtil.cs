// Stand-in for the analytics service's TrackingUtil: nothing is sent; each tracked event (interaction
// or page) is printed as one "[track] ..." line on standard output with its arguments.
using System;

public static class TrackingUtil
{
	public static string UserType { get; set; }

	public static void initialize(string locale, bool isRegistered, string userType)
	{
	}

	public static void initMeasurement(string serverUrl, string transactionId)
	{
	}

	public static void trackInteraction(string linkid, string section, string info1, string info2)
	{
		Console.WriteLine("[track] interaction linkid=" + linkid + " section=" + section + " info1=" + info1 + " info2=" + info2);
	}

	public static void trackPage(string section, string page, string info)
	{
		Console.WriteLine("[track] page section=" + section + " page=" + page + " info=" + info);
	}
}
