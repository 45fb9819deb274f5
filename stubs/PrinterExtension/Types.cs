// Stand-in for the Windows printer-extension API (printerextension.dll behind its C# wrapper):
// the print-schema interfaces that the printing-preferences window calls, and nothing more.
namespace Vallania.PrinterExtension.Types
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public interface IPrintSchemaElement
    {
        string Name { get; }
        string XmlNamespace { get; }
    }

    public interface IPrintSchemaDisplayableElement : IPrintSchemaElement
    {
        string DisplayName { get; }
    }

    public interface IPrintSchemaOption : IPrintSchemaDisplayableElement
    {
    }

    public interface IPrintSchemaNUpOption : IPrintSchemaOption
    {
        uint PagesPerSheet { get; }
    }

    public interface IPrintSchemaPageMediaSizeOption : IPrintSchemaOption
    {
        uint WidthInMicrons { get; }
        uint HeightInMicrons { get; }
    }

    public interface IPrintSchemaFeature : IPrintSchemaDisplayableElement
    {
        IPrintSchemaOption SelectedOption { get; set; }
    }

    public interface IPrintSchemaCapabilities
    {
        IPrintSchemaFeature GetFeature(string name);
        IEnumerable<IPrintSchemaOption> GetOptions(IPrintSchemaFeature feature);
        Stream GetReadStream();
    }

    public interface IPrintSchemaTicket
    {
        IPrintSchemaFeature GetFeature(string name);
        IPrintSchemaCapabilities GetCapabilities();
        IPrintSchemaAsyncOperation ValidateAsync();
        IPrintSchemaAsyncOperation CommitAsync(IPrintSchemaTicket printTicketCommit);
        Stream GetReadStream();
        Stream GetWriteStream();
    }

    /// <summary>
    /// The Windows interface also has Cancel to stop an operation once started; this stub has only
    /// Start and the Completed event, so nothing here can cancel a validation or commit.
    /// </summary>
    public interface IPrintSchemaAsyncOperation
    {
        event EventHandler<PrintSchemaAsyncOperationEventArgs> Completed;
        void Start();
    }

    public class PrintSchemaAsyncOperationEventArgs : EventArgs
    {
        public PrintSchemaAsyncOperationEventArgs(IPrintSchemaTicket ticket, bool conflict)
        {
            Ticket = ticket;
            Conflict = conflict;
        }

        // the validated or committed ticket
        public IPrintSchemaTicket Ticket { get; private set; }

        // true when the ticket selects options that the driver forbids together
        public bool Conflict { get; private set; }
    }
}
