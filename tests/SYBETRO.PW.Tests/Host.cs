using System.Collections.Generic;
using System.Linq;
using MsclEngine;

// The host stand-in is one per process, as there is one host.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SYBETRO.PW.Tests
{
    /// <summary>
    /// Starts a test as the example starts: the host stand-in holds the state the test writes, and
    /// the add-in's parts are handed in.
    /// </summary>
    public static class Host
    {
        /// <summary>What every project answers: the name of a primitive, the measure method, the piece.</summary>
        public const string Basics = "TREEVIEW OBJECT PROPERTIES NAME ( \"dummy_nom\" )\n"
                                     + "MEASURE OBJECT OPTIONS MEASUREMENT_METHOD ( \"Extract\" )\n"
                                     + "PIECE PROPERTIES STANDARD ( \"Piece Name\", \"Piece 1\" )\n";

        private static int _mark;

        public static void Start(string state = "", string hostVersion = "19.9")
        {
            PolyWorksStandIn.Clear();
            PolyWorksStandIn.LoadStateText(Basics + state);
            PwExample.Program.Start(hostVersion, null);
            _mark = PolyWorksStandIn.Log.Count;
        }

        /// <summary>The macro lines the host received since the start.</summary>
        public static IList<string> Sent => PolyWorksStandIn.Log.Skip(_mark).ToList();
    }
}
