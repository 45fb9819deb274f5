namespace PrinterExtensionDesktop
{
    using System;
    using System.Windows;
    using Vallania.PrinterExtension;

    /// <summary>
    /// The printer-extension app: opens the printing preferences when the print system asks for them
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            PrinterExtensionManager manager = new PrinterExtensionManager();
            manager.OnPrintPreferences += app.manager_OnPrintPreferences;
            app.Startup += (sender, e) => manager.Start();
            app.Run();
        }

        private void manager_OnPrintPreferences(object sender, PrinterExtensionEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                DesktopPrintPreference window = new DesktopPrintPreference();
                window.Initialize(e);
                // over the application that asked for the preferences until the user activates it
                window.Topmost = true;
                window.Show();
            }));
        }
    }
}
