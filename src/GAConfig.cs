/*
 * Holds the settings that GAnalytics and EventFactory read, filled through chainable setters that
 * each return the same instance.
 */
using System;
using System.Collections.Generic;
using BrasaBex;
using UnityEngine;

public class GAConfig
{
	private const string SDK_VERSION = "0.0.6";
	private const string ANALYTICS_URL = "http://analytics.example/";
	
	/// <summary>
	/// Aliases that let callers write SetMode(GAConfig.DEBUG).
	/// </summary>
	public const Mode DEBUG = Mode.DEBUG;
	public const Mode PROD = Mode.PRODUCTION;
	
	public Mode Mode;
	public string UserUniqueId;
	public string IDFA;
	public string ApplicationId;
	public string ApplicationVersion;
	
	// Device specific information
    public string Device = SystemInfo.deviceModel;
    /// <summary>
    /// Device, OS and timezone are read once when the config is constructed, not per event. The
    /// timezone is the UTC offset as TimeSpan text, e.g. "-03:00:00" for three hours behind UTC.
    /// </summary>
    public string OS = SystemInfo.operatingSystem;
	public string Timezone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();
	
	// GA specific
	public string SDKVersion = SDK_VERSION;
	public string AnalyticsEndpoint = ANALYTICS_URL;

    public Dictionary<string, Func<string>> PayloadAdditions = new Dictionary<string, Func<string>>();
	
	public GAConfig()
	{
	}

    public GAConfig SetApplicationId(string appId)
    {
        ApplicationId = appId;
        return this;
    }
    
    public GAConfig SetMode(Mode mode)
    {
        Mode = mode;
        return this;
    }
    
    public GAConfig SetUserId(string userId)
    {
        UserUniqueId = userId;
        return this;
    }
    
	public GAConfig SetIDFA(string idfa)
	{
        IDFA = idfa;
        return this;
    }
    
	public GAConfig SetApplicationVersion(string applicationVersion)
	{
        ApplicationVersion = applicationVersion;
        return this;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException for a key that was already added. The function runs
    /// each time an event with a payload is created, which in GAnalytics means custom and revenue
    /// events.
    /// </summary>
    public GAConfig AddToPayload(string key, Func<string> valueMethod)
    {
        PayloadAdditions.Add(key, valueMethod);
        return this;
    }
}
