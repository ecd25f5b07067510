/*
 * Holds the settings of a text-completion request as a plain mutable object for Newtonsoft.Json to
 * serialize. The lower-case property names become the JSON keys as written, and StopSequences is
 * renamed to "stop". Each property is a bare get/set over a backing field that starts with a
 * default, so a fresh instance is complete apart from its prompt.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public sealed class CompletionSettings
{
    private string _Prompt;
    private double _Frequency_penalty;
    /// <summary>
    /// The defaults are 150 tokens, top_p 1, presence penalty 0.6 and temperature 0.9. The
    /// frequency penalty stays at 0.0 and the prompt stays null until they are set.
    /// </summary>
    private int _Max_tokens = 150;
    private int _Top_p = 1;
    private double _Presence_penalty = 0.6;
    /// <summary>
    /// The stop list starts with two entries read from the string table. The setter swaps the whole
    /// list, and the getter hands out the live instance, so a caller that adds to it changes this
    /// object's request.
    /// </summary>
    private List<string> _Stop = new List<string> { StringTable.Get(276897079), StringTable.Get(276897061) };
    private string _Model = StringTable.Get(276897024);
    private double _Temperature = 0.9;


    public CompletionSettings()
    {
    }

    public string model
    {
        get
        {
            return _Model;
        }
        set
        {
            _Model = value;
        }
    }

    public string prompt
    {
        get
        {
            return _Prompt;
        }
        set
        {
            _Prompt = value;
        }
    }

    public double temperature
    {
        get
        {
            return _Temperature;
        }
        set
        {
            _Temperature = value;
        }
    }

    public int max_tokens
    {
        get
        {
            return _Max_tokens;
        }
        set
        {
            _Max_tokens = value;
        }
    }

    public int top_p
    {
        get
        {
            return _Top_p;
        }
        set
        {
            _Top_p = value;
        }
    }

    public double frequency_penalty
    {
        get
        {
            return _Frequency_penalty;
        }
        set
        {
            _Frequency_penalty = value;
        }
    }

    public double presence_penalty
    {
        get
        {
            return _Presence_penalty;
        }
        set
        {
            _Presence_penalty = value;
        }
    }

    [JsonProperty("stop")]
    public List<string> StopSequences
    {
        get
        {
            return _Stop;
        }
        set
        {
            _Stop = value;
        }
    }
}
