/*
 * Reads the ticket's XML once to list its features, keeps those the capabilities also know, and
 * wraps each with the capabilities' options. Each wrapper reads and writes its selection through
 * the live ticket, not the XML snapshot, so later ticket changes show up.
 */
namespace Vallania.PrinterExtension.Helpers
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Vallania.PrinterExtension.Types;

    /// <summary>
    /// The features that both the print ticket and its print capabilities hold
    /// </summary>
    public class PrintSchemaHelper
    {
        private static readonly XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        public PrintSchemaHelper(IPrintSchemaTicket ticket)
        {
            IPrintSchemaCapabilities capabilities = ticket.GetCapabilities();
            XElement xlTicket;
            using (Stream ticketReadStream = ticket.GetReadStream())
            {
                xlTicket = XElement.Load(ticketReadStream);
            }

            Features = new List<PrintSchemaFeatureHelper>();
            foreach (XElement xlFeature in xlTicket.Elements(psf + "Feature"))
            {
                string name = xlFeature.Attribute("name").Value;
                // Strips the prefix, so "ns:PageMediaSize" becomes "PageMediaSize"; a name without
                // ':' gives IndexOf -1 and stays whole.
                name = name.Substring(name.IndexOf(':') + 1);
                IPrintSchemaFeature capsFeature = capabilities.GetFeature(name);
                // Features the capabilities lack are dropped, and the rest keep ticket order.
                if (capsFeature != null)
                    Features.Add(new PrintSchemaFeatureHelper(ticket, name, capabilities.GetOptions(capsFeature)));
            }
        }

        public List<PrintSchemaFeatureHelper> Features { get; private set; }
    }

    /// <summary>
    /// One feature: its options in capabilities order and the option the ticket selects
    /// </summary>
    public class PrintSchemaFeatureHelper
    {
        private readonly IPrintSchemaTicket ticket;

        public PrintSchemaFeatureHelper(IPrintSchemaTicket ticket, string featureName, IEnumerable<IPrintSchemaOption> options)
        {
            this.ticket = ticket;
            FeatureName = featureName;
            // The options are copied into a list once, which fixes the order callers see.
            Options = options.ToList();
        }

        public string FeatureName { get; private set; }

        public List<IPrintSchemaOption> Options { get; private set; }

        // the ticket's option, as the same object that Options holds
        public IPrintSchemaOption SelectedOption
        {
            get
            {
                IPrintSchemaOption selected = ticket.GetFeature(FeatureName).SelectedOption;
                // Matches on Name and XmlNamespace because the ticket returns its own option
                // object; the result is null if the selected option is not among the capabilities'
                // options.
                return Options.FirstOrDefault(option => option.Name == selected.Name && option.XmlNamespace == selected.XmlNamespace);
            }
            set
            {
                ticket.GetFeature(FeatureName).SelectedOption = value;
            }
        }
    }
}
