namespace PrinterExtensionDesktop.Tests
{
    using Xunit;

    public class ComboBoxConversionTests
    {
        // a feature of the invalid-combination table names the combo that shows it; any other name stays
        [Theory]
        [InlineData("PageOutputQuality", "cboDummyResolution")]
        [InlineData("NotAFeature", "NotAFeature")]
        public void GetValue_GivesTheComboBoxName(string feature, string expected)
        {
            Assert.Equal(expected, ComboBoxConversion.GetValue<string>(feature));
        }
    }
}
