namespace PrinterExtensionDesktop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// The project's string table, the embedded GPDStrings.xml
    /// </summary>
    public static class GPDStrings
    {
        private static readonly Lazy<Dictionary<string, string>> strings = new Lazy<Dictionary<string, string>>(Load);

        // hotKey true turns the '&' access-key mark into WPF's '_', false drops it; a missing id comes back as itself
        public static string LoadString(bool hotKey, string id)
        {
            string text;
            if (!strings.Value.TryGetValue(id, out text))
                return id;
            return text.Replace("&", hotKey ? "_" : string.Empty);
        }

        private static Dictionary<string, string> Load()
        {
            using (Stream stream = typeof(GPDStrings).Assembly.GetManifestResourceStream("PrinterExtensionDesktop.GPDStrings.xml"))
            {
                return XElement.Load(stream).Elements("String").ToDictionary(s => (string)s.Attribute("id"), s => s.Value);
            }
        }
    }
}
