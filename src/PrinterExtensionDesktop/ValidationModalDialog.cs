/*
 * A semi-transparent overlay that shows while a print-schema async operation runs, then hides and
 * re-raises the operation's completion on the UI thread.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Vallania.PrinterExtension.Types;

    /// <summary>
    /// Covers the window while an asynchronous print-schema operation runs
    /// </summary>
    public class ValidationModalDialog : UserControl
    {
        public event EventHandler<PrintSchemaAsyncOperationEventArgs> Completed;

        public ValidationModalDialog()
        {
            TextBlock message = new TextBlock();
            message.Text = GPDStrings.LoadString(false, "IDS_VALIDATING");
            message.HorizontalAlignment = HorizontalAlignment.Center;
            message.VerticalAlignment = VerticalAlignment.Center;

            // White at alpha 0xA0 (160 of 255) dims the window under the overlay without hiding
            // it.
            this.Background = new SolidColorBrush(Color.FromArgb(0xA0, 0xFF, 0xFF, 0xFF));
            this.Content = message;
            this.Visibility = Visibility.Collapsed;
        }

        public void StartAsyncOperation(IPrintSchemaAsyncOperation operation)
        {
            EventHandler<PrintSchemaAsyncOperationEventArgs> operationCompleted = null;
            // Declared first so the handler can unsubscribe itself, which makes it fire once per
            // StartAsyncOperation.
            operationCompleted = (sender, e) =>
            {
                operation.Completed -= operationCompleted;

                // the operation completes on another thread
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Visibility = Visibility.Collapsed;
                    // Subscribers get the overlay as sender, along with the operation's own event
                    // args.
                    if (this.Completed != null)
                        this.Completed(this, e);
                }));
            };

            this.Visibility = Visibility.Visible;
            // The overlay shows and the handler attaches before Start, so an early completion is
            // not missed.
            operation.Completed += operationCompleted;
            operation.Start();
        }
    }
}
