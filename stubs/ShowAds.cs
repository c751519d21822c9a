// A plain stand-in for the ad services (Unity Ads, Heyzap) behind ShowAds: it reaches no network and prints which ad was asked for.
using System;

public static class ShowAds
{
	public static void ShowUnityadd ()
	{
		Console.WriteLine ("ad asked for: Unity Ads");
	}

	public static void ShowHeyzapp ()
	{
		Console.WriteLine ("ad asked for: Heyzap");
	}
}
