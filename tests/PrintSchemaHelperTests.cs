/*
 * Tests PrintSchemaHelper against the ticket of a sample queue, got by starting a
 * PrinterExtensionManager and capturing the args of its OnPrintPreferences event. They check three
 * things: a feature is found by its bare name whatever its namespace prefix, options follow
 * capabilities order and the ticket's choice is the selected one, and setting SelectedOption
 * writes the new option into the ticket XML.
 */
namespace PrinterExtensionDesktop.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Vallania.PrinterExtension;
    using Vallania.PrinterExtension.Helpers;
    using Xunit;

    public class PrintSchemaHelperTests
    {
        private static readonly XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        // the sample queue's event args, got the way the program gets them
        private static PrinterExtensionEventArgs StartPreferences()
        {
            // args stays null unless Start raises OnPrintPreferences before it returns; a caller's
            // .Ticket would then throw a NullReferenceException.
            PrinterExtensionEventArgs args = null;
            var manager = new PrinterExtensionManager();
            manager.OnPrintPreferences += (sender, e) => args = e;
            manager.Start();
            return args;
        }

        [Theory]
        [InlineData("PageMediaSize")]            // psk
        [InlineData("JobScaleOffsetAlignment")]  // ns0000
        public void Features_FoundByNameWhateverTheNamespace(string name)
        {
            var helper = new PrintSchemaHelper(StartPreferences().Ticket);

            Assert.NotNull(helper.Features.Find(f => f.FeatureName == name));
        }

        [Fact]
        public void Feature_OptionsInCapabilitiesOrder_SelectedOptionIsTheTicketsFromOptions()
        {
            var feature = new PrintSchemaHelper(StartPreferences().Ticket).Features.Find(f => f.FeatureName == "PageMediaSize");

            Assert.Equal(
                new[] { "ISOA4", "NorthAmericaLetter", "ISOA6", "NorthAmerica4x6", "NorthAmericaNumber10Envelope", "CustomMediaSize" },
                feature.Options.Select(o => o.Name));
            // Assert.Same checks identity: the selected option must be the very object at index 1
            // of Options, NorthAmericaLetter, not an equal copy.
            Assert.Same(feature.Options[1], feature.SelectedOption);
        }

        [Fact]
        public void SelectedOption_Set_ChangesTheTicket()
        {
            PrinterExtensionEventArgs e = StartPreferences();
            var feature = new PrintSchemaHelper(e.Ticket).Features.Find(f => f.FeatureName == "PageMediaSize");

            feature.SelectedOption = feature.Options.Single(o => o.Name == "ISOA4");

            XElement ticket;
            using (Stream stream = e.Ticket.GetReadStream())
            {
                ticket = XElement.Load(stream);
            }
            // The ticket XML keeps the prefix, so this match is on psk:PageMediaSize and
            // psk:ISOA4, while the helper's FeatureName and option Name are bare.
            XElement xlFeature = ticket.Elements(psf + "Feature").Single(f => (string)f.Attribute("name") == "psk:PageMediaSize");
            Assert.Equal("psk:ISOA4", (string)xlFeature.Element(psf + "Option").Attribute("name"));
        }
    }
}
