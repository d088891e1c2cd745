/*
 * Builds analytics events and hands them to a buffer, under a client object that follows the app's
 * lifecycle. The GAnalytics constructor opens a session, creates a hidden scene object whose
 * adapter calls back on pause and quit, and opens the buffer. It then sends an install event
 * unless the stored install flag exists, and it always sends a login event. Each Track call goes
 * through GetEvent to EventFactory.CreateEvent, which combines the session, the config and
 * per-type details. SendEvent then logs the JSON and passes the event to the buffer. Pausing
 * closes the session and the buffer, resuming reopens them and may send another login, and all
 * instances share one persisted store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using BrasaBex.Lib;

namespace BrasaBex
{
	public static class EventFactory
	{
		public static Event CreateEvent(Session session, EventType type, System.Collections.Generic.Dictionary<string, string> payload, string eventName, int amount, GAConfig config)
		{
			Event anEvent = new Event();
			anEvent.t = Lib.Util.GetTime();
			anEvent.u = config.UserUniqueId;
			anEvent.a = config.ApplicationId;
			// The type name is resolved before the details, so an unknown EventType throws
			// NotImplementedException here and GetEventDetails only ever sees the four handled
			// types.
			anEvent.e = GetEventTypeName(type);
			anEvent.s = GetSessionDetails(session);
			anEvent.d = GetEventDetails(type, eventName, amount, config);

            // The caller's payload is copied before the config additions are written into it, so
            // the caller's dictionary is left unchanged. A null payload stays null and gets no
            // additions; the install and login events from GAnalytics take that path.
            payload = payload == null ? null : new Dictionary<string, string>(payload);
            AddPayloadAdditions(config, payload);

            anEvent.p = payload;

			return anEvent;
		}

        /// <summary>
        /// Each registered function is called at event creation, so its value is current for this
        /// event. An addition overwrites a caller key of the same name.
        /// </summary>
        private static void AddPayloadAdditions(GAConfig config, Dictionary<string, string> payload)
        {
            if (payload != null)
            {
                foreach (KeyValuePair<string, Func<string>> keyValue in config.PayloadAdditions)
                {
                    payload[keyValue.Key] = keyValue.Value();
                }
            }
        }

		private static Dictionary<string, string> GetEventDetails(EventType type, string eventName, int amount, GAConfig config)
		{
			Dictionary<string, string> eventDetails = new Dictionary<string, string>();
			// Only the fields for the given type are added. For example, REVENUE with amount 250
			// stores "amount" as "250", and EVENT stores the event name under "ev" even when it is
			// null.
			switch (type)
            {
			    case EventType.EVENT:
					eventDetails.Add("ev", eventName);
			    	break;
			    case EventType.INSTALL:
					eventDetails.Add("idfa_gaid", config.IDFA); // Device specific information
					eventDetails.Add("device", config.Device);
					eventDetails.Add("os", config.OS);
					eventDetails.Add("app_version", config.ApplicationVersion.ToString()); // Application version
					eventDetails.Add("tz", config.Timezone);
			    	break;
			    case EventType.LOGIN:
					eventDetails.Add("app_version", config.ApplicationVersion.ToString());
					eventDetails.Add("sdk_version", config.SDKVersion.ToString());
			    	break;
			    case EventType.REVENUE:
					eventDetails.Add("amount", amount.ToString());
			    	break;
			}
			return eventDetails;
		}
		
	    private static Dictionary<string, string> GetSessionDetails(Session session)
	    {
	    	return new Dictionary<string, string>()
	    	{
	    		{ "i", session.GetIndex().ToString() },
	    		{ "st", session.GetSessionTime().ToString() }
	    	};
	    }
		
		private static string GetEventTypeName(EventType type)
		{
			switch (type)
            {
				case EventType.EVENT:
					return "c";
				case EventType.INSTALL:
					return "i";
				case EventType.LOGIN:
					return "l";
				case EventType.REVENUE:
					return "r";
				default:
					throw new NotImplementedException("Event type not implemented.");
			}
		}
	}

	public class GAnalytics
	{
		private const string FILENAME = "brasabex_store";
		private const string BUFFER_FILENAME = "brasabex_buffer";
        /// <summary>
        /// Key whose presence in the shared store marks that an install event was already sent;
        /// only its presence is checked, not its value.
        /// </summary>
        private const string IS_INSTALL_SENT = "installSent";

		SceneAdapter m_adapter;
		GameObject m_object;
		
		Buffer m_buffer;
		
		Mode m_mode;
		Session m_session;

		GAConfig m_config;

		/// <summary>
		/// Index of the last ended session. It stays -1 until KillSession first runs, which keeps
		/// IsANewSession false during construction.
		/// </summary>
		private long m_lastIndex = -1;
		public GAnalytics(GAConfig config)
		{   
		    m_mode = config.Mode;
            
            m_config = config;
            
            if (m_mode == Mode.DEBUG)
            {
                Debug.Log("[GA] Initializing BrasaBex with Debug.");
            }

			// InitSession runs before the buffer exists. This works because m_lastIndex is still
			// -1 here, so InitSession cannot send a login through a null buffer.
			InitSession();
			InitAdapter();
			InitBuffer();
            
            if (!HasSentInstallBefore())
            {
            	TrackInstall();
            }
			
			TrackLogin();
        }

        /// <summary>
        /// Created once for the class and shared by every GAnalytics instance; it is also handed to
        /// each new Session.
        /// </summary>
        static BrasaBex.Lib.File.DictionaryFile m_storage = new Lib.File.DictionaryFile(FILENAME);

        private void TrackInstall()
		{
			if (m_mode == Mode.DEBUG)
            {
				Debug.Log("[GA] Tracking install.");
			}
			
            Event anEvent = GetEvent(EventType.INSTALL, null, null, 0);
            SendEvent(anEvent);
			// Flushes at once so the install flag reaches disk even if Terminate never runs.
			m_storage.SetBool(IS_INSTALL_SENT, true, true);
        }
		
		void TrackLogin()
		{
			if (m_mode == Mode.DEBUG)
            {
				Debug.Log("[GA] Tracking login.");
			}
			
            Event anEvent = GetEvent(EventType.LOGIN, null, null, 0);
            SendEvent(anEvent);
		}
		
		public void TrackEvent(string eventType, System.Collections.Generic.Dictionary<string, string> parameters)
		{
			if (m_mode == Mode.DEBUG)
            {
				Debug.Log("[GA] Tracking Event.");
			}
			
			// An empty dictionary, not null, is passed on so that CreateEvent still applies the
			// config's payload additions.
			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}
			
            Event anEvent = GetEvent(EventType.EVENT, parameters, eventType, 0);
            SendEvent(anEvent);
        }
		
		public void TrackRevenue(int amount, System.Collections.Generic.Dictionary<string, string> parameters)
		{
			if (m_mode == Mode.DEBUG)
            {
				Debug.Log("[GA] Tracking Revenue.");
			}
			
			// Non-null for the same reason as in TrackEvent: payload additions apply only to a
			// non-null payload.
			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}
			
            Event anEvent = GetEvent(EventType.REVENUE, parameters, null, amount);
            SendEvent(anEvent);
        }

        void SendEvent(Event anEvent)
        {
            // Logged in every mode, not only DEBUG.
            Debug.Log("Sending event: " + JsonConvert.SerializeObject(anEvent));
            m_buffer.Send(anEvent);
        }
        
        Event GetEvent(EventType type, Dictionary<string, string> payload, string eventName, int amount)
        {
            return EventFactory.CreateEvent(m_session, type, payload, eventName, amount, m_config);
        }
        
        bool HasSentInstallBefore()
        {
        	return m_storage.HasKey(IS_INSTALL_SENT);
        }
        
        /// <summary>
        /// Registered with the scene adapter in InitAdapter. GAnalytics is not a MonoBehaviour, so
        /// Unity does not call this method directly.
        /// </summary>
        void OnApplicationPause(bool pauseState)
        {
            if (pauseState)
            {
                // KillSession records the ending index before the buffer is persisted;
                // IsANewSession uses that index on resume.
                KillSession();
                KillBuffer();
            }
            else
            {
                // The buffer is recreated before the session because InitSession may call
                // TrackLogin, which sends through m_buffer.
                InitBuffer();
                InitSession();
                m_buffer.KickQueue();
            }
        }
        
        bool IsANewSession()
        {
            // True only after a session was ended. For example, if the ended session had index 3
            // and the new one reports 4, a login is tracked; if it reports 3 again, nothing is
            // sent.
            return m_lastIndex != m_session.GetIndex() && m_lastIndex != -1;
        }

        void OnApplicationQuit()
        {
            Terminate();
        }
        
        void Terminate()
        {
            KillSession();
            KillBuffer();
            
            // Writes the shared store so that values set without flush are saved on quit.
            m_storage.Write();
            DestroyAdapter();
        }

        void InitSession()
        {
            m_session = new Session(m_storage);
            
            if (IsANewSession())
            {
                TrackLogin();
			}
        }

        void KillSession()
        {
            if (m_session != null)
            {
                // Read before EndSession so that it holds the index of the session being closed.
                m_lastIndex = m_session.GetIndex();
                
                m_session.EndSession();
                m_session = null;
            }
        }

        void InitBuffer()
        {
            m_buffer = new Buffer(BUFFER_FILENAME, m_config, m_adapter);
        }

        void KillBuffer()
        {
            if (m_buffer != null)
            {
                m_buffer.Persist();
                m_buffer = null;
            }
        }
		
		void InitAdapter()
		{
			if (m_mode == Mode.DEBUG)
            {
				Debug.Log("[GA] Initializing scene adapter.");
			}
			
			m_object = new GameObject ("_brasabex");
			m_adapter = m_object.AddComponent<SceneAdapter>();
			m_adapter.Configurate(m_mode)
				.AddListeners(OnApplicationPause, OnApplicationQuit);
		}
		
	    void DestroyAdapter()
	    {
			if (m_mode == Mode.DEBUG)
            {
				Debug.Log("[GA] Destroying scene adapter.");
			}
			
			// Listeners are removed before the scene object is passed to Object.Destroy.
			m_adapter.RemoveListeners();
			UnityEngine.Object.Destroy (m_object);
	    }
	}
}
