// Stand-in for the Windows printer-extension API (printerextension.dll behind its C# wrapper) and the
// print system: the manager, its event, the queue, the request and the property bags the window calls.
namespace Vallania.PrinterExtension
{
    using System;
    using Vallania.PrinterExtension.Types;

    public interface IPrinterPropertyBag
    {
        // throws when the bag holds no such key
        string GetString(string name);
    }

    public interface IPrinterQueue
    {
        string Name { get; }
        IPrinterPropertyBag GetProperties();
    }

    public interface IPrinterExtensionRequest
    {
        void Complete();
        void Cancel(int hr, string logMessage);
    }

    public class PrinterExtensionEventArgs : EventArgs
    {
        public IPrinterQueue Queue { get; internal set; }
        public IPrintSchemaTicket Ticket { get; internal set; }
        public IPrinterPropertyBag DriverProperties { get; internal set; }
        public IPrinterExtensionRequest Request { get; internal set; }
    }
}
