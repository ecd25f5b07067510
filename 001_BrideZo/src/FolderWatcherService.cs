using BrideZo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;

public sealed partial class FolderWatcherService
{
	/// <summary>
	/// The watch folder settings controller
	/// </summary>
	private WatchFolderSettingsController settingsController;

	public FolderWatcherService()
	{
	}

	/// <summary>
	/// Loads all settings using the asynchronous.
	/// </summary>
	public void StartWatching()
	{
		try
		{
			settingsController = new WatchFolderSettingsController();
			// Blocks until settings load and creates one watcher per job. An exception stops the
			// remaining jobs and is logged.
			settingsController.GetAllSettings().GetAwaiter().GetResult().ForEach(new Action<FolderWatchJob>(WatchFolder));
		}
		catch (Exception obj)
		{
			// Both failure paths use the same log, source and event id 101.
			EventLog eventLog = new EventLog(StringTable.biy(276907235));
			try
			{
				eventLog.Source = StringTable.biy(276907157);
				eventLog.WriteEntry(StringTable.biy(276907192) + obj, EventLogEntryType.Error, 101, 1);
			}
			finally
			{
				((IDisposable)eventLog).Dispose();
			}
		}
	}

	/// <summary>
	/// Lists every matching process id, including the current one, but returns true only if some
	/// other process matched.
	/// </summary>
	public bool HasOtherInstance(out List<int> processIds)
	{
		int otherCount = 0;
		processIds = new List<int>();
		foreach (ManagementObject instance in new ManagementClass(StringTable.biy(276912984)).GetInstances())
		{
			if (instance[StringTable.biy(276912972)].ToString().ToLower() == StringTable.biy(276913015))
			{
				// A null command line counts as empty, so Contains does not throw.
				string commandLine = (instance[StringTable.biy(276913007)]?.ToString() ?? string.Empty);
				if (commandLine.Contains(StringTable.biy(276904403)))
				{
					string processId = instance[StringTable.biy(276912897)].ToString();
					processIds.Add(Convert.ToInt32(processId));
					if (Process.GetCurrentProcess().Id != Convert.ToInt32(processId))
					{
						otherCount++;
					}
				}
			}
		}
		return otherCount > 0;
	}

	/// <summary>
	/// Files the watcher created event.
	/// </summary>
	/// <param name="sender">The sender.</param>
	private async void OnFileCreated(object sender, FileSystemEventArgs e)
	{
		// Holds the event so that each matching job can be handed to the context's handler
		// together with it.
		CreatedEventContext context = new CreatedEventContext();
		context.FileEvent = e;
		try
		{
			string directoryName = Path.GetDirectoryName(context.FileEvent.FullPath);
			// The suffix is appended only when missing, so it is never doubled before the folder
			// lookup.
			if (!directoryName.EndsWith(StringTable.biy(276891425)))
			{
				directoryName += StringTable.biy(276891425);
			}
			List<FolderWatchJob> jobs = await settingsController.GetAllSettingsForFolder(directoryName);
			jobs.ForEach(context.amn);
		}
		catch (Exception ex)
		{
			EventLog eventLog = new EventLog(StringTable.biy(276907235));
			try
			{
				eventLog.Source = StringTable.biy(276907157);
				eventLog.WriteEntry(StringTable.biy(276907192) + ex, EventLogEntryType.Error, 101, 1);
			}
			finally
			{
				((IDisposable)eventLog).Dispose();
			}
		}
	}

	private void WatchFolder(FolderWatchJob job)
	{
		// Missing folders are skipped without logging. Subfolders are not watched, since
		// IncludeSubdirectories keeps its default of false.
		if (Directory.Exists(job.folderToWatch))
		{
			FileSystemWatcher fileSystemWatcher = new FileSystemWatcher(job.folderToWatch, job.fileMask);
			fileSystemWatcher.Created += OnFileCreated;
			fileSystemWatcher.EnableRaisingEvents = true;
		}
	}

	private sealed partial class CreatedEventContext
	{
		public FileSystemEventArgs FileEvent;

		public CreatedEventContext()
		{
		}
	}
}
