/*
 * Checks that Align sends the ALIGN_PROCESS2018 macro, with 1.5 written with a decimal point and
 * true written as 1.
 */
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class AlignTests
    {
        [Fact]
        public void AlignSendsTheAlignMacroWithInvariantNumbers()
        {
            Host.Start();
            new CPWAlign().Align(1.5, true);
            Assert.Contains("SYBETRO MCR ALIGN_PROCESS2018(0, 1.5, 1)", Host.Sent);
        }
    }
}
