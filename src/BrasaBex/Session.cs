/*
 * Tracks a numbered play session stored in a DictionaryFile across runs. Construction continues
 * the stored session if EndSession marked an end within the last 30 s, and otherwise counts a new
 * one starting now.
 */
using BrasaBex.Lib.File;

namespace BrasaBex
{
	public class Session
	{
		// A session that ended less than this long ago (ms) goes on under the same index.
		private const long NEW_SESSION_AFTER = 30000;

		private const string INDEX_KEY = "sessionIndex";
		private const string START_KEY = "sessionStart";
		private const string END_KEY = "sessionEnd";

		DictionaryFile m_storage;
		long m_index;
		long m_start;

		public Session(DictionaryFile storage)
		{
			m_storage = storage;

			long now = Lib.Util.GetTime();
			m_index = m_storage.GetLong(INDEX_KEY, 0);
			m_start = m_storage.GetLong(START_KEY, now);

			// With no end stored, now minus 0 exceeds 30000, so a first run gets index 1.
			if (now - m_storage.GetLong(END_KEY, 0) > NEW_SESSION_AFTER)
			{
				m_index++;
				m_start = now;
				m_storage.SetLong(INDEX_KEY, m_index);
				m_storage.SetLong(START_KEY, m_start, true);
			}
		}

		public long GetIndex()
		{
			return m_index;
		}

		public long GetSessionTime()
		{
			return (Lib.Util.GetTime() - m_start) / 1000;
		}

		public void EndSession()
		{
			m_storage.SetLong(END_KEY, Lib.Util.GetTime(), true);
		}
	}
}
