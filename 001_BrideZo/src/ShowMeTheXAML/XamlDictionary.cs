namespace ShowMeTheXAML
{
    using System.Windows;
    using System.Resources;
    
    /// <summary>
    /// BrideZo_XamlDictionary.
    /// </summary>
    public static class XamlDictionary 
    {
        static XamlDictionary()
        {
        }
    }
}
