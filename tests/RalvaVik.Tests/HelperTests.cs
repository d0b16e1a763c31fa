/*
 * Pins down the behaviour of the URL helpers and the Gate wrapper through their expected outputs.
 */
using System;
using RalvaVik.Properties;
using Xunit;

namespace RalvaVik.Tests
{
    public class HelperTests
    {
        [Fact]
        public void UrlParamsHaveLowerCaseNamesAndDecodedValues()
        {
            var table = HttpUtility.GetUrlParams(new Uri("http://host/default.aspx?BID=12%2034&x"));
            Assert.Equal("12 34", table["bid"]);
            Assert.Equal(string.Empty, table["x"]);

            // The names differ only in case, so the later value replaces the earlier one, and the
            // empty segments do not disturb it.
            table = HttpUtility.GetUrlParams(new Uri("http://host/default.aspx?bid=1&&Bid=2&&"));
            Assert.Equal("2", table["bid"]);
        }

        [Fact]
        public void UrlDecodeReadsEscapesAndKeepsAMalformedOne()
        {
            // Plus becomes a space, and both %c4%85 and %u0105 decode to ą. The %zz escape is not
            // hex, so it stays as written.
            Assert.Equal("a bą\u0105 %zz", HttpUtility.UrlDecode("a+b%c4%85%u0105 %zz"));
        }

        [Fact]
        public void UrlEncodeEscapesUnsafeBytes()
        {
            // Space becomes plus, and the slash and each UTF-8 byte of ą are escaped in lower-case
            // hex.
            Assert.Equal("a+b%2f%c4%85", HttpUtility.UrlEncode("a b/ą"));
        }

        [Fact]
        public void GateWithoutIdIsShownAsNoneChosen()
        {
            var placeholder = new Gate();
            Assert.Equal(-1, placeholder.Id);
            Assert.Equal(Resources.GateNameNoSelect, placeholder.ToString());

            // Id 0 counts as no gate, just like the placeholder's -1, so its name is replaced.
            var none = new Gate(new TicketControlService.Gate { Id = 0, Name = "A" });
            Assert.Equal(Resources.GateNameNoSelect, none.Name);
            var gate = new Gate(new TicketControlService.Gate { Id = 3, LocalizationId = 2, Name = "A", Active = true });
            Assert.Equal("A", gate.Name);
            Assert.Equal(2, gate.LocalizationId);
        }
    }
}
