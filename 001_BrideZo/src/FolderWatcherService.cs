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
		catch (Exception ex)
		{
			// Both failure paths use the same log, source and event id 101.
			EventLog eventLog = new EventLog(StringTable.biy(276907235));
			try
			{
				eventLog.Source = StringTable.biy(276907157);
				eventLog.WriteEntry(StringTable.biy(276907192) + ex, EventLogEntryType.Error, 101, 1);
			}
			finally
			{
				eventLog.Dispose();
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
			jobs.ForEach(context.ConvertForJob);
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
				eventLog.Dispose();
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

		/// <summary>
		/// Converts the new file into the job's output folder in each format the job asks for, then
		/// deletes the original if the job says so and every conversion succeeded. An output that
		/// is already there is kept unless the job overwrites.
		/// </summary>
		public void ConvertForJob(FolderWatchJob job)
		{
			string file = FileEvent.FullPath, name = Path.GetFileNameWithoutExtension(file);
			// Created is raised as the file appears: wait until its writer has let go of it.
			for (int i = 0; i < 50; i++)
			{
				try { using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None)) break; }
				catch (IOException) { System.Threading.Thread.Sleep(200); }
			}
			PDFConverter converter = new PDFConverter();
			bool converted = true;
			foreach (var (wanted, format, output) in new[]
			{
				(job.convertToWord, PDFConverter.FORMAT_ENUM.MSWORD, name + ".docx"),
				(job.convertToExcel, PDFConverter.FORMAT_ENUM.MSEXCEL, name + ".xlsx"),
				(job.convertToPowerPoint, PDFConverter.FORMAT_ENUM.POWERPOINT, name + ".pptx"),
				(job.convertToHTML, PDFConverter.FORMAT_ENUM.HTML, Path.Combine(name, name + ".html")),
				(job.convertToJPG, PDFConverter.FORMAT_ENUM.JPG, name + ".jpg")
			})
			{
				if (!wanted || (!job.overwriteExisting && File.Exists(Path.Combine(job.outputFolder, output))))
					continue;
				Tuple<bool, string> result = converter.convertPDFsToFormat(format, new List<string> { file }, job.outputFolder);
				// A file refused before converting (by the monthly quota, say) also reports success, with no output.
				bool done = result.Item1 && File.Exists(result.Item2);
				converted &= done;
				// Each converted file counts towards the monthly usage, as on the convert screen.
				if (done)
					new MonthlyUsageController().UpdateMonthlyUsage(1);
			}
			if (job.deleteOriginal && converted)
				File.Delete(file);
		}
	}
}
