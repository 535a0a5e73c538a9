/*
 * Tests writing and reading object and project custom properties against the test host. Values
 * with quotes, backslashes, tabs or 700 characters must come back unchanged. A long value is
 * spread over numbered properties, an empty value adds no property, and a property found under its
 * old name is renamed. Start resets the library's stored property data after starting the host, so
 * each test begins from the host's own name list only.
 */
using System.Collections.Generic;
using System.Linq;
using SYBETRO.PW.CustomProperties;
using Xunit;

namespace SYBETRO.PW.Tests
{
    public class CustomPropertyTests
    {
        /// <summary>Starts with the host's custom property names; the library knows them anew (as at each read).</summary>
        private static void Start(string state = "")
        {
            Host.Start(state);
            ObjectCp.ResetStoredCpData();
        }

        /// <summary>
        /// Each value tests the encoding: quotes, backslashes and a tab; 700 plain characters; and
        /// 100 repeats of a six-character piece, 600 characters made mostly of quotes and
        /// backslashes.
        /// </summary>
        public static IEnumerable<object[]> Values => new[]
        {
            new object[] { "Left side" },
            new object[] { "a \"quoted\" C:\\path\tvalue" },
            new object[] { new string('x', 700) }, // split into three properties
            new object[] { string.Concat(Enumerable.Repeat("\"q\" \\ ", 100)) },
        };

        [Theory]
        [MemberData(nameof(Values))]
        public void AnObjectPropertyReadsBackWhatWasWritten(string value)
        {
            Start();
            // SetValCommand returns a command that Execute sends; GetValue then reads the value
            // back through the host.
            ObjectCustomProperties.Set.SetValCommand(value, "c1").Execute();
            Assert.Equal(value, ObjectCustomProperties.Set.GetValue("c1"));
        }

        [Theory]
        [MemberData(nameof(Values))]
        public void AProjectPropertyReadsBackWhatWasWritten(string value)
        {
            Start();
            ProjectCustomProperties.CPName.Value = value;
            Assert.Equal(value, ProjectCustomProperties.CPName.Value);
        }

        [Fact]
        public void ALongValueGoesIntoNumberedPropertiesThatAreAddedFirst()
        {
            Start();
            ObjectCustomProperties.Set.SetValCommand(new string('x', 700), "c1").Execute();
            // For 700 characters the base property and SYBETRO.SET_1 to SYBETRO.SET_3 are all
            // added, right after the name query. Then the base property is written with a marker
            // that gives the count 3.
            Assert.Equal(new[]
            {
                "EDIT OBJECT CUSTOM_PROPERTIES NAME ALL GET ( names )",
                "EDIT OBJECT CUSTOM_PROPERTIES ADD ( { \"SYBETRO.SET\" } )",
                "EDIT OBJECT CUSTOM_PROPERTIES ADD ( { \"SYBETRO.SET_1\" } )",
                "EDIT OBJECT CUSTOM_PROPERTIES ADD ( { \"SYBETRO.SET_2\" } )",
                "EDIT OBJECT CUSTOM_PROPERTIES ADD ( { \"SYBETRO.SET_3\" } )",
                "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.SET\", \"LONG_PROPERTY_VALUE_SPLITTED=3\", \"c1\" )",
            }, Host.Sent.Take(6));
        }

        [Fact]
        public void AnEmptyValueAddsNoProperty()
        {
            Start();
            ObjectCustomProperties.Set.SetValCommand("", "c1").Execute();
            // The name query is the only command: nothing is added and nothing is written, so the
            // property stays absent.
            Assert.Equal(new[] { "EDIT OBJECT CUSTOM_PROPERTIES NAME ALL GET ( names )" }, Host.Sent);
            Assert.False(ObjectCustomProperties.Set.ExistsInPw);
        }

        [Fact]
        public void APropertyUnderItsOldNameIsRenamedAndRead()
        {
            // The host lists the new name SYBETRO.IXVIVAN.INDEX, but the value 7 is stored under
            // SYBETRO.INDEX.
            Start("EDIT OBJECT CUSTOM_PROPERTIES NAME ALL ( { \"SYBETRO.IXVIVAN.INDEX\", \"SYBETRO.SET\" } )\n"
                  + "TREEVIEW OBJECT PROPERTIES CUSTOM ( \"SYBETRO.INDEX\", \"7\", \"c1\" )\n");
            Assert.Equal("7", ObjectCustomProperties.IxvivanIndex.GetValue("c1"));
            Assert.Contains("EDIT OBJECT CUSTOM_PROPERTIES NAME ( \"SYBETRO.IXVIVAN.INDEX\", \"SYBETRO.INDEX\" )", Host.Sent);
            // SYBETRO.SET was in the listed names, so it counts as existing even though no value
            // was written to it.
            Assert.True(ObjectCustomProperties.Set.ExistsInPw);
        }
    }
}
