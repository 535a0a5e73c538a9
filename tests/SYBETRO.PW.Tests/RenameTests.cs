/*
 * Starts the host with cL1 listed as a comparison point, renames it to cX1, then checks the single
 * line sent and that the name reads back as cX1.
 */
using MsclEngine;
using SYBETRO.PW.Operations;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class RenameTests
    {
        [Fact]
        public void RenameSendsTheNameLineAndTheNewNameReadsBack()
        {
            Host.Start("TREEVIEW COMPARISON_POINT NAME ALL ( { \"cL1\" } )\n");

            new RenameOrder("cL1", "cX1").Do();

            Assert.Equal(new[] { "TREEVIEW OBJECT PROPERTIES NAME ( \"cX1\", { \"cL1\" } )" }, Host.Sent);
            Assert.True(Command.TreeviewObjectPropertiesNameGet(out var name).Execute());
            Assert.Equal("cX1", name.Value);
        }
    }
}
