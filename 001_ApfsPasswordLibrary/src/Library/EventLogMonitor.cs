/*
 * Raises VolumeUnlocked whenever the MDAPFS provider writes an unlock record to the System event
 * log. The watcher is enabled in the constructor and runs until Dispose. Handlers run on the
 * watcher's background thread, not the UI thread.
 */
using System;
using System.Diagnostics.Eventing.Reader;

namespace ApfsPasswordLibrary.Library
{
	public class EventLogMonitor : IDisposable
	{
		public delegate void VolumeUnlockedEvent(Guid volumeGuid);
		public event VolumeUnlockedEvent VolumeUnlocked;

		EventLogWatcher _eventLogWatcher;

		public EventLogMonitor()
		{
			// An XPath filter that keeps only records from that provider.
			string query = "*[System[Provider[@Name='MDAPFS']]]";

			var eventLogQuery = new EventLogQuery("System", PathType.LogName, query);
			_eventLogWatcher = new EventLogWatcher(eventLogQuery);
			_eventLogWatcher.EventRecordWritten += new EventHandler<EventRecordWrittenEventArgs>(OnEventWritten);
			_eventLogWatcher.Enabled = true;
		}

		public void Dispose()
		{
			if (_eventLogWatcher  != null)
			{
				_eventLogWatcher.Enabled = false;
				_eventLogWatcher.EventRecordWritten -= OnEventWritten;
				_eventLogWatcher.Dispose();
				_eventLogWatcher = null;
			}
		}

		void OnEventWritten(object sender, EventRecordWrittenEventArgs e)
		{
			EventRecord record = e.EventRecord;
			if (record.Id == 114) // unlock code
			{
				Guid uuid = ExtractVolumeGUIDFromEvent(record);
				VolumeUnlocked?.Invoke(uuid);
			}
		}

		/// <summary>
		/// The record's third property holds binary data, and its last 16 bytes become the Guid in
		/// the byte order Guid(byte[]) expects. Data shorter than 16 bytes makes the index negative
		/// and throws.
		/// </summary>
		Guid ExtractVolumeGUIDFromEvent(EventRecord evt)
		{
			int sBuffSize = 16;
			byte[] bytes = (byte[])evt.Properties[2].Value;
			byte[] buff = new byte[sBuffSize];

			for (int b = 0; b < sBuffSize; b++)
			{
				buff[b] = bytes[bytes.Length - sBuffSize + b];
			}

			Guid uuid = new Guid(buff);
			return uuid;
		}
	}
}
