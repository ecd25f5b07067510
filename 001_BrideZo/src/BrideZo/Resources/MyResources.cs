using System;
using System.IO;
using System.Net;
using System.Resources;
using System.Text;
using BrideZo;

/// <summary>The purchase screen's messages and the address of the upgrade service (Resources/*.resx).</summary>
internal static class MyResources
{
    internal static readonly ResourceManager messages = new ResourceManager("BrideZo.Resources.messages", typeof(MyResources).Assembly);
    internal static readonly ResourceManager urls = new ResourceManager("BrideZo.Resources.urls", typeof(MyResources).Assembly);
}

/// <summary>The key that names this machine to the upgrade service: its encrypted fingerprint.</summary>
internal static class WrappedKey
{
    internal static string MakeKey()
    {
        return Uri.EscapeDataString(fingerPrintController.getEncMachineFingerPrint());
    }
}

internal static class WebRequestExtensions
{
    /// <summary>POSTs the JSON body and returns the response text.</summary>
    internal static string RequestJsonPost(this WebRequest request, string json)
    {
        var body = Encoding.UTF8.GetBytes(json);
        request.Method = "POST";
        request.ContentType = "application/json";
        request.ContentLength = body.Length;
        using (var stream = request.GetRequestStream())
            stream.Write(body, 0, body.Length);
        using (var response = request.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
            return reader.ReadToEnd();
    }
}
