/*
 * Runs find-and-replace jobs on PDF files, either in this process or by launching copies of this
 * executable. invokeExternalProcess queues the files and starts one thread per file. Each thread,
 * in invokeFindReplaceAsync, runs a child with the /findreplace switch and a JSON payload, then
 * parses the child's JSON ResultModel from standard output; the string overload of
 * ProcessFindReplaceCommand is the child's side. PreProcessFindReplaceJsonCommand instead handles
 * a payload in this process, expanding a wildcard file name into many files run in parallel. The
 * tasks list of running job IDs is the state the launching loop and the worker threads share.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BrideZo.CommandLineInterface
{
    public class CommandLineController
    {
        /// <summary>
        /// Job description sent as JSON, both on the child command line and to
        /// PreProcessFindReplaceJsonCommand. Newtonsoft uses the property names as they are for the
        /// JSON keys, so their lowercase spelling is part of the payload format.
        /// </summary>
        public struct FindReplacePayloadModel
        {
            public string fileName { get; set; }
            public Dictionary<string, string> findReplacePairs { get; set; }
            public Boolean useRegex { get; set; }
            public string pageRange { get; set; }
            public Boolean underline { get; set; }
            public Boolean strikethrough { get; set; }
            public string outputFolder { get; set; }
            public string findReplacePairsFile { get; set; }
            public bool showResult { get; set; }
            public string fileNameSuffix { get; set; }
        }

        /// <summary>
        /// Outcome of one file's job. The child writes it as JSON to standard output, and the
        /// parent deserializes the whole output back into it.
        /// </summary>
        public struct ResultModel
        {
            public bool Success { get; set; }
            public String ErrorMessage { get; set; }
        }

        /// <summary>
        /// Failures from child runs, keyed by input file path. Worker threads write it under a lock
        /// on the dictionary itself, and a later failure for the same path replaces the earlier
        /// one. Successful files get no entry.
        /// </summary>
        public Dictionary<String, ResultModel> errorCollection = new Dictionary<string, ResultModel>();
        private int getProcessCount()
        {
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length - 1;
        }

        /// <summary>
        /// Drops from tasks the IDs of threads that are no longer alive, matching each thread by
        /// its Name. A worker removes its own ID in its finally block, but it can finish before the
        /// launching loop adds that ID, which leaves the ID behind; this pass clears such IDs so
        /// the final wait can end. Any exception is ignored.
        /// </summary>
        private void InspectThreads()
        {
            try
            {
                lock (tasks)
                {
                    foreach (Thread thr in threads)
                    {
                        if (!thr.IsAlive && tasks.Contains(thr.Name))
                        {
                            tasks.Remove(thr.Name);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs each file in a separate child process, each driven by its own thread, and returns
        /// only when all have finished, leaving failures in errorCollection. Every file shares the
        /// same pairs, page range, marking flags and output folder.
        /// </summary>
        public void invokeExternalProcess(string[] files, Dictionary<String, String> dict, String pageRanges, Boolean strikethrough, Boolean underline, string outputFolder)
        {
            // Reads the "Maxthreads" setting, with 10 as the default.
            int maxProcesses = Convert.ToInt32(App.gApplicationSettings.GetSetting("Maxthreads", 10, false, true));
            // Files are started in the order given, and a path listed twice is processed twice,
            // each time in its own child.
            Queue<String> filesQueue = new Queue<string>();
            foreach (var file in files)
            {
                filesQueue.Enqueue(file);
            }

            // Nothing ever calls Set on this event, so each WaitOne below times out and acts as a
            // fixed pause.
            AutoResetEvent serviceStatus = new AutoResetEvent(false);

            while (filesQueue.Count > 0)
            {
                string file = filesQueue.Dequeue();

                FindReplacePayloadModel model = new FindReplacePayloadModel()
                {
                    fileName = file,
                    findReplacePairs = dict,
                    pageRange = pageRanges,
                    strikethrough = strikethrough,
                    underline = underline,
                    outputFolder = outputFolder
                };

                // The GUID is both the thread's Name and its entry in tasks, which is how
                // InspectThreads links a thread to its entry.
                string thread_Id = Guid.NewGuid().ToString();

                ThreadState state = new ThreadState()
                {
                    command = model,
                    Id = thread_Id
                };

                Thread thread = new Thread(new ParameterizedThreadStart(invokeFindReplaceAsync));
                thread.Name = thread_Id;
                thread.Start(state);

                // The ID is added after Start, under the same lock the worker takes to remove it.
                lock (tasks)
                {
                    tasks.Add(thread_Id);
                }
                threads.Add(thread);


                // Throttle that waits in 500 ms steps until enough children finish. The test is
                // strictly greater, so with maxProcesses 10 the 11th start makes the count 11 and
                // only then does the loop wait, which allows up to 11 children at once.
                while (tasks.Count > maxProcesses)
                {
                    serviceStatus.WaitOne(500);
                }
            }

            // After every file has started, wait until all job IDs are gone, checking every 2 s.
            // Empty IDs are dropped first, then InspectThreads clears IDs of dead threads.
            while (tasks.Count > 0)
            {
                lock (tasks)
                {
                    var tasksRemove = new List<int>();
                    int count = 0;
                    foreach (var _task in tasks)
                    {
                        if (String.IsNullOrEmpty(_task))
                        {
                            tasksRemove.Add(count);
                        }
                        count++;
                    }

                    foreach (var index in tasksRemove)
                    {
                        tasks.RemoveAt(index);
                    }
                }
                serviceStatus.WaitOne(2000);

                InspectThreads();
            }
        }
        /// <summary>
        /// Runs the app as a child process for one file and reads its result from the output
        /// </summary>
        /// <param name="info"></param>
        private void invokeFindReplaceAsync(Object info)
        {
            // The state arrives as object through ParameterizedThreadStart and is unboxed back
            // into its struct.
            ThreadState state = (ThreadState)info;
            FindReplacePayloadModel model = state.command;
            String taskId = state.Id;
            try
            {
                string json = JsonConvert.SerializeObject(model);

                // The child is this same executable with the /findreplace switch, and the JSON
                // payload is passed as it is: the child cuts it from its raw command line.
                ProcessStartInfo infox = new ProcessStartInfo()
                {
                    FileName = Assembly.GetExecutingAssembly().Location,
                    Arguments = "/findreplace " + json,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };

                Process p = new Process();
                p.StartInfo = infox;
                p.Start();
                // All of standard output is read before WaitForExit, so a child that writes more
                // than the pipe buffer holds cannot stall waiting for the parent to read.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();

                // The whole output must be one JSON ResultModel. Any other output throws here and
                // is recorded by the catch below with the full exception text.
                ResultModel resultInfo = JsonConvert.DeserializeObject<ResultModel>(output);

                if (!resultInfo.Success)
                {
                    lock (errorCollection)
                    {
                        errorCollection[model.fileName] = resultInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                // Launch, read or parse failures are stored the same way as a failure the child
                // reports, under the input path.
                lock (errorCollection)
                {
                    errorCollection[model.fileName] = new ResultModel() { ErrorMessage = ex.ToString(), Success = false };
                }
            }
            finally
            {
                // Runs on every path, so the throttle and the final wait in invokeExternalProcess
                // see this job end.
                lock (tasks)
                {
                    tasks.Remove(taskId);
                }
            }
        }

        private static string QuoteArgument(string value)
        {
            if (value == null)
                return "\"\"";

            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(ch);
                }
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// IDs of started child jobs that have not yet finished. Every change to it in this class
        /// is made under a lock on the list itself.
        /// </summary>
        private List<string> tasks = new List<string>();
        /// <summary>
        /// Every thread invokeExternalProcess has started. Entries are never removed, so
        /// InspectThreads also scans threads from earlier calls.
        /// </summary>
        private List<Thread> threads = new List<Thread>();
        private void ProcessFindReplaceCommandThread(object m)
        {
            ProcessFindReplaceCommand((FindReplacePayloadModel)m);
        }

        /// <summary>
        /// Entry point for a JSON payload handled in this process. A file name containing * or ? is
        /// split into folder and pattern, so C:\docs\*.pdf gives folder C:\docs and pattern *.pdf;
        /// any other name is processed as one file. fileName must be non-null, because Contains is
        /// called on it.
        /// </summary>
        public void PreProcessFindReplaceJsonCommand(string json)
        {
            FindReplacePayloadModel model = JsonConvert.DeserializeObject<FindReplacePayloadModel>(json);

            if (model.fileName.Contains("*") | model.fileName.Contains("?"))
            {
                //search criteria
                string folder = System.IO.Path.GetDirectoryName(model.fileName);
                string fileSearch = System.IO.Path.GetFileName(model.fileName);

                List<String> files = new List<string>();
                files.AddRange(System.IO.Directory.GetFiles(folder, fileSearch));

                Dictionary<String, ResultModel> failedResults = new Dictionary<string, ResultModel>();
                // Runs up to 10 files at once in this process. Failures are gathered under a lock,
                // keyed by file path, and successes leave no record.
                Parallel.ForEach(files, new ParallelOptions { MaxDegreeOfParallelism = 10 }, (file) =>
                {
                    FindReplacePayloadModel _model = new FindReplacePayloadModel()
                    {
                        fileName = file,
                        findReplacePairs = model.findReplacePairs,
                        findReplacePairsFile = model.findReplacePairsFile,
                        outputFolder = model.outputFolder,
                        pageRange = model.pageRange,
                        showResult = model.showResult,
                        strikethrough = model.strikethrough,
                        underline = model.underline,
                        useRegex = model.useRegex,
                        fileNameSuffix = model.fileNameSuffix
                    };

                    ResultModel rs = ProcessFindReplaceCommand(_model);

                    if (!rs.Success)
                    {
                        lock (failedResults)
                        {
                            failedResults[file] = rs;
                        }
                    }
                });

                // The JSON log of failures is written to the temp folder whether or not showResult
                // is set, with a timestamp to the second in its name. With showResult, the file is
                // also started as a process so that it opens in its associated program.
                if (failedResults.Count > 0)
                {
                    if (model.showResult)
                        MessageBox.Show("Some files failed to get processed. A log file of the results will now open in your text editor", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Warning);
                    string file = Path.Combine(Path.GetTempPath(), "BrideZo-ResultLog-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(failedResults);
                    File.WriteAllText(file, data);

                    if (model.showResult)
                        System.Diagnostics.Process.Start(file);

                }
                else
                {
                    if (model.showResult)
                        MessageBox.Show("Success! All files processed successfully", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                // For a single file the result is only shown, and nothing is logged.
                ResultModel rs = ProcessFindReplaceCommand(model);

                if (rs.Success)
                {
                    if (model.showResult)
                        MessageBox.Show("Success! All files processed successfully", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    if (model.showResult)
                        MessageBox.Show("Failed to process PDF file \r\n " + rs.ErrorMessage, "BrideZo", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        /// <summary>
        /// Processes one file in this process and reports the outcome instead of throwing: any
        /// exception becomes Success false with only its Message. The payload is a struct copy, so
        /// a dictionary created here for file pairs stays local, while additions to an existing
        /// dictionary are seen by everyone holding it.
        /// </summary>
        public ResultModel ProcessFindReplaceCommand(FindReplacePayloadModel model)
        {
            try
            {
                if (!string.IsNullOrEmpty(model.findReplacePairsFile))
                    if (File.Exists(model.findReplacePairsFile))
                    {
                        // Each line containing => yields one pair, trimmed on both sides. With
                        // several arrows only the first two parts count, so "a => b => c" gives
                        // find "a" and replace "b". Lines without => are skipped, and a missing
                        // pairs file is passed over without error.
                        foreach (var lines in File.ReadAllLines(model.findReplacePairsFile))
                        {
                            if (lines.Contains("=>"))
                            {
                                string Find = lines.Split(new string[] { "=>" }, StringSplitOptions.None)[0].Trim();
                                string Rep = lines.Split(new string[] { "=>" }, StringSplitOptions.None)[1].Trim();
                                if (model.findReplacePairs == null)
                                    model.findReplacePairs = new Dictionary<string, string>();
                                // Pairs already in the payload take precedence over the same key
                                // in the file. A wildcard job's files share the job's pairs, and
                                // each adds under a lock.
                                lock (model.findReplacePairs)
                                {
                                    if (!model.findReplacePairs.ContainsKey(Find))
                                        model.findReplacePairs.Add(Find, Rep);
                                }
                            }
                        }
                    }

                PDFUtility pdfUtil = new PDFUtility();
                // Match cap passed to AdvancedFindReplaceRedactInPDF.
                int maxMatches = 99999;
                int totalMatchCount = 0;
                string outputFolder = model.outputFolder;

                // Picks the output name suffix. Writing beside the input uses fileNameSuffix, or
                // "processed" when it is empty; with an output folder, the suffix comes from
                // PDFUtility.GenerateReplacementStringFrom applied to fileNameSuffix.
                var suffix = "";
                if (string.IsNullOrEmpty(outputFolder))
                {
                    if (String.IsNullOrEmpty(model.fileNameSuffix))
                        suffix = "processed";
                    else
                        suffix = model.fileNameSuffix;
                }
                else
                {
                    suffix = PDFUtility.GenerateReplacementStringFrom(model.fileNameSuffix);
                }

                // _targetFilePath is passed by ref, so the PDF routine may change the path it
                // writes to.
                string _targetFilePath = Utility.GetNewFileNameFromExisting(model.fileName, suffix, outputFolder);
                pdfUtil.AdvancedFindReplaceRedactInPDF(model.fileName, ref _targetFilePath, model.findReplacePairs, model.useRegex, maxMatches, out totalMatchCount, false, new PDFFindReplaceViewModel.FindReplaceFontModel(), model.pageRange, model.strikethrough, model.underline);
                return new ResultModel() { Success = true, ErrorMessage = "" };
            }
            catch (Exception e)
            {
                return new ResultModel() { Success = false, ErrorMessage = e.Message };
            }
        }


        /// <summary>
        /// Bundles a job's payload and ID into the single object that ParameterizedThreadStart
        /// accepts.
        /// </summary>
        private struct ThreadState
        {
            public FindReplacePayloadModel command { get; set; }
            public string Id { get; set; }

        }
        /// <summary>
        /// Child-process side of invokeExternalProcess: parses the command-line JSON, runs the job
        /// and writes a JSON ResultModel to standard output, which is what the parent parses.
        /// Unlike the struct overload, it always uses the "processed" suffix, adds file pairs
        /// without a lock, and reports the full exception text. A malformed payload is reported as
        /// a failure the same way.
        /// </summary>
        public void ProcessFindReplaceCommand(string json)
        {


            try
            {
                FindReplacePayloadModel model = JsonConvert.DeserializeObject<FindReplacePayloadModel>(json);

                if (!string.IsNullOrEmpty(model.findReplacePairsFile))
                    if (File.Exists(model.findReplacePairsFile))
                    {
                        foreach (var lines in File.ReadAllLines(model.findReplacePairsFile))
                        {
                            if (lines.Contains("=>"))
                            {
                                string Find = lines.Split(new string[] { "=>" }, StringSplitOptions.None)[0].Trim();
                                string Rep = lines.Split(new string[] { "=>" }, StringSplitOptions.None)[1].Trim();
                                if (model.findReplacePairs == null)
                                    model.findReplacePairs = new Dictionary<string, string>();
                                if (!model.findReplacePairs.ContainsKey(Find))
                                    model.findReplacePairs.Add(Find, Rep);
                            }
                        }
                    }

                PDFUtility pdfUtil = new PDFUtility();
                int maxMatches = 99999;
                int totalMatchCount = 0;
                string outputFolder = model.outputFolder;
                string _targetFilePath = Utility.GetNewFileNameFromExisting(model.fileName, "processed", outputFolder);
                pdfUtil.AdvancedFindReplaceRedactInPDF(model.fileName, ref _targetFilePath, model.findReplacePairs, model.useRegex, maxMatches, out totalMatchCount, false, new PDFFindReplaceViewModel.FindReplaceFontModel(), model.pageRange, model.strikethrough, model.underline);
                Console.Write(JsonConvert.SerializeObject(new ResultModel() { ErrorMessage = "", Success = true }));


            }
            catch (Exception ex)
            {
                Console.Write(JsonConvert.SerializeObject(new ResultModel() { Success = false, ErrorMessage = ex.ToString() }));
            }
        }


    }
}
