/*
 * Turns PDF text or given text into prompts, posts them to a completion service and returns the
 * cleaned replies. TranslateText first checks the license state, then gets text through
 * ExtractText and splits it into chunks. It sends one request per chunk and passes each returned
 * choice through CleanResponse, which uses IsInvalidToken to strip leading characters.
 */
using App.Windows;
using Aspose.Pdf.Text;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

public sealed partial class PdfTextExtractor
{
	public PdfTextExtractor()
	{
	}

	private string ExtractText(string filePath, int firstPage, int lastPage)
	{
		int pageNumber = 0;
		Aspose.Pdf.Document document = new Aspose.Pdf.Document(filePath);
		// Both bounds at -1 read the whole document in one pass. Otherwise pages firstPage through
		// lastPage, inclusive, are read one at a time and joined with a separator.
		if (firstPage == -1 && lastPage == -1)
		{
			TextAbsorber textAbsorber = new TextAbsorber();
			document.Pages.Accept(textAbsorber);
			return textAbsorber.Text;
		}
		List<string> pageTexts = new List<string>();
		TextAbsorber pageAbsorber = new TextAbsorber();
		for (pageNumber = firstPage; pageNumber <= lastPage; pageNumber++)
		{
			pageAbsorber = new TextAbsorber();
			document.Pages[pageNumber].Accept(pageAbsorber);
			string item = pageAbsorber.Text;
			pageTexts.Add(item);
		}
		return string.Join(StringTable.Get(276893182), pageTexts.ToArray());
	}

	public string TranslateText(string filePath, WrapMode mode, int maxTokens, string apiKey, int firstPage, int lastPage, bool useGivenText, string text)
	{
		string message = StringTable.Get(276897232);
		bool isAllowed = true;
		// Kind 99 is allowed up to 14 days used; kind 1 is always refused. On refusal, a Yes
		// answer tries Process.Start on a stored string and ignores any failure, and null is
		// returned either way.
		if (LicenseManager.LicenseKind.GetValue() == 99 && LicenseManager.DaysUsed.GetValue() > 14)
		{
			isAllowed = false;
		}
		else if (LicenseManager.LicenseKind.GetValue() == 1)
		{
			isAllowed = false;
		}
		if (!isAllowed)
		{
			if (System.Windows.MessageBox.Show(message, StringTable.Get(276904255), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				try
				{
					Process.Start(StringTable.Get(276898847));
				}
				catch (Exception)
				{
				}
			}
			return null;
		}
		if (!useGivenText)
		{
			text = ExtractText(filePath, firstPage, lastPage);
		}
		List<string> chunks = new List<string>();
		int chunkSize = maxTokens;
		bool isChunked = false;
		// Chunk size is maxTokens capped at 4000. Example: 9000 characters with maxTokens 5000
		// give chunks of 4000, 4000 and 1000.
		if (chunkSize > 4000)
		{
			chunkSize = 4000;
		}
		if (text.Length > chunkSize)
		{
			isChunked = true;
			int offset = 0;
			while (offset < text.Length)
			{
				int remaining = text.Length - offset;
				int length = (remaining < chunkSize) ? remaining : chunkSize;
				string item = text.Substring(offset, length);
				chunks.Add(item);
				offset += chunkSize;
			}
		}
		else
		{
			chunks.Add(text);
			isChunked = false;
		}
		List<string> results = new List<string>();
		foreach (string chunk in chunks)
		{
			string prompt = string.Empty;
			// A mode not listed here leaves the prompt empty.
			switch (mode)
			{
			case WrapMode.Grammar:
				prompt = string.Format(StringTable.Get(276896872), maxTokens, chunk);
				break;
			case WrapMode.Complete:
				prompt = chunk + StringTable.Get(276896829);
				break;
			case WrapMode.Rephrase:
				prompt = StringTable.Get(276896815) + chunk;
				break;
			case WrapMode.Answer:
				prompt = StringTable.Get(276896997) + chunk;
				break;
			case WrapMode.Dialogue:
				prompt = StringTable.Get(276894544) + chunk;
				break;
			}
			CompletionRequest request = new CompletionRequest();
			request.Prompt = prompt;
			request.MaxTokens = maxTokens;
			string sockURL = StringTable.Get(276894588);
			string method = StringTable.Get(276894490);
			string key = apiKey;
			KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>(StringTable.Get(276894479), StringTable.Get(276894499) + key);
			string postParameter = JsonConvert.SerializeObject(request);
			Exception exception = new Exception(StringTable.Get(276894673));
			// A null response throws the exception, which the call receives by ref and may
			// replace.
			string response = AppUtilities.PostRequestBody(sockURL, method, postParameter, keyValuePair, ref exception);
			if (response != null)
			{
				ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse>(response);
				// With several chunks, every choice is kept and the loop pauses one second before
				// the next request; a single chunk ends the loop after its choices are added.
				if (isChunked)
				{
					foreach (CompletionChoice choice in apiResponse.Choices)
					{
						results.Add(CleanResponse(choice.Text));
					}
					Thread.Sleep(500);
					Thread.Sleep(500);
					continue;
				}
				foreach (CompletionChoice choice in apiResponse.Choices)
				{
					string cleaned = CleanResponse(choice.Text);
					results.Add(cleaned);
				}
				break;
			}
			throw exception;
		}
		// Results are joined with the same separator used between pages.
		return string.Join(StringTable.Get(276893182), results.ToArray());
	}

	private string CleanResponse(string text)
	{
		// i stays 0 and each pass removes the first character, so leading characters are dropped
		// until one passes IsInvalidToken or the text is empty.
		for (int i = 0; i < text.Length; text = text.Remove(i, 1))
		{
			char c = text[i];
			if (IsInvalidToken(string.Format(StringTable.Get(276892687), c)))
			{
				break;
			}
		}
		text = text.Trim();
		// Text not starting with an uppercase letter loses its characters up to and including the
		// position where a stored string first occurs; with no match it is left unchanged.
		if (text.Length > 0 && !char.IsUpper(text[0]))
		{
			string trimmed = text;
			int index = trimmed.IndexOf(StringTable.Get(276901807));
			if (index > -1)
			{
				trimmed = trimmed.Remove(0, index + 1);
			}
			text = trimmed;
		}
		return text;
	}

	public static bool IsInvalidToken(string token)
	{
		Regex regex = new Regex(StringTable.Get(276894661));
		// Two stored tokens are always valid; any other token is invalid when the regex does not
		// match it. The regex is rebuilt on each call.
		if (token == StringTable.Get(276894712))
		{
			return false;
		}
		if (token == StringTable.Get(276894688))
		{
			return false;
		}
		if (!regex.IsMatch(token))
		{
			return true;
		}
		return false;
	}
}
