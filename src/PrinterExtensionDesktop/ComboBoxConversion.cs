/*
 * Maps a feature name from the driver's invalid-combination table to the name of the ComboBox that
 * shows it, passes any unlisted name through unchanged, and converts the result to the caller's
 * type.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Turns a feature of the driver's invalid-combination table into the name of the ComboBox that shows it
    /// </summary>
    public static class ComboBoxConversion
    {
        private static readonly Dictionary<string, string> comboBoxNames = new Dictionary<string, string>
        {
            { "PageMediaSize", "cboPageMediaSize" },
            { "PageMediaType", "cboPageMediaType" },
            { "PageBorderless", "cboBorderless" },
            { "PageOutputQuality", "cboDummyResolution" },
            { "PageOutputColor", "cboPrintInGrayscale" },
            { "JobInputBin", "cboDocumentInputBin" },
            { "JobDuplexAllDocumentsContiguously", "cboPrintOnBothSides" },
            { "DocumentBinding", "cboBookletLayout" },
            { "DocumentNUp", "cboDummyNup" },
            { "DocumentPageRanges", "cboDummyptop" },
            { "JobNUpBorders", "cboNupBorders" },
            { "JobHPMaxDpi", "cboDummyMaxdpi" }
        };

        public static T GetValue<T>(string feature)
        {
            string comboBoxName;
            // The lookup is case-sensitive, and a feature absent from the table, such as
            // "JobCollate", comes back as "JobCollate" itself.
            if (!comboBoxNames.TryGetValue(feature, out comboBoxName))
                comboBoxName = feature;
            // For T of string this returns the name as is; a T that a string can't convert to
            // makes Convert.ChangeType throw.
            return (T)Convert.ChangeType(comboBoxName, typeof(T));
        }
    }
}
