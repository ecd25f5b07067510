/*
 * Holds the body of a text-completion request; Newtonsoft.Json writes each property under the
 * snake_case key named in its JsonProperty attribute, such as max_tokens or top_p.
 */
using Newtonsoft.Json;

public sealed class CompletionRequest
{
    /// <summary>
    /// The default model name comes from the StringTable lookup, so a request that never sets Model
    /// still sends one.
    /// </summary>
    private string model = StringTable.biy(276897024);

    [JsonProperty("model")]
    public string Model
    {
        get { return this.model; }
        set { this.model = value; }
    }

    /// <summary>
    /// Prompt starts null; under Newtonsoft's default settings an unset prompt is written as a JSON
    /// null.
    /// </summary>
    private string prompt;

    [JsonProperty("prompt")]
    public string Prompt
    {
        get { return this.prompt; }
        set { this.prompt = value; }
    }

    private double temperature = 0.7;

    [JsonProperty("temperature")]
    public double Temperature
    {
        get { return this.temperature; }
        set { this.temperature = value; }
    }

    /// <summary>
    /// MaxTokens starts at zero and is sent as zero when left unset, as are both penalties.
    /// </summary>
    private long maxTokens;

    [JsonProperty("max_tokens")]
    public long MaxTokens
    {
        get { return this.maxTokens; }
        set { this.maxTokens = value; }
    }

    private double topP = 1.0;

    [JsonProperty("top_p")]
    public double TopP
    {
        get { return this.topP; }
        set { this.topP = value; }
    }

    private double frequencyPenalty;

    [JsonProperty("frequency_penalty")]
    public double FrequencyPenalty
    {
        get { return this.frequencyPenalty; }
        set { this.frequencyPenalty = value; }
    }

    private double presencePenalty;

    [JsonProperty("presence_penalty")]
    public double PresencePenalty
    {
        get { return this.presencePenalty; }
        set { this.presencePenalty = value; }
    }
}
