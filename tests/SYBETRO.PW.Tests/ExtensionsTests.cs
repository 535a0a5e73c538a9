/*
 * Tests how the suffixes the host adds to nominal and measured primitive names are found: a dummy
 * point is created in both states, its name is read, and the point is deleted. The suffixes are
 * static fields and keep their values across reads.
 */
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void StartKeepsTheSuffixOfTheDummyPrimitiveNames()
        {
            Host.Start("TREEVIEW OBJECT PROPERTIES NAME ( \"dummy-1\" )");
            // From the read name "dummy-1", the part after "dummy" is stored as both suffixes.
            Assert.Equal("-1", CPolyWorksBase.nomExtPW);
            Assert.Equal("-1", CPolyWorksBase.measExtPW);
        }

        [Fact]
        public void TheDummyPointIsCreatedAsBothStatesReadAndDeleted()
        {
            Host.Start();
            new CPWMeasure().InitializePWExtensions();
            var sent = Host.Sent;
            int Line(string l) { Assert.Contains(l, sent); return sent.IndexOf(l); }
            var nominal = Line("FEATURE PRIMITIVE POINT CREATE ( 0, 0, 0, \"Nominal\", \"dummy\" )");
            var measured = Line("FEATURE PRIMITIVE POINT CREATE ( 0, 0, 0, \"Measured\", \"dummy\" )");
            var read = Line("TREEVIEW OBJECT PROPERTIES NAME GET ( name )");
            var delete = Line("EDIT OBJECT DELETE ( \"dummy\" )");
            // Both states must be created before the name is read, and the point must be deleted
            // only after that read.
            Assert.True(nominal < read && measured < read && read < delete);
            // Refresh is turned back on as the second-to-last command.
            Assert.Equal("WINDOW REFRESH ( \"On\", \"On\", \"On\" )", sent[sent.Count - 2]);
        }

        // A name no longer than "dummy" has no suffix: the suffixes found before are kept.
        [Fact]
        public void ANameWithoutSuffixKeepsTheSuffixesFoundBefore()
        {
            Host.Start("TREEVIEW OBJECT PROPERTIES NAME ( \"dummy\" )");
            CPolyWorksBase.nomExtPW = "_n";
            CPolyWorksBase.measExtPW = "_m";
            new CPWMeasure().InitializePWExtensions();
            Assert.Equal("_n", CPolyWorksBase.nomExtPW);
            Assert.Equal("_m", CPolyWorksBase.measExtPW);
        }
    }
}
