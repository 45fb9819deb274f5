// Stand-in for the Windows printer-extension API and the print system: the manager that loads the sample
// queue beside this assembly and raises the printing-preferences event, the queue, its property bags and the request.
// The sample queue is named after "Microsoft Print to PDF", a printer every Windows 10 and 11 installs, so that the
// window finds it among the installed printers as it finds a real queue. A commit saves the ticket over the
// PrintTicket.xml beside this assembly that it was loaded from, so the next start opens on the committed settings.
namespace Vallania.PrinterExtension
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class PrinterExtensionManager
    {
        public event EventHandler<PrinterExtensionEventArgs> OnPrintPreferences;

        // raises OnPrintPreferences once, synchronously, for the sample queue
        public void Start()
        {
            string folder = Path.Combine(
                Path.GetDirectoryName(typeof(PrinterExtensionManager).Assembly.Location), "SampleQueue");
            var queueProperties = new PrinterPropertyBag(Path.Combine(folder, "QueuePropertyBag.xml"));
            var driverProperties = new PrinterPropertyBag(Path.Combine(folder, "DriverPropertyBag.xml"));
            string ticketPath = Path.Combine(folder, "PrintTicket.xml");
            var ticket = new PrintSchemaTicket(
                XDocument.Load(ticketPath),
                XDocument.Load(Path.Combine(folder, "PrintCapabilities.xml")),
                driverProperties,
                ticketPath);
            var args = new PrinterExtensionEventArgs
            {
                Queue = new PrinterQueue("Microsoft Print to PDF", queueProperties),
                Ticket = ticket,
                DriverProperties = driverProperties,
                Request = new PrinterExtensionRequest(),
            };
            OnPrintPreferences?.Invoke(this, args);
        }
    }

    internal class PrinterQueue : IPrinterQueue
    {
        private readonly IPrinterPropertyBag properties;

        internal PrinterQueue(string name, IPrinterPropertyBag properties)
        {
            Name = name;
            this.properties = properties;
        }

        public string Name { get; private set; }

        public IPrinterPropertyBag GetProperties()
        {
            return properties;
        }
    }

    // over <PropertyBag><Property name="KEY">VALUE</Property>...</PropertyBag>
    internal class PrinterPropertyBag : IPrinterPropertyBag
    {
        private readonly Dictionary<string, string> values;

        internal PrinterPropertyBag(string path)
        {
            values = XDocument.Load(path).Root.Elements("Property")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        public string GetString(string name)
        {
            string value;
            if (!values.TryGetValue(name, out value))
            {
                throw new KeyNotFoundException("The property bag holds no key '" + name + "'.");
            }
            return value;
        }
    }

    public class PrinterExtensionRequest : IPrinterExtensionRequest
    {
        // null until the window completes or cancels the request
        public string Outcome { get; private set; }

        public void Complete()
        {
            Outcome = "Completed";
        }

        public void Cancel(int hr, string logMessage)
        {
            Outcome = "Cancelled: " + logMessage;
        }
    }
}
