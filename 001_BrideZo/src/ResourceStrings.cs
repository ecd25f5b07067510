[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
internal sealed class ResourceStrings {
    private static System.Resources.ResourceManager resourceManager;
    private static System.Globalization.CultureInfo resourceCulture;
    internal ResourceStrings() {
    }

    internal static System.Resources.ResourceManager GetResourceManager() {
        if (resourceManager == null) {
            resourceManager = new System.Resources.ResourceManager(StringTable.Get(276920140), typeof(ResourceStrings).Assembly);
        }
        return resourceManager;
    }

    internal static System.Globalization.CultureInfo Culture() {
        return resourceCulture;
    }

    internal static void SetCulture(System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }

    internal static byte[] GetBinaryResource() {
        return (byte[])GetResourceManager().GetObject(StringTable.Get(276920183), resourceCulture);
    }

    internal static string GetStringResource() {
        return GetResourceManager().GetString(StringTable.Get(276902508), resourceCulture);
    }

    internal static string GetResourceText() {
        return GetResourceManager().GetString(StringTable.Get(276920081), resourceCulture);
    }
}
