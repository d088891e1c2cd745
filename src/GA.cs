/*
 * Static entry point that holds at most one GAnalytics instance. Init validates the config and
 * creates the instance once; TrackEvent and TrackRevenue forward to it, or log an error while no
 * instance exists.
 */
using System;
using System.Collections.Generic;
using BrasaBex;
using UnityEngine;

public static class GA
{
    private static GAnalytics _analytics = null;

    public static void Init(GAConfig config)
    {
	    if (IsValidConfig(config))
		{
		    // A second Init is ignored, even with a different config.
		    if (_analytics == null)
			{
		        _analytics = new GAnalytics(config);
			}
            else
            {
                Debug.LogWarning("[GA] Already initialized, no action taken.");
            }
	    }
        else
        {
            Debug.LogError("[GA] Invalid configuration provided.");
        }
    }

    /// <summary>
    /// Calls made before a successful Init are dropped, not queued.
    /// </summary>
    public static void TrackEvent(string eventType, Dictionary<string, string> parameters = null)
    {
        if (_analytics != null)
        {
            _analytics.TrackEvent(eventType, parameters);
        }
        else
        {
            Debug.LogError("[GA] SDK has not been initialized. Initialize it first with BrasaBex.Init().");
        }
    }

    public static void TrackRevenue(Int32 amount, Dictionary<string, string> parameters = null)
    {
        if (_analytics != null)
        {
            _analytics.TrackRevenue(amount, parameters);
        }
        else
        {
            Debug.LogError("[GA] SDK has not been initialized. Initialize it first with BrasaBex.Init().");
        }
    }
    
	/// <summary>
	/// Checks run in order and stop at the first error; a missing IDFA only warns. config must be
	/// non-null, since its fields are read directly.
	/// </summary>
	static bool IsValidConfig(GAConfig config)
	{
		if (string.IsNullOrEmpty(config.ApplicationId))
		{
		    Debug.LogError("[GA, Config] Config does not provide an application identifier.");
		    return false;
		}
		
		if (string.IsNullOrEmpty(config.UserUniqueId))
		{
		    Debug.LogError("[GA, Config] Config does not provide a unique user identifier.");
		    return false;
		}
		
		if (string.IsNullOrEmpty(config.IDFA))
		{
		    Debug.LogWarning("[GA, Config] Config does not provide an IDFA/GAID, device identifier will not be available on DB.");
		}
		
		if (string.IsNullOrEmpty(config.ApplicationVersion))
		{
		    Debug.LogError("[GA, Config] Config does not provide an Application Version, events will not be logged without a version.");
		    return false;
		}
		
		return true;
	}
}
