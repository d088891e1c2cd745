/*
 * Queues analytics events, reloads those left in the file on construction, and posts the queue as
 * one JSON array from a coroutine run on the SceneAdapter. KickQueue starts a post only when none
 * is running. A success drops the posted events and kicks again, and a failure keeps them all.
 * Only Persist writes the file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace BrasaBex
{
	// Events wait here until the endpoint accepts them; the file keeps them, one JSON object a line,
	// between sessions.
	public class Buffer
	{
		string m_path;
		GAConfig m_config;
		SceneAdapter m_adapter;
		List<Event> m_queue = new List<Event>();
		bool m_sending;

		public Buffer(string fileName, GAConfig config, SceneAdapter adapter)
		{
			m_path = Application.persistentDataPath + "/" + fileName;
			m_config = config;
			m_adapter = adapter;

			if (File.Exists(m_path))
			{
				foreach (string line in File.ReadAllLines(m_path))
				{
					if (line.Length > 0)
					{
						m_queue.Add(JsonConvert.DeserializeObject<Event>(line));
					}
				}
			}
		}

		public void Send(Event anEvent)
		{
			m_queue.Add(anEvent);
			KickQueue();
		}

		public void KickQueue()
		{
			if (!m_sending && m_queue.Count > 0)
			{
				// Posts a copy, so events queued during the request are not counted as sent.
				m_adapter.StartCoroutine(Post(new List<Event>(m_queue)));
			}
		}

		public void Persist()
		{
			List<string> lines = new List<string>();
			foreach (Event anEvent in m_queue)
			{
				lines.Add(JsonConvert.SerializeObject(anEvent));
			}
			File.WriteAllLines(m_path, lines);
		}

		IEnumerator Post(List<Event> events)
		{
			m_sending = true;

			Dictionary<string, string> headers = new Dictionary<string, string>
			{
				{ "Content-Type", "application/json" }
			};
			byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(events));
			WWW www = new WWW(m_config.AnalyticsEndpoint, body, headers);
			yield return www;

			m_sending = false;

			if (string.IsNullOrEmpty(www.error))
			{
				// Event keeps reference equality, so only the very objects posted are removed.
				m_queue.RemoveAll(events.Contains);
				KickQueue();
			}
			else
			{
				Debug.LogWarning("[GA] Sending failed, " + m_queue.Count + " events kept: " + www.error);
			}
		}
	}
}
