/*
 * Drives CpwInspect.Measure against the host replies given to Host.Start, then checks the commands
 * it sent, as recorded in Host.Sent, for the standard and PMP inspection modes. The host is
 * started before Measure runs because its replies hold the object names Measure works from.
 */
using System.Linq;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class InspectTests
    {
        // Unmeasured objects: three features (f2 runs a macro script, f3 owns feature points), a
        // comparison point and a cross section.
        private const string Unmeasured =
            "TREEVIEW FEATURE NAME SELECTED ( { \"f1\", \"f2\", \"f3\" } )\n"
            + "TREEVIEW COMPARISON_POINT NAME SELECTED ( { \"cp1\" } )\n"
            + "TREEVIEW CROSS_SECTION NAME SELECTED ( { \"cs1\" } )\n"
            + "TREEVIEW FEATURE POINT NAME ALL ( { \"f3\" } )\n"
            + "TREEVIEW OBJECT PROPERTIES MACRO_SCRIPT ( \"probe.pwmacro\", \"f2\" )\n";

        [Fact]
        public void StandardInspectionExtractsTheUnmeasuredObjects()
        {
            Host.Start(Unmeasured);
            new CpwInspect().Measure(EInspectionMode.STANDARD);
            var sent = Host.Sent;
            // Extraction goes comparison points first, then features, then cross sections, with
            // one command per group. f2 is missing from the feature extract because it is run
            // through its macro script instead.
            Assert.Equal(new[]
            {
                "MEASURE EXTRACT MEASURED ( { \"cp1\" } )",
                "MEASURE EXTRACT MEASURED ( { \"f1\", \"f3\" } )",
                "MEASURE EXTRACT MEASURED ( { \"cs1\" } )",
            }, sent.Where(l => l.StartsWith("MEASURE EXTRACT")));
            Assert.Equal(new[] { "MEASURE MACRO_SCRIPT EXECUTE ( { \"f2\" } )" }, sent.Where(l => l.StartsWith("MEASURE MACRO_SCRIPT")));
            // The report table still lists all three selected features, including f2.
            Assert.Contains("REPORT_ITEM TABLE FROM_SELECTED_OBJECTS ( { \"f1\", \"f2\", \"f3\" } )", sent);
            // Auto update is switched back on as the very last command.
            Assert.Equal("PROJECT UPDATE AUTO_UPDATE ( \"On\" )", sent.Last());
            // Standard mode never sends a PMP macro.
            Assert.DoesNotContain(sent, l => l.Contains("PMP_"));
        }

        // PMP extracts the features without feature points, then runs each feature's sequence from
        // its SYBETRO.OPR property: the code (any case) names the macro, the rest are its
        // arguments. Unknown codes and codes without arguments run nothing.
        [Fact]
        public void PmpInspectionExtractsFeaturesWithoutPointsThenRunsTheirSequences()
        {
            // f6 has an unknown code and f7 has no arguments, so neither runs a sequence. f2's
            // lower-case bd still runs PMP_BD.
            var oprs = new[] { ("f1", "BA;p1;p2"), ("f2", "bd;x"), ("f3", "BH;y"), ("f4", "BK;z"), ("f5", "BM;w"), ("f6", "XX;q"), ("f7", "BA") };
            Host.Start("TREEVIEW FEATURE NAME SELECTED ( { \"f1\", \"f2\", \"f3\", \"f4\", \"f5\", \"f6\", \"f7\" } )\n"
                       + "TREEVIEW FEATURE POINT NAME ALL ( { \"f3\" } )\n"
                       + string.Concat(oprs.Select(f => $"TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.OPR\", \"{f.Item2}\", \"{f.Item1}\" )\n")));
            new CpwInspect().Measure(EInspectionMode.PMP);
            var sent = Host.Sent.ToList();
            // f3 is left out because it owns feature points. f6 and f7 are still extracted even
            // though they run nothing.
            Assert.Equal(new[] { "MEASURE EXTRACT MEASURED ( { \"f1\", \"f2\", \"f4\", \"f5\", \"f6\", \"f7\" } )" },
                sent.Where(l => l.StartsWith("MEASURE EXTRACT")));
            Assert.Equal(new[]
            {
                "SYBETRO MCR PMP_BA(\"p1\",\"p2\")", "SYBETRO MCR PMP_BD(\"x\")", "SYBETRO MCR PMP_BH(\"y\")",
                "SYBETRO MCR PMP_BK(\"z\")", "SYBETRO MCR PMP_BM(\"w\")",
            }, sent.Where(l => l.StartsWith("SYBETRO MCR")));
            // Every sequence is sent only after the extract.
            Assert.True(sent.FindIndex(l => l.StartsWith("MEASURE EXTRACT")) < sent.FindIndex(l => l.StartsWith("SYBETRO MCR")));
        }
    }
}
