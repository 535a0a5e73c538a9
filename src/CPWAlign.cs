/*
 * Aligns by formatting one custom macro command from a safety factor and an updateable flag, then
 * executing it quietly.
 */
using System.Globalization;
using SYBETRO.Tools.LoggingSystem.DLog;
using MsclEngine;

namespace SYBETRO.PW
{
    public class CPWAlign : CPolyWorksBase, IAlignAble
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public void Align(double safetyFactor, bool updateable)
        {
            // Invariant culture sends 1.5 as 1.5, not 1,5; the first argument is fixed at 0, and
            // updateable becomes 1 or 0.
            Command command =
                Command.Custom(
                    string.Format(CultureInfo.InvariantCulture, "SYBETRO MCR ALIGN_PROCESS2018({0}, {1}, {2})", 0,
                        safetyFactor, updateable ? 1 : 0));
            command.Execute(CommandBase.ExecutionOptions.Quiet);
        }
        string Dummy = "dummy";
    }
}
