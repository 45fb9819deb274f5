/*
 * Holds the preference window's shared state, which the partial-class methods in the other files
 * read and change. The state is the print ticket and capabilities as XML plus their feature
 * helper, the print-system objects of the current request, and the settings read from the driver
 * or a restored shortcut. App calls Initialize with the event arguments before it shows the
 * window. Later steps take the queue, driver property bag and ticket from the fields Initialize
 * sets.
 */
namespace PrinterExtensionDesktop
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Xml.Linq;
    using Vallania.PrinterExtension;
    using Vallania.PrinterExtension.Helpers;
    using Vallania.PrinterExtension.Types;

    public partial class DesktopPrintPreference : Window
    {
        #region Print Schema

        // print schema namespaces and the prefixes the ticket and capabilities use
        private readonly XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        private readonly XNamespace psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        private readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private readonly XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
        private readonly XNamespace mti = "http://schemas.printerextensiondesktop.com/2024/printing/private";
        private const string psfPrefix = "psf";
        private const string pskPrefix = "psk";
        private const string xsiPrefix = "xsi";
        private const string xsdPrefix = "xsd";
        /// <summary>
        /// The private namespace is written with this fixed prefix, separate from the psf and psk
        /// prefixes above.
        /// </summary>
        private const string mtiPrefix = "ns0000";

        /// <summary>
        /// The ticket and capabilities roots; the XML-editing methods look up psf:Feature children
        /// of these by qualified name.
        /// </summary>
        private XElement xlTicket;
        private XElement xlCaps;
        /// <summary>
        /// Raw capability option elements. InputBinSnap walks xlJobInputBinOptions by position
        /// alongside the JobInputBin feature's Options, so both lists must share one order.
        /// </summary>
        private List<XElement> xlPageMediaSizeOptions;
        private List<XElement> xlPrintQualityOptions;
        private List<XElement> xlJobInputBinOptions;
        private List<XElement> xlBorderlessOptions;

        public PrintSchemaHelper PrintSchemaHelperSource { get; private set; }
        /// <summary>
        /// switchPaperDim indexes this feature's Options with cboPageMediaSize.SelectedIndex, so
        /// the combo and the option list must stay aligned.
        /// </summary>
        private PrintSchemaFeatureHelper PageMediaSizeFeature;

        #endregion

        #region Print System

        private PrinterExtensionEventArgs printerExtensionEventArgs;
        private IPrinterQueue PrinterQueue;
        private IPrinterPropertyBag DriverPropertyBag;
        private IPrintSchemaTicket displayedPrintTicket;
        private bool requestCompleted;

        #endregion

        #region Settings

        // preview scale: the longest side of the paper sizes, in microns/100
        private double WidthBase;
        private int iPageScaling = 100;
        private bool bCenterAligned;
        private string TargetMediaSize = "";
        // the user chose to go on despite the selection conflicts
        private bool bConflictsAccepted;
        private bool bWmZoom;

        private string tintTesting;
        /// <summary>
        /// Compared with "Installed": any other value, null included, makes two-sided printing
        /// manual.
        /// </summary>
        private string duplexInstalled;
        /// <summary>
        /// Lists of option names separated by ';'. The default empty string matches no real option
        /// tag, so nothing is blocked.
        /// </summary>
        private string noDuplexPaperSize = "";
        private string noDuplexPaperType = "";

        // covers and inserts of the restored shortcut
        private string FrontCoverMediaType;
        private string FrontCoverInputBin;
        private string BackCoverMediaType;
        private string BackCoverInputBin;
        private string InsertsEmptyMediaType;
        private string InsertsEmptyInputBin;
        private string InsertsPrintMediaType;
        private string InsertsPrintInputBin;
        /// <summary>
        /// Page lists copied unchanged into the ticket by ModifyInsert, and only when the matching
        /// media type is non-null.
        /// </summary>
        private string InsertEmptyPagesList;
        private string InsertPrintPagesList;

        // the driver's invalid combinations: feature and option index of both sides
        private int NumofInvalidCombinations;
        /// <summary>
        /// Parallel arrays, each NumofInvalidCombinations long; entry i on both sides describes one
        /// forbidden pair, and an index of -1 means the feature or option was not found.
        /// </summary>
        private string[] InvalidP1Feature;
        private int[] InvalidP1Index;
        private string[] InvalidP2Feature;
        private int[] InvalidP2Index;
        private string[] InvalidP2Option;

        #endregion

        /// <summary>
        /// Hand the window the print system's request
        /// </summary>
        public void Initialize(PrinterExtensionEventArgs e)
        {
            printerExtensionEventArgs = e;
            PrinterQueue = e.Queue;
            DriverPropertyBag = e.DriverProperties;
            displayedPrintTicket = e.Ticket;
        }
    }
}
