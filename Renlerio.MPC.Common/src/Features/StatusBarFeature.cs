/*
 * Builds status-bar UI actions, each paired with the STATUSBAR feature name: one shows a time zone
 * name and the other carries status text built by the engine. The two nested action classes each
 * fix their action type string and wrap the payload they are given.
 */
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.PostbackPayloads;
using System;

namespace Renlerio.MPC.Common.Features;

public static class StatusBarFeature
{
	public const string FeatureName = "STATUSBAR";

	/// <summary>
	/// Picks the zone's daylight or standard name depending on whether the current instant falls in
	/// daylight saving time for that zone.
	/// </summary>
	public static (string, ShowConfiguratorTimeZoneAction) ShowTimeZone(TimeZoneInfo tzInfo, bool timeZoneSourceOverride)
		=> (FeatureName, new ShowConfiguratorTimeZoneAction(tzInfo.IsDaylightSavingTime(DateTimeOffset.Now) ? tzInfo.DaylightName : tzInfo.StandardName, timeZoneSourceOverride));

	public static (string, RefreshStatusIndicatorAction) RefreshStatusIndicator(CompatEngine engine)
		=> (FeatureName, new RefreshStatusIndicatorAction(engine.BuildStatusBarText()));


	public class TimeZonePayload
	{
        public string TimeZone;
        public bool TimeZoneSourceOverride;
	}


	public class ShowConfiguratorTimeZoneAction : UIAction<TimeZonePayload>
	{
		public const string ActionType = "show tz";
		public ShowConfiguratorTimeZoneAction(string timezoneName, bool timeZoneSourceOverride) : base(ActionType, new TimeZonePayload { TimeZone = timezoneName, TimeZoneSourceOverride = timeZoneSourceOverride })
        {
		}
	}


	public class RefreshStatusIndicatorAction : UIAction<string>
	{
		public const string ActionType = "refresh status";
		public RefreshStatusIndicatorAction(string statusBarHtml) : base(ActionType, statusBarHtml)
		{
		}
	}
}
