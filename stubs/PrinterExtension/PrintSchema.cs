// Stand-in for the Windows printer-extension API and the print system: the print ticket, its capabilities,
// features, options and asynchronous operations, all working on the print-schema XML of the sample queue.
namespace Vallania.PrinterExtension
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Vallania.PrinterExtension.Types;

    internal static class PrintSchema
    {
        internal static readonly XNamespace Psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        // local part of the element's name attribute: "psk:PageMediaSize" -> "PageMediaSize"
        internal static string LocalName(XElement element)
        {
            string name = (string)element.Attribute("name");
            return name.Substring(name.IndexOf(':') + 1);
        }

        // namespace URI of the prefix of the element's name attribute
        internal static string NamespaceOf(XElement element)
        {
            string name = (string)element.Attribute("name");
            int colon = name.IndexOf(':');
            XNamespace ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(name.Substring(0, colon));
            return ns.NamespaceName;
        }

        // first psf:<kind> child whose name has the given local part, whatever its namespace
        internal static XElement Child(XElement parent, string kind, string localName)
        {
            return parent?.Elements(Psf + kind).FirstOrDefault(e => LocalName(e) == localName);
        }

        internal static string DisplayName(XElement element)
        {
            return Child(element, "Property", "DisplayName")?.Element(Psf + "Value")?.Value;
        }

        internal static uint? ScoredValue(XElement option, string localName)
        {
            return (uint?)Child(option, "ScoredProperty", localName)?.Element(Psf + "Value");
        }

        // a MemoryStream holding the XML, at position 0
        internal static Stream ReadStream(XDocument xml)
        {
            var stream = new MemoryStream();
            xml.Save(stream);
            stream.Position = 0;
            return stream;
        }
    }

    internal class PrintSchemaTicket : IPrintSchemaTicket
    {
        private readonly IPrinterPropertyBag driverProperties;
        private readonly string path;

        // path: the file the queue's ticket is kept in; null for a copy of the ticket
        internal PrintSchemaTicket(XDocument xml, XDocument caps, IPrinterPropertyBag driverProperties, string path = null)
        {
            Xml = xml;
            Caps = caps;
            this.driverProperties = driverProperties;
            this.path = path;
        }

        internal XDocument Xml { get; set; }

        internal XDocument Caps { get; private set; }

        public IPrintSchemaFeature GetFeature(string name)
        {
            XElement feature = PrintSchema.Child(Xml.Root, "Feature", name);
            return feature == null ? null : new PrintSchemaFeature(this, feature);
        }

        public IPrintSchemaCapabilities GetCapabilities()
        {
            return new PrintSchemaCapabilities(this);
        }

        public Stream GetReadStream()
        {
            return PrintSchema.ReadStream(Xml);
        }

        public Stream GetWriteStream()
        {
            return new TicketWriteStream(this);
        }

        // completes with a validated copy of the ticket and whether it holds an invalid combination
        public IPrintSchemaAsyncOperation ValidateAsync()
        {
            return new PrintSchemaAsyncOperation(() =>
            {
                var validated = new PrintSchemaTicket(new XDocument(Xml), Caps, driverProperties);
                return new PrintSchemaAsyncOperationEventArgs(validated, validated.HasInvalidCombination());
            });
        }

        // completes once the given ticket's XML has become this (the queue's) ticket and is saved in its file
        public IPrintSchemaAsyncOperation CommitAsync(IPrintSchemaTicket printTicketCommit)
        {
            return new PrintSchemaAsyncOperation(() =>
            {
                using (Stream stream = printTicketCommit.GetReadStream())
                {
                    Xml = XDocument.Load(stream);
                }
                if (path != null)
                {
                    Xml.Save(path);
                }
                return new PrintSchemaAsyncOperationEventArgs(this, false);
            });
        }

        // driver table "Feature1.Option1,Feature2.Option2;...": each entry lists options forbidden together
        private bool HasInvalidCombination()
        {
            return driverProperties.GetString("InvalidCombinations")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(entry => entry.Split(',').All(Selects));
        }

        // whether the ticket selects "Feature.Option"; the option CUSTOM stands for any custom media size
        private bool Selects(string featureOption)
        {
            string[] parts = featureOption.Trim().Split('.');
            XElement feature = PrintSchema.Child(Xml.Root, "Feature", parts[0]);
            return feature != null && feature.Elements(PrintSchema.Psf + "Option").Select(PrintSchema.LocalName).Any(option =>
                parts[1] == "CUSTOM" ? option.StartsWith("UserForm") || option == "CustomMediaSize" : option == parts[1]);
        }

        // when disposed, whatever was written replaces the ticket XML; an empty stream changes nothing
        private class TicketWriteStream : MemoryStream
        {
            private readonly PrintSchemaTicket ticket;

            internal TicketWriteStream(PrintSchemaTicket ticket)
            {
                this.ticket = ticket;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && CanRead && Length > 0)
                {
                    Position = 0;
                    ticket.Xml = XDocument.Load(this);
                }
                base.Dispose(disposing);
            }
        }
    }

    internal class PrintSchemaAsyncOperation : IPrintSchemaAsyncOperation
    {
        private readonly Func<PrintSchemaAsyncOperationEventArgs> work;

        internal PrintSchemaAsyncOperation(Func<PrintSchemaAsyncOperationEventArgs> work)
        {
            this.work = work;
        }

        public event EventHandler<PrintSchemaAsyncOperationEventArgs> Completed;

        // like the real API: the work and the Completed event happen on a worker thread
        public void Start()
        {
            Task.Run(() => Completed?.Invoke(this, work()));
        }
    }

    internal class PrintSchemaCapabilities : IPrintSchemaCapabilities
    {
        private readonly PrintSchemaTicket ticket;

        internal PrintSchemaCapabilities(PrintSchemaTicket ticket)
        {
            this.ticket = ticket;
        }

        public IPrintSchemaFeature GetFeature(string name)
        {
            XElement feature = PrintSchema.Child(ticket.Caps.Root, "Feature", name);
            return feature == null ? null : new PrintSchemaFeature(ticket, feature);
        }

        public IEnumerable<IPrintSchemaOption> GetOptions(IPrintSchemaFeature feature)
        {
            return PrintSchema.Child(ticket.Caps.Root, "Feature", feature.Name).Elements(PrintSchema.Psf + "Option")
                .Select(option => (IPrintSchemaOption)new PrintSchemaOption(option, option)).ToList();
        }

        public Stream GetReadStream()
        {
            return PrintSchema.ReadStream(ticket.Caps);
        }
    }

    // a ticket or caps feature; the selected option is always the one in the owning ticket
    internal class PrintSchemaFeature : IPrintSchemaFeature
    {
        private readonly PrintSchemaTicket ticket;
        private readonly XElement element;

        internal PrintSchemaFeature(PrintSchemaTicket ticket, XElement element)
        {
            this.ticket = ticket;
            this.element = element;
        }

        public string Name => PrintSchema.LocalName(element);

        public string XmlNamespace => PrintSchema.NamespaceOf(element);

        public string DisplayName => PrintSchema.DisplayName(CapsFeature) ?? Name;

        private XElement CapsFeature => PrintSchema.Child(ticket.Caps.Root, "Feature", Name);

        private XElement TicketFeature => PrintSchema.Child(ticket.Xml.Root, "Feature", Name);

        public IPrintSchemaOption SelectedOption
        {
            get
            {
                XElement option = TicketFeature?.Element(PrintSchema.Psf + "Option");
                if (option == null)
                {
                    return null;
                }
                XElement capsOption = PrintSchema.Child(CapsFeature, "Option", PrintSchema.LocalName(option));
                return new PrintSchemaOption(option, capsOption ?? option);
            }

            set
            {
                // a new psf:Option with copies of the caps option's scored properties; nested features stay
                XElement feature = TicketFeature;
                XElement capsOption = PrintSchema.Child(CapsFeature, "Option", value.Name);
                var option = new XElement(PrintSchema.Psf + "Option",
                    new XAttribute("name", feature.GetPrefixOfNamespace(value.XmlNamespace) + ":" + value.Name),
                    capsOption?.Elements(PrintSchema.Psf + "ScoredProperty").Select(property => new XElement(property)));
                XElement old = feature.Element(PrintSchema.Psf + "Option");
                if (old == null)
                {
                    feature.AddFirst(option);
                }
                else
                {
                    old.ReplaceWith(option);
                }
            }
        }
    }

    // one class for every option kind: names from the option itself, display name and sizes from the caps option
    public class PrintSchemaOption : IPrintSchemaPageMediaSizeOption, IPrintSchemaNUpOption
    {
        private readonly XElement element;
        private readonly XElement capsOption;

        internal PrintSchemaOption(XElement element, XElement capsOption)
        {
            this.element = element;
            this.capsOption = capsOption;
        }

        public string Name => PrintSchema.LocalName(element);

        public string XmlNamespace => PrintSchema.NamespaceOf(element);

        public string DisplayName => PrintSchema.DisplayName(capsOption) ?? Name;

        public uint WidthInMicrons => PrintSchema.ScoredValue(capsOption, "MediaSizeWidth") ?? 0;

        public uint HeightInMicrons => PrintSchema.ScoredValue(capsOption, "MediaSizeHeight") ?? 0;

        public uint PagesPerSheet => PrintSchema.ScoredValue(capsOption, "PagesPerSheet") ?? 1;
    }
}
