/*
 * A MonoBehaviour that passes Unity's pause and quit messages to the listeners set by
 * AddListeners, logging each one in DEBUG mode; Buffer also runs its coroutines on it. Configurate
 * and AddListeners return the adapter so they can be chained.
 */
using System;
using UnityEngine;

namespace BrasaBex
{
	public class SceneAdapter : MonoBehaviour
	{
		Mode m_mode;
		Action<bool> m_onPause;
		Action m_onQuit;

		public SceneAdapter Configurate(Mode mode)
		{
			m_mode = mode;
			return this;
		}

		public SceneAdapter AddListeners(Action<bool> onPause, Action onQuit)
		{
			m_onPause = onPause;
			m_onQuit = onQuit;
			return this;
		}

		public void RemoveListeners()
		{
			m_onPause = null;
			m_onQuit = null;
		}

		void OnApplicationPause(bool pauseState)
		{
			if (m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Application pause: " + pauseState);
			}

			if (m_onPause != null)
			{
				m_onPause(pauseState);
			}
		}

		void OnApplicationQuit()
		{
			if (m_mode == Mode.DEBUG)
			{
				Debug.Log("[GA] Application quit.");
			}

			if (m_onQuit != null)
			{
				m_onQuit();
			}
		}
	}
}
