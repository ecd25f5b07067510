/*
 * Data holder for one choice entry that Newtonsoft.Json maps to and from the snake_case names in
 * the JsonProperty attributes, for example finish_reason to FinishReason.
 */
using System;
using Newtonsoft.Json;

public sealed class CompletionChoice
{
	private string text;

	private long index;

	private object logprobs;

	private string finishReason;

	public CompletionChoice()
	{
	}

	/// <summary>
	/// Gets or sets the text.
	/// </summary>
	/// <value>
	/// The text.
	/// </value>
	[JsonProperty("text")]
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}

	[JsonProperty("index")]
	public long Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	/// <summary>
	/// Typed as object so that any JSON value is accepted. Newtonsoft.Json gives a JToken for
	/// objects and arrays.
	/// </summary>
	[JsonProperty("logprobs")]
	public object Logprobs
	{
		get
		{
			return logprobs;
		}
		set
		{
			logprobs = value;
		}
	}

	[JsonProperty("finish_reason")]
	public string FinishReason
	{
		get
		{
			return finishReason;
		}
		set
		{
			finishReason = value;
		}
	}
}
