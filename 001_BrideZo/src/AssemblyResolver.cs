/*
 * Supplies assemblies the runtime cannot find by loading them from resources embedded in the
 * executing assembly. Register attaches ResolveAssembly to the current domain's AssemblyResolve
 * event once. Each request is first matched against assemblies already loaded, then mapped through
 * the assemblies table to a resource name, read into a byte array and loaded from memory. Names
 * that resolve to nothing are remembered in a shared set guarded by a lock, so later requests for
 * them return null at once. The static constructor fills the tables, and after that they are only
 * read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

/// <summary>
/// Resolves run-time request for assembly
/// </summary>
internal static class AssemblyResolver
{
    /// <summary>
    /// Guards runtimeAssemblies, which event callbacks may read and write from several threads.
    /// </summary>
    private static object runtimeAssembliesLock = new object();
    /// <summary>
    /// Full requested names that matched no embedded resource; only the keys matter, since every
    /// stored value is true.
    /// </summary>
    private static Dictionary<string, bool> runtimeAssemblies = new Dictionary<string, bool>();
    /// <summary>
    /// Maps a lookup key to a resource whose bytes SeekForAssembly passes to Assembly.Load as the
    /// second argument when that key matches.
    /// </summary>
    private static Dictionary<string, string> loadedFonts = new Dictionary<string, string>();
    /// <summary>
    /// Maps a file name to an embedded resource name. Lookups ignore case, so the lower-cased keys
    /// that SeekForAssembly builds still match the mixed-case entries.
    /// </summary>
    private static Dictionary<string, string> assemblies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    static AssemblyResolver()
    {
        loadedFonts.Add("DevExpress.Xpf.Core.Internal.monoscoped-mdl2-assets.ttf", "DevExpress.Xpf.Core.Images.monoscoped-mdl2-assets.ttf");
        loadedFonts.Add("DevExpress.Xpf.Core.Internal.DevExpress.ttf", "DevExpress.Xpf.Core.Images.DevExpress.ttf");
        assemblies.Add("DevExpress.Xpf.Core.v20.1.Resources.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Xpf.Core.v20.1.Resources.dll");
        assemblies.Add("DevExpress.Xpf.Core.v20.1.ru.resources.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Xpf.Core.v20.1.ru.resources.dll");
        assemblies.Add("DevExpress.Xpf.Core.v20.1.uk.resources.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Xpf.Core.v20.1.uk.resources.dll");
        assemblies.Add("Newtonsoft.Json.dll", "ELMENIA_ToolSuite_Plus.Resources.Newtonsoft.Json.dll");
        assemblies.Add("MaterialDesignThemes.Wpf.dll", "ELMENIA_ToolSuite_Plus.Resources.MaterialDesignThemes.Wpf.dll");
        assemblies.Add("StringSearcher.dll", "ELMENIA_ToolSuite_Plus.Resources.StringSearcher.dll");
        assemblies.Add("itextsharp.dll", "ELMENIA_ToolSuite_Plus.Resources.itextsharp.dll");
        assemblies.Add("Gnostice.PDFOne.dll", "ELMENIA_ToolSuite_Plus.Resources.Gnostice.PDFOne.dll");
        assemblies.Add("Aspose.PDF.dll", "ELMENIA_ToolSuite_Plus.Resources.Aspose.PDF.dll");
        assemblies.Add("RestSharp.dll", "ELMENIA_ToolSuite_Plus.Resources.RestSharp.dll");
        assemblies.Add("BetterFolderBrowser.dll", "ELMENIA_ToolSuite_Plus.Resources.BetterFolderBrowser.dll");
        assemblies.Add("Encryption.dll", "ELMENIA_ToolSuite_Plus.Resources.Encryption.dll");
        assemblies.Add("InstallationLib.dll", "ELMENIA_ToolSuite_Plus.Resources.InstallationLib.dll");
        assemblies.Add("Autocomplete.dll", "ELMENIA_ToolSuite_Plus.Resources.Autocomplete.dll");
        assemblies.Add("DevExpress.Pdf.v20.1.Core.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Pdf.v20.1.Core.dll");
        assemblies.Add("DevExpress.Docs.v20.1.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Docs.v20.1.dll");
        assemblies.Add("DevExpress.Mvvm.v20.1.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Mvvm.v20.1.dll");
        assemblies.Add("DevExpress.Xpf.PdfViewer.v20.1.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Xpf.PdfViewer.v20.1.dll");
        assemblies.Add("Aap.Security.dll", "ELMENIA_ToolSuite_Plus.Resources.Aap.Security.dll");
        assemblies.Add("BouncyCastle.Crypto.dll", "ELMENIA_ToolSuite_Plus.Resources.BouncyCastle.Crypto.dll");
        assemblies.Add("Git2.dll", "ELMENIA_ToolSuite_Plus.Resources.Git2.dll");
        assemblies.Add("PDFSharpMetadataWorker.dll", "ELMENIA_ToolSuite_Plus.Resources.PDFSharpMetadataWorker.dll");
        assemblies.Add("CopyOutRunner.dll", "ELMENIA_ToolSuite_Plus.Resources.CopyOutRunner.dll");
        assemblies.Add("DevExpress.Mvvm.v20.1.Extensions.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Mvvm.v20.1.Extensions.dll");
        assemblies.Add("PDFSharpEditAndSave.dll", "ELMENIA_ToolSuite_Plus.Resources.PDFSharpEditAndSave.dll");
        assemblies.Add("LibGit2Sharp.dll", "ELMENIA_ToolSuite_Plus.Resources.LibGit2Sharp.dll");
        assemblies.Add("DevExpress.Printing.v20.1.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Printing.v20.1.dll");
        assemblies.Add("DevExpress.XtraReports.v20.1.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.XtraReports.v20.1.dll");
        assemblies.Add("DevExpress.Data.v20.1.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Data.v20.1.dll");
        assemblies.Add("DevExpress.Charts.v20.1.Core.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Charts.v20.1.Core.dll");
        assemblies.Add("DevExpress.RichEdit.v20.1.Core.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.RichEdit.v20.1.Core.dll");
        assemblies.Add("DevExpress.Xpf.Core.v20.1.ttf", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Xpf.Core.v20.1.ttf");
        assemblies.Add("DevExpress.XtraPrinting.v20.1.ttf", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.XtraPrinting.v20.1.ttf");
        assemblies.Add("Prism.dll", "ELMENIA_ToolSuite_Plus.Resources.Prism.dll");
        assemblies.Add("DevExpress.Xpf.DocumentViewer.v20.1.Core.dll", "ELMENIA_ToolSuite_Plus.Resources.DevExpress.Xpf.DocumentViewer.v20.1.Core.dll");
        assemblies.Add("PdfSearch.CopyOut.Command.dll", "ELMENIA_ToolSuite_Plus.Resources.PdfSearch.CopyOut.Command.dll");
        assemblies.Add("Stripe.net.dll", "ELMENIA_ToolSuite_Plus.Resources.Stripe.net.dll");
    }

    /// <summary>
    /// Gives an empty string for a null culture, so a missing culture and the invariant culture,
    /// whose Name is empty, compare equal in FindAssembly.
    /// </summary>
    private static string GetCompleteName(CultureInfo ci)
    {
        if (ci == null)
        {
            return string.Empty;
        }
        return ci.Name;
    }

    /// <summary>
    /// Returns the first loaded assembly whose simple name and culture name equal the request's,
    /// ignoring case, or null when none matches. Version and public key token are not compared, so
    /// any loaded version satisfies the request.
    /// </summary>
    private static Assembly FindAssembly(AssemblyName assemblyName)
    {
        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            AssemblyName name = asm.GetName();
            if (string.Equals(name.Name, assemblyName.Name, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(GetCompleteName(name.CultureInfo), GetCompleteName(assemblyName.CultureInfo),
                    StringComparison.InvariantCultureIgnoreCase))
                return asm;
        }
        return null;
    }

    /// <summary>
    /// Copies until Read returns 0, in chunks of up to 81920 bytes; neither stream is closed.
    /// </summary>
    private static void CopyStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[81920];
        int length;
        while ((length = input.Read(buffer, 0, buffer.Length)) != 0)
        {
            output.Write(buffer, 0, length);
        }
    }

    /// <summary>
    /// Names ending in .deflate are inflated into a MemoryStream rewound to 0, so callers can read
    /// it from the start and query its Length, and the compressed stream is disposed first. Other
    /// names return the resource stream itself, which the caller must dispose.
    /// </summary>
    static Stream GetManifestResourceStream(string manifestResourceStreamName) {
        Assembly assembly = Assembly.GetExecutingAssembly();
        if (manifestResourceStreamName.EndsWith(".deflate")) {
            using (var stream = assembly.GetManifestResourceStream(manifestResourceStreamName)) {
                using (var ds = new System.IO.Compression.DeflateStream(stream, CompressionMode.Decompress)) {
                    MemoryStream ms = new MemoryStream();
                    CopyStream(ds, ms);
                    ms.Position = 0;
                    return ms;
                }
            }
        }
        return assembly.GetManifestResourceStream(manifestResourceStreamName);
    }

    /// <summary>
    /// Returns an open stream for the resource mapped to key, or null when the key is absent.
    /// </summary>
    private static Stream GetAssemblyStreamByKey(Dictionary<string, string> dictionary, string key)
    {
        string value;
        if (dictionary.TryGetValue(key, out value))
            return GetManifestResourceStream(value);
        return null;
    }

    /// <summary>
    /// Sizes the buffer from stream.Length, so the stream must report its length, as resource
    /// streams and MemoryStream do.
    /// </summary>
    private static byte[] GetStreamBytes(Stream stream)
    {
        byte[] result = new byte[stream.Length];
        stream.Read(result, 0, result.Length);
        return result;
    }

    /// <summary>
    /// The key is the lower-cased simple name with ".dll" appended; a culture-specific request puts
    /// the culture name before ".resources.dll". For example, "Foo.Resources" with culture "uk"
    /// gives "foo.uk.resources.dll". Returns null when no resource is mapped.
    /// </summary>
    static Assembly SeekForAssembly(Dictionary<string, string> assembliesDictionary, Dictionary<string, string> fontsDictionary, AssemblyName assemblyName)
    {
        // Example: RestSharp with neutral culture builds restsharp.dll, which matches the
        // RestSharp.dll entry because that table ignores case.
        string key = assemblyName.Name.ToLowerInvariant() + ".dll";
        if (assemblyName.CultureInfo != null && !string.IsNullOrEmpty(assemblyName.CultureInfo.Name))
            key = key.Replace(".resources.dll", "." + assemblyName.CultureInfo.Name + ".resources.dll");
        byte[] assemblyBytes;
        using (Stream stream = GetAssemblyStreamByKey(assembliesDictionary, key))
        {
            if (stream == null)
            {
                return null;
            }
            assemblyBytes = GetStreamBytes(stream);
        }
        {
            // The same key is looked up in the second table; the finally block disposes that
            // stream whether loading returns, throws or the key is absent.
            Stream fontStream = GetAssemblyStreamByKey(fontsDictionary, key);
            try
            {
                if (fontStream != null)
                {
                    byte[] fontBytes = GetStreamBytes(fontStream);
                    // The second byte array is the raw symbol store argument of Assembly.Load.
                    return Assembly.Load(assemblyBytes, fontBytes);
                }
            }
            finally
            {
                if (fontStream != null)
                {
                    fontStream.Dispose();
                }
            }
            // Loads from bytes alone when the second table has no entry for the key.
            return Assembly.Load(assemblyBytes);
        }
    }

    /// <summary>
    /// Tries, in order, the negative cache, already-loaded assemblies, embedded resources and, for
    /// retargetable names only, a normal load by name. A null result lets the runtime report its
    /// usual load failure.
    /// </summary>
    public static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
        lock (runtimeAssembliesLock) {
            // Names that failed before get null without another search.
            if (runtimeAssemblies.ContainsKey(args.Name))
                return null;
        }
        AssemblyName assemblyName = new AssemblyName(args.Name);
        Assembly asm = FindAssembly(assemblyName);
        if (asm != null)
            return asm;
        asm = SeekForAssembly(assemblies, loadedFonts, assemblyName);
        if (asm == null)
        {
            // The name is recorded before the retargetable load below, so if that load raises
            // AssemblyResolve for the same name, the nested call returns null at the cache check
            // instead of recursing.
            lock (runtimeAssembliesLock) {
                runtimeAssemblies[args.Name] = true;
            }
            if ((assemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
            {
                asm = Assembly.Load(assemblyName);
            }
        }
        return asm;
    }
    /// <summary>
    /// 0 until Register first runs, then 1 for the life of the domain.
    /// </summary>
    static int isAttached = 0;
    public static void Register()
    {
        // Exchange sets the flag and returns its old value atomically, so when several threads
        // call Register only the first one attaches the handler.
        if (Interlocked.Exchange(ref isAttached, 1) == 1)
            return;
        AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
    }
}
