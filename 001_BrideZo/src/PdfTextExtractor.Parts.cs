using System.Collections.Generic;
using Newtonsoft.Json;

// Parts the first commit lacks: the prompt kinds TranslateText switches on, and the service's reply.
public sealed partial class PdfTextExtractor
{
	public enum WrapMode { Grammar, Complete, Rephrase, Answer, Dialogue }
}

/// <summary>
/// Reply of the text-completion service; its "choices" map onto CompletionChoice.
/// </summary>
public sealed class ApiResponse
{
	[JsonProperty("choices")]
	public List<CompletionChoice> Choices { get; set; }
}
