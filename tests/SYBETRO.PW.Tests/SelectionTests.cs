/*
 * Checks the script lines that the selection commands of CPolyWorksBase send to the host: the
 * DECLAREs of the lists and numbers, the order of some IF lines, and a decimal point under a comma
 * culture. Each test starts the host and reads Host.Sent in sending order.
 */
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
            // The values are passed as MaxDst 0.5, Resize -1.25, MaxAng 30, but after the lists
            // they are declared as MaxDst, MaxAng, Resize.
            new CPolyWorksBase().SelectSurface(new[] { "d1", "d2" }, new[] { "r1" }, 0.5, -1.25, 30);
            var sent = Host.Sent;
            Assert.Equal(new[] { "DECLARE Data {\"d1\",\"d2\"}", "DECLARE Ref {\"r1\"}", "DECLARE MaxDst 0.5", "DECLARE MaxAng 30", "DECLARE Resize -1.25" },
                sent.Take(5));
            Assert.Equal("TREEVIEW OBJECT SELECT POP", sent.Last());
        }

        /// <summary>
        /// With the defaults, surface gives MaxDst a, Resize b, MaxAng c; range gives RangeWidth b,
        /// Offset c, MaxAng d; mask, ref and prim give MaxDst a, MaxAng b.
        /// </summary>
        private static void Select(string job, string[] objects, double a = 0.5, double b = 1.5, double c = -2.5, double d = 3.5)
        {
            var pw = new CPolyWorksBase();
            var data = new[] { "d1" };
            switch (job)
            {
                case "surface": pw.SelectSurface(data, objects, a, b, c); break;
                case "range": pw.SelectSurfaceRange(data, objects, a, b, c, d); break;
                case "mask": pw.SelectMask(data, objects, "SUB", "NEG", a, b); break;
                case "ref": pw.SelectPolygonBndFromRef(data, objects, a, b); break;
                case "prim": pw.SelectPolygonBndFromPrim(data, objects, a, b); break;
            }
        }

        [Theory]
        [InlineData("range", "Ref")]
        [InlineData("mask", "MaskObj")]
        [InlineData("ref", "Ref")]
        [InlineData("prim", "Prim")]
        public void EachSelectionDeclaresItsDataAndObjects(string job, string list)
        {
            Host.Start();
            Select(job, new[] { "o1", "o2" });
            // The doubled braces in the interpolated string write single braces.
            Assert.Equal(new[] { "DECLARE Data {\"d1\"}", $"DECLARE {list} {{\"o1\",\"o2\"}}" }, Host.Sent.Take(2));
        }

        [Fact]
        public void MaskSignIsTestedAfterItIsReplacedByTheOptionString()
        {
            Host.Start();
            Select("mask", new[] { "o1" });
            // The IF compares $MSK_SIGN with an option string, not with the NEG passed in.
            Assert.Contains("IF $MSK_SIGN == \"Keep Negative\"", Host.Sent);
        }

        // As Resize in SelectSurface: a nonzero Offset unmarks near the boundaries, a negative one first out to ABS(Offset)+RangeWidth.
        [Fact]
        public void RangeUnmarksNearTheBoundariesForANonzeroOffset()
        {
            Host.Start();
            Select("range", new[] { "o1" });
            var sent = Host.Sent.ToList();
            // The negative test must come exactly two lines after the nonzero one.
            Assert.Equal(sent.IndexOf("IF $Offset != 0") + 2, sent.IndexOf("IF $Offset < 0"));
        }

        // Numbers are written with a decimal point, whatever the current culture.
        [Theory]
        [InlineData("de-DE")]
        public void SelectionsWriteNumbersWithADecimalPoint(string culture)
        {
            Host.Start();
            var previous = Thread.CurrentThread.CurrentCulture;
            // The culture is set after Host.Start so only the selections run under it; de-DE would
            // write 0.5 as 0,5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                foreach (var job in new[] { "surface", "range", "mask", "ref", "prim" })
                    Select(job, new[] { "o1" });
            }
            finally
            {
                // The culture is restored in finally so a failing selection cannot leave it on the
                // thread.
                Thread.CurrentThread.CurrentCulture = previous;
            }
            Assert.Equal(new[]
            {
                "MaxDst 0.5", "MaxAng -2.5", "Resize 1.5",
                "MaxDst 0.5", "MaxAng 3.5", "RangeWidth 1.5", "Offset -2.5",
                "MaxDst 0.5", "MaxAng 1.5", "MaxDst 0.5", "MaxAng 1.5", "MaxDst 0.5", "MaxAng 1.5",
            }, Host.Sent.Where(l => l.StartsWith("DECLARE") && char.IsDigit(l.Last())).Select(l => l.Substring(8)));
        }
    }
}
