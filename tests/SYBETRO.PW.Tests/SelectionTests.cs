using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class SelectionTests
    {
        [Fact]
        public void SelectSurfaceSendsItsScriptWithTheListsAndValues()
        {
            Host.Start();
            new CPolyWorksBase().SelectSurface(new[] { "d1", "d2" }, new[] { "r1" }, 0.5, -1.25, 30);
            var sent = Host.Sent;
            Assert.Equal(new[] { "DECLARE Data {\"d1\",\"d2\"}", "DECLARE Ref {\"r1\"}", "DECLARE MaxDst 0.5", "DECLARE MaxAng 30", "DECLARE Resize -1.25" },
                sent.Take(5));
            Assert.Equal("TREEVIEW OBJECT SELECT POP", sent.Last());
        }

        // Every selection writes its numbers with a decimal point, whatever the current culture.
        [Theory]
        [InlineData("de-DE")]
        [InlineData("fa-IR")]
        public void SelectionsWriteNumbersWithADecimalPoint(string culture)
        {
            Host.Start();
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                var pw = new CPolyWorksBase();
                string[] data = { "d" }, refs = { "r" };
                pw.SelectSurface(data, refs, 0.5, 1.5, 2.5);
                pw.SelectSurfaceRange(data, refs, 0.5, 1.5, -2.5, 3.5);
                pw.SelectMask(data, refs, "ADD", "POS", 0.5, 1.5);
                pw.SelectPolygonBndFromRef(data, refs, 0.5, 1.5);
                pw.SelectPolygonBndFromPrim(data, refs, 0.5, 1.5);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
            var declared = Host.Sent.Where(l => l.StartsWith("DECLARE Max") || l.StartsWith("DECLARE R") && !l.StartsWith("DECLARE Ref") || l.StartsWith("DECLARE Offset")).ToList();
            Assert.Equal(new[]
            {
                "DECLARE MaxDst 0.5", "DECLARE MaxAng 2.5", "DECLARE Resize 1.5",
                "DECLARE MaxDst 0.5", "DECLARE MaxAng 3.5", "DECLARE RangeWidth 1.5", "DECLARE Offset -2.5",
                "DECLARE MaxDst 0.5", "DECLARE MaxAng 1.5",
                "DECLARE MaxDst 0.5", "DECLARE MaxAng 1.5",
                "DECLARE MaxDst 0.5", "DECLARE MaxAng 1.5",
            }, declared);
        }

        [Fact]
        public void SelectMaskDeclaresItsMasksMethodAndSign()
        {
            Host.Start();
            new CPolyWorksBase().SelectMask(new[] { "d1" }, new[] { "m1", "m2" }, "SUB", "NEG", 1, 0);
            Assert.Equal(new[] { "DECLARE Data {\"d1\"}", "DECLARE MaskObj {\"m1\",\"m2\"}", "DECLARE MSK_METHOD \"SUB\"", "DECLARE MSK_SIGN \"NEG\"" },
                Host.Sent.Take(4));
        }

        [Theory]
        [InlineData(false, "Ref")]
        [InlineData(true, "Prim")]
        public void PolygonBoundarySelectionsDeclareTheirDataAndReferences(bool fromPrimitives, string name)
        {
            Host.Start();
            var pw = new CPolyWorksBase();
            if (fromPrimitives) pw.SelectPolygonBndFromPrim(new[] { "d1" }, new[] { "o1", "o2" }, 1, 0);
            else pw.SelectPolygonBndFromRef(new[] { "d1" }, new[] { "o1", "o2" }, 1, 0);
            var sent = Host.Sent;
            Assert.Equal(new[] { "DECLARE Data {\"d1\"}", $"DECLARE {name} {{\"o1\",\"o2\"}}" }, sent.Take(2));
            Assert.Contains($"TREEVIEW OBJECT SELECT ( ${name} )", sent);
            Assert.Equal("TREEVIEW OBJECT SELECT POP", sent.Last());
        }
    }
}
