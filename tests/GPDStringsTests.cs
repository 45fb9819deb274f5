/*
 * Checks GPDStrings.LoadString: with hotKey true the ampersand access-key mark becomes an
 * underscore, with false it is dropped, and an ID missing from the table comes back as the text
 * itself.
 */
namespace PrinterExtensionDesktop.Tests
{
    using Xunit;

    public class GPDStringsTests
    {
        // the table has IDS_PS_FLIP_LONGEDGE = "Flip on &Long Edge"
        [Theory]
        [InlineData(true, "Flip on _Long Edge")]
        [InlineData(false, "Flip on Long Edge")]
        public void LoadString_TurnsOrDropsTheAccessKeyMark(bool hotKey, string expected)
        {
            Assert.Equal(expected, GPDStrings.LoadString(hotKey, "IDS_PS_FLIP_LONGEDGE"));
        }

        [Fact]
        public void LoadString_MissingId_ReturnsTheId()
        {
            Assert.Equal("IDS_NOT_IN_TABLE", GPDStrings.LoadString(true, "IDS_NOT_IN_TABLE"));
        }
    }
}
