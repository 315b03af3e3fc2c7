/*
 * Covers the numeric order prefixes in column texts and the round trip of cell texts through the
 * clipboard format.
 */
using Calvitro.Gui.Wpf.Controls;
using Xunit;

namespace Calvitro.Tests.Controls
{
    public class HelperTests
    {
        [Fact]
        public void OrderNumbersSortNumericallyAndAreTakenOff()
        {
            string order;
            Assert.Equal("Datum", SortSuffixHelper.RemoveOrderNumber("2__Datum", out order));
            Assert.Equal("2__", order);
            Assert.Equal("Name", SortSuffixHelper.RemoveOrderNumber("Name"));

            // 2 sorts before 10 by number even though "2" is the larger text; a prefixed text
            // sorts before an unprefixed one; when the numbers are equal the rest decides, so B
            // comes after A.
            Assert.True(SortSuffixHelper.CompareTextWithSuffix("2__Zeit", "10__Anfang") < 0);
            Assert.True(SortSuffixHelper.CompareTextWithSuffix("9__Zeit", "Anfang") < 0);
            Assert.True(SortSuffixHelper.CompareTextWithSuffix("1__B", "1__A") > 0);
        }

        [Fact]
        public void ClipboardCellsSurviveTabsLineBreaksAndQuotes()
        {
            string[] cells = { "a\tb", "zwei\r\nZeilen", "\"zitiert\"", "einfach" };
            // Cells are joined with tabs and rows end with CRLF; each cell is escaped first, so
            // its own tab, line break or quotes must not split the grid.
            string text = ClipboardHelper.ToClipboardString(cells[0]) + "\t" + ClipboardHelper.ToClipboardString(cells[1]) + "\r\n"
                + ClipboardHelper.ToClipboardString(cells[2]) + "\t" + ClipboardHelper.ToClipboardString(cells[3]) + "\r\n";

            string[][] result = ClipboardHelper.CellTextArrayFromClipboardtext(text);

            Assert.Equal(new[] { new[] { cells[0], cells[1] }, new[] { cells[2], cells[3] } }, result);
        }
    }
}
