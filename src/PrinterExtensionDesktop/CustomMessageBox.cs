/*
 * Builds and shows a modal WPF window in place of the system message box, with an optional system
 * icon, wrapped text and one button per choice, each captioned from the GPDStrings table. The
 * button set decides the choices, and the last choice is also the answer for Escape and the close
 * box. The call blocks in ShowDialog until a button or the close box ends the window, then returns
 * the answer that was captured.
 */
namespace PrinterExtensionDesktop
{
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// A message box over the window whose buttons speak the driver's strings
    /// </summary>
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            MessageBoxResult[] choices;
            // OK, and any button value not listed here, gives a single OK button.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    choices = new MessageBoxResult[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                    break;
                case MessageBoxButton.YesNoCancel:
                    choices = new MessageBoxResult[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                    break;
                case MessageBoxButton.YesNo:
                    choices = new MessageBoxResult[] { MessageBoxResult.Yes, MessageBoxResult.No };
                    break;
                default:
                    choices = new MessageBoxResult[] { MessageBoxResult.OK };
                    break;
            }

            Window box = new Window();
            box.Owner = owner;
            box.Title = caption;
            box.SizeToContent = SizeToContent.WidthAndHeight;
            box.ResizeMode = ResizeMode.NoResize;
            box.ShowInTaskbar = false;
            box.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // closing the box answers with the last choice: Cancel, No or OK
            MessageBoxResult result = choices[choices.Length - 1];

            StackPanel buttonPanel = new StackPanel();
            buttonPanel.Orientation = Orientation.Horizontal;
            buttonPanel.HorizontalAlignment = HorizontalAlignment.Right;
            foreach (MessageBoxResult choice in choices)
            {
                MessageBoxResult answer = choice;
                Button choiceButton = new Button();
                // Each caption id is "IDS_" plus the upper-case choice, so Cancel gives
                // "IDS_CANCEL"; with hotKey true an '&' becomes WPF's '_' access key, and an id
                // missing from the table shows as the id itself.
                choiceButton.Content = GPDStrings.LoadString(true, "IDS_" + choice.ToString().ToUpperInvariant());
                // A defaultResult that is not among the choices leaves no button as the Enter
                // default.
                choiceButton.IsDefault = (choice == defaultResult);
                // Only the last choice is the cancel button, so Escape closes the box with the
                // same answer the close box gives.
                choiceButton.IsCancel = (choice == result);
                choiceButton.MinWidth = 75;
                choiceButton.Margin = new Thickness(5);
                // The lambda captures this pass's answer and the shared result local; a click
                // stores its answer there before closing, and the return after ShowDialog reads
                // it.
                choiceButton.Click += (sender, e) =>
                {
                    result = answer;
                    box.Close();
                };
                buttonPanel.Children.Add(choiceButton);
            }

            StackPanel messagePanel = new StackPanel();
            messagePanel.Orientation = Orientation.Horizontal;
            Icon systemIcon = null;
            // Stop and Hand share Error's value, and Exclamation and Asterisk share those of
            // Warning and Information, so they get the same icons; None gets no image.
            switch (icon)
            {
                case MessageBoxImage.Error:
                    systemIcon = SystemIcons.Error;
                    break;
                case MessageBoxImage.Question:
                    systemIcon = SystemIcons.Question;
                    break;
                case MessageBoxImage.Warning:
                    systemIcon = SystemIcons.Warning;
                    break;
                case MessageBoxImage.Information:
                    systemIcon = SystemIcons.Information;
                    break;
            }
            if (systemIcon != null)
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                // Converts the GDI icon handle to a WPF bitmap source; Int32Rect.Empty takes the
                // whole icon.
                image.Source = Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                image.Width = image.Height = 32;
                image.Margin = new Thickness(10);
                messagePanel.Children.Add(image);
            }
            TextBlock message = new TextBlock();
            message.Text = messageBoxText;
            message.TextWrapping = TextWrapping.Wrap;
            // Long text wraps at 400 units, and SizeToContent grows the box around it.
            message.MaxWidth = 400;
            message.Margin = new Thickness(10);
            messagePanel.Children.Add(message);

            StackPanel content = new StackPanel();
            content.Children.Add(messagePanel);
            content.Children.Add(buttonPanel);
            box.Content = content;

            box.ShowDialog();
            return result;
        }
    }
}
