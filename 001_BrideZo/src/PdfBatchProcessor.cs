/*
 * Runs batch jobs on PDF files: find-and-replace of text, stamping of document info, and
 * protection with expiry, country, IP and email limits, while PdfProcessor does the work on each
 * file. ProcessBatch starts one thread per file. Each thread starts this same executable with the
 * RedactionRequest as JSON and reads back the OperationResult JSON that ProcessJsonToConsole
 * prints in the child, and failures are stored in FileResults. threadList holds the ids of running
 * jobs, so it is both the concurrency gauge and the lock shared by ProcessBatch, updateThreads and
 * the workers. RunJsonBatch, ApplyExpiry and ProtectFromJson instead take JSON directly, expand a
 * wildcard in the file name with Directory.GetFiles, and hand each match to a per-call context
 * object through Parallel.ForEach, with at most 10 running at once.
 */
using App.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;

public sealed partial class PdfBatchProcessor
{
	/// <summary>
	/// Keyed by the input file name. processFileReplacingStrings writes only failed results here,
	/// and always while holding a lock on this dictionary.
	/// </summary>
	public Dictionary<string, PdfBatchProcessor.OperationResult> FileResults = new Dictionary<string, PdfBatchProcessor.OperationResult>();
	/// <summary>
	/// GUID strings of jobs still counted as running. Its Count is what ProcessBatch throttles on,
	/// and the list itself is the lock object for every change to it.
	/// </summary>
	private List<string> threadList = new List<string>();
	/// <summary>
	/// Every thread started by ProcessBatch. Nothing removes entries here. updateThreads reads the
	/// list to find finished threads by name.
	/// </summary>
	private List<Thread> activeThreads = new List<Thread>();
	public PdfBatchProcessor()
	{
	}
	/// <summary>
	/// GetProcessesByName also returns the current process, hence the minus one. With two copies of
	/// the program running, the result is 1.
	/// </summary>
	private int howManyAppInstances()
	{
		System.Diagnostics.Process[] processesByName = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
		return processesByName.Length - 1;
	}
	/// <summary>
	/// Removes the id of any finished thread that is still listed. This covers a worker that ended
	/// before its own finally block removed its id. Exceptions are swallowed, so a failed sweep
	/// only delays cleanup until the next call.
	/// </summary>
	private void updateThreads()
	{
		lock (this.threadList)
		{
			try
			{
				foreach (Thread current in this.activeThreads)
				{
					if (!current.IsAlive && this.threadList.Contains(current.Name))
					{
						this.threadList.Remove(current.Name);
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
	/// <summary>
	/// Files are queued and started one by one, then the method blocks until every job id has left
	/// threadList. The limit comes from the "maxConcurrency" setting, read with 10 as the second
	/// argument of GetSetting.
	/// </summary>
	public void ProcessBatch(string[] filesToProcess, Dictionary<string, string> findReplacePairs, string pageRange, bool strikethrough, bool underlinte, string outputFolder)
	{
		int value = Convert.ToInt32(LicenseManager.cyl.GetSetting("maxConcurrency", 10, false, true));
		Queue<string> queue = new Queue<string>();
		foreach (string item in filesToProcess)
		{
			queue.Enqueue(item);
		}
		// Nothing in this method signals the event, so each WaitOne acts only as a pause of 500 ms
		// or 2000 ms.
		AutoResetEvent autoResetEvent = new AutoResetEvent(false);
		while (queue.Count > 0)
		{
			string fileName = queue.Dequeue();
			PdfBatchProcessor.RedactionRequest request = new PdfBatchProcessor.RedactionRequest
			{
				fileName = fileName,
				findReplacePairs = findReplacePairs,
				pageRange = pageRange,
				strikethrough = strikethrough,
				underline = underlinte,
				outputFolder = outputFolder
			};
			// One GUID serves as the job id and as the thread name, which lets updateThreads match
			// a dead thread to its threadList entry.
			Guid guid = Guid.NewGuid();
			string text = guid.ToString();
			PdfBatchProcessor.JobItem job = default(PdfBatchProcessor.JobItem);
			job.SetRequest(request);
			job.Id = text;
			PdfBatchProcessor.JobItem par = job;
			// Each file gets its own thread running processFileReplacingStrings, with the JobItem
			// passed as the start argument.
			Thread thread = new Thread(new ParameterizedThreadStart(this.processFileReplacingStrings));
			thread.Name = text;
			thread.Start(par);
			lock (this.threadList)
			{
				this.threadList.Add(text);
			}
			this.activeThreads.Add(thread);
			// The check runs after the new id is added, so with value 10 the eleventh job starts
			// and the loop then polls until the count drops back to 10.
			while (this.threadList.Count > value)
			{
				autoResetEvent.WaitOne(500);
			}
		}
		// Drain phase. Each round drops empty ids, pauses two seconds and sweeps dead threads,
		// until no job is listed.
		while (this.threadList.Count > 0)
		{
			lock (this.threadList)
			{
				// Collects the positions of null or empty entries in one pass. They are removed
				// after the enumeration, because changing the list while enumerating it throws.
				List<int> list = new List<int>();
				int num = 0;
				foreach (string item2 in this.threadList)
				{
					if (string.IsNullOrEmpty(item2))
					{
						list.Add(num);
					}
					num++;
				}
				foreach (int index in list)
				{
					this.threadList.RemoveAt(index);
				}
			}
			autoResetEvent.WaitOne(2000);
			this.updateThreads();
		}
	}
	/// <summary>
	/// Deserializes a StampRequest and writes document info into one file or into every wildcard
	/// match. The raw prefix and suffix values are kept in text2 to text5 so each matched file
	/// starts again from them.
	/// </summary>
	public void ProcessMetadataJson(string parameters)
	{
		PdfBatchProcessor.StampRequest request = JsonConvert.DeserializeObject<PdfBatchProcessor.StampRequest>(parameters);
		PdfProcessor processor = new PdfProcessor(false);
		string text = Path.GetFileName(request.FileToProcess);
		string text2 = request.fileNameSuffix ?? string.Empty;
		string text3 = request.fileNamePrefix ?? string.Empty;
		string text4 = request.titlePrefix ?? string.Empty;
		string text5 = request.titleSuffix ?? string.Empty;
		// Only the file-name part may hold a wildcard. The directory part is taken as written.
		if (text.Contains("*") || text.Contains("?"))
		{
			string[] files = Directory.GetFiles(Path.GetDirectoryName(request.FileToProcess), text);
			string[] array = files;
			for (int i = 0; i < array.Length; i++)
			{
				string text6 = array[i];
				string text7 = string.Empty;
				// Mask tokens are replaced again for each file, and null becomes empty, so every
				// output name is built from freshly expanded text.
				request.fileNameSuffix = PdfProcessor.ReplaceMaskTokens(request.fileNameSuffix ?? string.Empty);
				request.fileNamePrefix = PdfProcessor.ReplaceMaskTokens(request.fileNamePrefix ?? string.Empty);
				request.titlePrefix = PdfProcessor.ReplaceMaskTokens(request.titlePrefix ?? string.Empty);
				request.titleSuffix = PdfProcessor.ReplaceMaskTokens(request.titleSuffix ?? string.Empty);
				if (string.IsNullOrEmpty(request.OutputFolder))
				{
					if (string.IsNullOrEmpty(request.fileNameSuffix))
					{
						request.fileNameSuffix = "@Process";
					}
					text7 = Path.Combine(Path.GetDirectoryName(text6), request.fileNamePrefix + Path.GetFileNameWithoutExtension(text6) + request.fileNameSuffix + Path.GetExtension(text6));
				}
				else
				{
					text7 = Path.Combine(request.OutputFolder, request.fileNamePrefix + Path.GetFileNameWithoutExtension(text6) + request.fileNameSuffix + Path.GetExtension(text6));
				}
				// All six edit flags are forced on, so every field in Attributes is applied. text7
				// is passed by ref and SetDocumentInfo may change it.
				PdfProcessor.DocumentInfoData info = request.Attributes;
				info.editTitle = true;
				info.editAuthor = true;
				info.editDateCreated = true;
				info.editKeywords = true;
				info.editProducer = true;
				info.editSubject = true;
				processor.SetDocumentInfo(text6, info, ref text7, request.titlePrefix, request.titleSuffix, string.Empty);
				// Restores the raw values so that neither the expanded tokens nor the "@Process"
				// default carry over to the next file.
				request.fileNameSuffix = text2;
				request.fileNamePrefix = text3;
				request.titlePrefix = text4;
				request.titleSuffix = text5;
			}
		}
		else
		{
			// On this path only the file-name prefix and suffix go through ReplaceMaskTokens. The
			// title prefix and suffix are passed on as given.
			string text8 = string.Empty;
			request.fileNameSuffix = PdfProcessor.ReplaceMaskTokens(request.fileNameSuffix);
			request.fileNamePrefix = PdfProcessor.ReplaceMaskTokens(request.fileNamePrefix);
			if (string.IsNullOrEmpty(request.OutputFolder))
			{
				if (string.IsNullOrEmpty(request.fileNameSuffix))
				{
					request.fileNameSuffix = "@Process";
				}
				text8 = Path.Combine(Path.GetDirectoryName(request.FileToProcess), request.fileNamePrefix + Path.GetFileNameWithoutExtension(request.FileToProcess) + request.fileNameSuffix + ".*" + Path.GetExtension(request.FileToProcess));
			}
			else
			{
				text8 = Path.Combine(request.OutputFolder, request.fileNamePrefix + Path.GetFileNameWithoutExtension(request.FileToProcess) + request.fileNameSuffix + Path.GetExtension(request.FileToProcess));
			}
			PdfProcessor.DocumentInfoData info2 = request.Attributes;
			info2.editTitle = true;
			info2.editAuthor = true;
			info2.editDateCreated = true;
			info2.editKeywords = true;
			info2.editProducer = true;
			info2.editSubject = true;
			processor.SetDocumentInfo(request.FileToProcess, info2, ref text8, request.titlePrefix, request.titleSuffix, string.Empty);
		}
	}
	/// <summary>
	/// Worker thread body. It runs this same executable with the request as JSON and expects
	/// standard output to hold one OperationResult JSON, the shape ProcessJsonToConsole writes.
	/// Only failures are recorded. A later failure for the same file name replaces the earlier one.
	/// </summary>
	private void processFileReplacingStrings(object obj)
	{
		// Unpacks the request and the job id. The id is needed in finally to release this job's
		// slot.
		PdfBatchProcessor.RedactionRequest processIo = ((PdfBatchProcessor.JobItem)obj).GetRequest();
		string id = ((PdfBatchProcessor.JobItem)obj).Id;
		try
		{
			// The whole request travels inside a quoted /processReplacingStrings argument, and
			// --quietMode is appended after it.
			string parameters = JsonConvert.SerializeObject(processIo);
			System.Diagnostics.Process process = new System.Diagnostics.Process
			{
				StartInfo = 
				{
					FileName = Assembly.GetExecutingAssembly().Location,
					Arguments = "/processReplacingStrings:\"" + parameters + "\" --quietMode",
					CreateNoWindow = true,
					UseShellExecute = false,
					RedirectStandardOutput = true
				}
			};
			process.Start();
			// Standard output is read to the end before WaitForExit. Waiting first could block for
			// good once the child fills the pipe buffer.
			string text = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			PdfBatchProcessor.OperationResult result = JsonConvert.DeserializeObject<PdfBatchProcessor.OperationResult>(text);
			if (!result.Success)
			{
				lock (this.FileResults)
				{
					this.FileResults[processIo.fileName] = result;
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception is recorded as a failure with the full ex.ToString text, including one
			// from starting the process or from parsing its output.
			lock (this.FileResults)
			{
				this.FileResults[processIo.fileName] = new PdfBatchProcessor.OperationResult
				{
					ErrorMessage = ex.ToString(),
					Success = false
				};
			}
		}
		finally
		{
			// Removing the id is what frees a slot for the throttle loop in ProcessBatch. It runs
			// whether the job succeeded or threw.
			lock (this.threadList)
			{
				this.threadList.Remove(id);
			}
		}
	}
	/// <summary>
	/// Runs ProcessFile in-process and drops the returned OperationResult.
	/// </summary>
	private void processMultipleFileReplacingStringsParallel(object obj)
	{
		this.ProcessFile((PdfBatchProcessor.RedactionRequest)obj);
	}
	/// <summary>
	/// Settings come from JSON. Both expiry strings go through ResolveRelativeDate, are parsed, and
	/// then one ExpiryContext is shared by every parallel ApplyToFile call.
	/// </summary>
	public void ApplyExpiry(string jFileString)
	{
		PdfBatchProcessor.ExpiryContext context = new PdfBatchProcessor.ExpiryContext();
		CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		context.Settings = JsonConvert.DeserializeObject<DocumentProtectionOptions>(jFileString);
		context.Settings.ExpiryDate = RelativeDateParser.ResolveRelativeDate(context.Settings.ExpiryDate);
		context.Settings.ExpiryTime = RelativeDateParser.ResolveRelativeDate(context.Settings.ExpiryTime);
		// Both values first go through ResolveRelativeDate and must then match exactly. "HH" takes
		// hours 00 to 23, so "09:30" and "13:00" both parse.
		context.ExpiryDate = DateTime.ParseExact(context.Settings.ExpiryDate, "dd/MM/yyyy", invariantCulture);
		context.ExpiryTime = DateTime.ParseExact(context.Settings.ExpiryTime, "HH:mm", invariantCulture);
		List<string> list = new List<string>();
		// The non-short-circuit | evaluates both Contains calls. A null FileToProcess throws
		// NullReferenceException before any file is read.
		if (context.Settings.FileToProcess.Contains("*") | context.Settings.FileToProcess.Contains("?"))
		{
			string directoryName = Path.GetDirectoryName(context.Settings.FileToProcess);
			string searchPattern = Path.GetFileName(context.Settings.FileToProcess);
			list.AddRange(Directory.GetFiles(directoryName, searchPattern));
		}
		else
		{
			list.Add(context.Settings.FileToProcess);
		}
		// Up to 10 files are handled at once. Parallel.ForEach returns only after all of them have
		// finished.
		Parallel.ForEach<string>(list, new ParallelOptions
		{
			MaxDegreeOfParallelism = 10
		}, new Action<string>(context.ApplyToFile));
	}
	/// <summary>
	/// Copies countries, IPs and emails from the settings into the context. The single-file case
	/// then calls ProtectPdfDrm directly, and a wildcard sends each match to context.ProtectFile in
	/// parallel.
	/// </summary>
	public void ProtectFromJson(string jsonString)
	{
		PdfBatchProcessor.ProtectionContext context = new PdfBatchProcessor.ProtectionContext();
		CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		context.Settings = JsonConvert.DeserializeObject<PdfProtectionSettings>(jsonString);
		context.Countries = new List<CountryEntry>();
		context.AllowedIpAddresses = new List<string>();
		context.Settings.ExpiryDate = RelativeDateParser.ResolveRelativeDate(context.Settings.ExpiryDate);
		context.Settings.ExpiryTime = RelativeDateParser.ResolveRelativeDate(context.Settings.ExpiryTime);
		context.ExpiryDate = DateTime.ParseExact(context.Settings.ExpiryDate, "dd/MM/yyyy", invariantCulture);
		// The parsed value is discarded. This call only checks that ExpiryTime matches "HH:mm" and
		// throws FormatException before any file is touched if it does not.
		DateTime.ParseExact(context.Settings.ExpiryTime, "HH:mm", invariantCulture);
		if (context.Settings.AllowedCountries != null)
		{
			foreach (KeyValuePair<string, string> current in context.Settings.AllowedCountries)
			{
				// Each allowed country becomes a CountryEntry holding the dictionary key as its
				// code and the value as its name, with isSelected false.
				CountryEntry countryEntry = new CountryEntry
				{
					isSelected = false,
					CountryCode = current.Key,
					CountryName = current.Value
				};
				context.Countries.Add(countryEntry);
			}
		}
		if (context.Settings.AllowedIPAddresses != null)
		{
			foreach (string current2 in context.Settings.AllowedIPAddresses)
			{
				context.AllowedIpAddresses.Add(current2);
			}
		}
		context.AllowedEmailList = new List<string>();
		if (context.Settings.AllowedEmails != null)
		{
			foreach (string current3 in context.Settings.AllowedEmails)
			{
				context.AllowedEmailList.Add(current3);
			}
		}
		// LockToEmails starts false and keeps that value if reading the setting throws.
		context.LockToEmails = false;
		try
		{
			context.LockToEmails = context.Settings.LockToEmails;
		}
		catch (Exception)
		{
		}
		if (context.Settings.FileToProcess.Contains("*") | context.Settings.FileToProcess.Contains("?"))
		{
			string directoryName = Path.GetDirectoryName(context.Settings.FileToProcess);
			string searchPattern = Path.GetFileName(context.Settings.FileToProcess);
			List<string> list = new List<string>();
			list.AddRange(Directory.GetFiles(directoryName, searchPattern));
			Parallel.ForEach<string>(list, new ParallelOptions
			{
				MaxDegreeOfParallelism = 10
			}, new Action<string>(context.ProtectFile));
		}
		else
		{
			PdfProcessor processor = new PdfProcessor(false);
			string text = string.Empty;
			// A blank or missing output folder puts the result beside the source, with its
			// extension changed to .pdf.
			if (string.IsNullOrEmpty(context.Settings.OutputFolder) | !Directory.Exists(context.Settings.OutputFolder))
			{
				text = Path.ChangeExtension(context.Settings.FileToProcess, ".pdf");
			}
			else
			{
				text = Path.Combine(context.Settings.OutputFolder, Path.GetFileNameWithoutExtension(context.Settings.FileToProcess) + ".pdf");
			}
			// Avoids overwriting by numbering the name. If report.pdf exists, report (1).pdf is
			// tried next, then report (2).pdf. The base name comes from text2, the first
			// candidate, so the numbers never stack up as in "report (1) (2)".
			int num = 1;
			string text2 = text;
			while (File.Exists(text))
			{
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text2);
				text = Path.Combine(Path.GetDirectoryName(text2), string.Format("{0} ({1})", fileNameWithoutExtension, num) + ".pdf");
				num++;
			}
			processor.ProtectPdfDrm(context.Settings.FileToProcess, text, context.Settings.SetPDFToExpire, context.Settings.LockPDFToCountries, context.Settings.LockToIPAddresses, context.Settings.ExpireOnDate, context.ExpiryDate, context.Settings.ExpireAfterXdays, context.Settings.Xdays, context.Countries, context.AllowedIpAddresses, context.Settings.UseCloudValidation, context.Settings.PDFUserPassword, context.Settings.PDFOwnerPassword, context.Settings.AllowPrinting, context.Settings.MaximumNumberOfPrints, context.Settings.ExpiryMessage, context.Settings.LockToXDevices, context.Settings.MaxDevices, context.LockToEmails, context.AllowedEmailList, true, string.Empty, string.Empty);
		}
	}
	/// <summary>
	/// A wildcard name runs context.ProcessFile in parallel and reports through Results. A plain
	/// name calls ProcessFile once. Message boxes appear only when showResult is set.
	/// </summary>
	public void RunJsonBatch(string parameters)
	{
		PdfBatchProcessor.BatchContext context = new PdfBatchProcessor.BatchContext();
		context.Owner = this;
		context.Request = JsonConvert.DeserializeObject<PdfBatchProcessor.RedactionRequest>(parameters);
		if (context.Request.fileName.Contains("*") | context.Request.fileName.Contains("?"))
		{
			string directoryName = Path.GetDirectoryName(context.Request.fileName);
			string searchPattern = Path.GetFileName(context.Request.fileName);
			List<string> list = new List<string>();
			list.AddRange(Directory.GetFiles(directoryName, searchPattern));
			// Any entry in Results after the loop is treated as an error for the whole batch.
			context.Results = new Dictionary<string, PdfBatchProcessor.OperationResult>();
			Parallel.ForEach<string>(list, new ParallelOptions
			{
				MaxDegreeOfParallelism = 10
			}, new Action<string>(context.ProcessFile));
			if (context.Results.Count > 0)
			{
				bool showResult = context.Request.showResult;
				if (showResult)
				{
					MessageBox.Show("Errors appeard while doing some of the operations to the files", "DONE!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
				// The log name carries a two-digit year, month, day and then hours, minutes and
				// seconds. The file is written as JSON whether or not showResult is set.
				string text = Path.Combine(Path.GetTempPath(), "log-" + DateTime.Now.ToString("yyMMdd-HH-mm-ss") + ".error");
				string contents = JsonConvert.SerializeObject(context.Results);
				File.WriteAllText(text, contents);
				bool showResult2 = context.Request.showResult;
				if (showResult2)
				{
					// Hands the log path to Process.Start so it opens in its associated program.
					System.Diagnostics.Process.Start(text);
				}
			}
			else
			{
				bool showResult3 = context.Request.showResult;
				if (showResult3)
				{
					MessageBox.Show("Operation completed successfully", "DONE!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}
		else
		{
			PdfBatchProcessor.OperationResult result = this.ProcessFile(context.Request);
			bool success = result.Success;
			if (success)
			{
				bool showResult4 = context.Request.showResult;
				if (showResult4)
				{
					MessageBox.Show("Operation completed successfully", "DONE!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
			else
			{
				bool showResult5 = context.Request.showResult;
				if (showResult5)
				{
					MessageBox.Show("Found some errors:\n" + result.ErrorMessage, "DONE!", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}
	}
	/// <summary>
	/// Works on a struct copy of the request. Replacing findReplacePairs here changes only this
	/// copy, but an existing dictionary object is shared with the caller. Failures come back as a
	/// result holding ex.Message and are not thrown.
	/// </summary>
	public PdfBatchProcessor.OperationResult ProcessFile(PdfBatchProcessor.RedactionRequest printSettings)
	{
		PdfBatchProcessor.OperationResult result;
		try
		{
			// Each line of the pairs file takes the form "find => replace", with both sides
			// trimmed. Lines without "=>" are skipped. Keys already present are kept, so the first
			// value wins. From "a=>b=>c", only a maps to b.
			if (!string.IsNullOrEmpty(printSettings.findReplacePairsFile) && File.Exists(printSettings.findReplacePairsFile))
			{
				string[] array = File.ReadAllLines(printSettings.findReplacePairsFile);
				for (int i = 0; i < array.Length; i++)
				{
					string line = array[i];
					if (line.Contains("=>"))
					{
						string text = line.Split(new string[]
						{
							"=>"
						}, StringSplitOptions.None)[0].Trim();
						string value = line.Split(new string[]
						{
							"=>"
						}, StringSplitOptions.None)[1].Trim();
						if (printSettings.findReplacePairs == null)
						{
							printSettings.findReplacePairs = new Dictionary<string, string>();
						}
						// The dictionary object can be shared by requests copied from the same
						// struct, so additions are made while holding its lock.
						lock (printSettings.findReplacePairs)
						{
							if (!printSettings.findReplacePairs.ContainsKey(text))
							{
								printSettings.findReplacePairs.Add(text, value);
							}
						}
					}
				}
			}
			PdfProcessor processor = new PdfProcessor(true);
			int num = 99999;
			int num2 = 0;
			string text2 = printSettings.outputFolder;
			string text3 = string.Empty;
			string fileNamePrefix = string.Empty;
			// With no output folder and no suffix, the suffix is "@Replaced " including its
			// trailing space. Otherwise the suffix, and any prefix, go through ReplaceMaskTokens.
			if (string.IsNullOrEmpty(text2))
			{
				if (string.IsNullOrEmpty(printSettings.fileNameSuffix))
				{
					text3 = "@Replaced ";
				}
				else
				{
					text3 = PdfProcessor.ReplaceMaskTokens(printSettings.fileNameSuffix);
					if (!string.IsNullOrEmpty(printSettings.fileNamePrefix))
					{
						fileNamePrefix = PdfProcessor.ReplaceMaskTokens(printSettings.fileNamePrefix);
					}
				}
			}
			else
			{
				text3 = PdfProcessor.ReplaceMaskTokens(printSettings.fileNameSuffix);
				if (!string.IsNullOrEmpty(printSettings.fileNamePrefix))
				{
					fileNamePrefix = PdfProcessor.ReplaceMaskTokens(printSettings.fileNamePrefix);
				}
			}
			// output is passed by ref into ReplaceText, which may change the final path.
			string output = AppUtilities.BuildOutputPath(printSettings.fileName, text3, text2, fileNamePrefix);
			processor.ReplaceText(printSettings.fileName, ref output, printSettings.findReplacePairs, printSettings.useRegex, num, out num2, false, default(FileProcessorViewModel.FontSettings), printSettings.pageRange, printSettings.strikethrough, printSettings.underline, true, -1, false);
			result = new PdfBatchProcessor.OperationResult
			{
				Success = true,
				ErrorMessage = string.Empty
			};
		}
		catch (Exception ex)
		{
			result = new PdfBatchProcessor.OperationResult
			{
				Success = false,
				ErrorMessage = ex.Message
			};
		}
		return result;
	}
	public void ProcessJsonToConsole(string findReplacePairsJSON)
	{
		try
		{
			PdfBatchProcessor.RedactionRequest printSettings = JsonConvert.DeserializeObject<PdfBatchProcessor.RedactionRequest>(findReplacePairsJSON);
			if (!string.IsNullOrEmpty(printSettings.findReplacePairsFile) && File.Exists(printSettings.findReplacePairsFile))
			{
				string[] array = File.ReadAllLines(printSettings.findReplacePairsFile);
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					if (text.Contains("=>"))
					{
						string text2 = text.Split(new string[]
						{
							"=>"
						}, StringSplitOptions.None)[0].Trim();
						string value = text.Split(new string[]
						{
							"=>"
						}, StringSplitOptions.None)[1].Trim();
						if (printSettings.findReplacePairs == null)
						{
							printSettings.findReplacePairs = new Dictionary<string, string>();
						}
						if (!printSettings.findReplacePairs.ContainsKey(text2))
						{
							printSettings.findReplacePairs.Add(text2, value);
						}
					}
				}
			}
			PdfProcessor processor = new PdfProcessor(true);
			int num = 0;
			string text3 = printSettings.outputFolder;
			string output = AppUtilities.BuildOutputPath(printSettings.fileName, "@Replaced ", text3, string.Empty);
			processor.ReplaceText(printSettings.fileName, ref output, printSettings.findReplacePairs, printSettings.useRegex, 99999, out num, false, default(FileProcessorViewModel.FontSettings), printSettings.pageRange, printSettings.strikethrough, printSettings.underline, true, -1, false);
			Console.Write(JsonConvert.SerializeObject(new PdfBatchProcessor.OperationResult
			{
				ErrorMessage = string.Empty,
				Success = true
			}));
		}
		catch (Exception ex)
		{
			// Failures report the full ex.ToString text, while ProcessFile reports only
			// ex.Message.
			Console.Write(JsonConvert.SerializeObject(new PdfBatchProcessor.OperationResult
			{
				Success = false,
				ErrorMessage = ex.ToString()
			}));
		}
	}
	private sealed partial class ExpiryContext
	{
		/// <summary>
		/// Per-call state for ApplyExpiry, shared by all of its parallel calls.
		/// </summary>
		public DocumentProtectionOptions Settings;
		public DateTime ExpiryDate;
		/// <summary>
		/// Parsed from "HH:mm" alone, so the time of day is the only meaningful part.
		/// </summary>
		public DateTime ExpiryTime;
	}
	private sealed partial class ProtectionContext
	{
		/// <summary>
		/// Per-call state for ProtectFromJson, with lists copied from Settings before any file is
		/// processed.
		/// </summary>
		public PdfProtectionSettings Settings;
		public DateTime ExpiryDate;
		public List<CountryEntry> Countries;
		public List<string> AllowedIpAddresses;
		public bool LockToEmails;
		public List<string> AllowedEmailList;
	}
	private sealed partial class BatchContext
	{
		/// <summary>
		/// Per-call state for RunJsonBatch. Owner links back to the processor that created it.
		/// </summary>
		public PdfBatchProcessor.RedactionRequest Request;
		public PdfBatchProcessor Owner;
		public Dictionary<string, PdfBatchProcessor.OperationResult> Results;
	}
	/// <summary>
	/// Value type, so each assignment copies the fields. The findReplacePairs dictionary is still
	/// shared by reference between the copies.
	/// </summary>
	public struct RedactionRequest
	{
		public string fileName { get; set; }
		public Dictionary<string, string> findReplacePairs { get; set; }
		public bool useRegex { get; set; }
		public string pageRange { get; set; }
		public bool underline { get; set; }
		public bool strikethrough { get; set; }
		public string outputFolder { get; set; }
		public string findReplacePairsFile { get; set; }
		public bool showResult { get; set; }
		public string fileNameSuffix { get; set; }
		public string fileNamePrefix { get; set; }
	}
	public struct StampRequest
	{
		public PdfProcessor.DocumentInfoData Attributes { get; set; }
		public string FileToProcess { get; set; }
		public string OutputFolder { get; set; }
		public string fileNameSuffix { get; set; }
		public string fileNamePrefix { get; set; }
		public string titlePrefix { get; set; }
		public string titleSuffix { get; set; }
	}
	/// <summary>
	/// The format exchanged between the child process and processFileReplacingStrings, and also the
	/// value ProcessFile returns.
	/// </summary>
	public struct OperationResult
	{
		public bool Success { get; set; }
		public string ErrorMessage { get; set; }
	}
	private partial struct JobItem
	{
		/// <summary>
		/// Filled through SetRequest and read through GetRequest. Id holds the GUID string that
		/// also names the worker thread.
		/// </summary>
		private PdfBatchProcessor.RedactionRequest request;
		public string Id { get; set; }
	}
}
