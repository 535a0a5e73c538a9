/*
 * Declares a command builder that takes three MDbl direction components, plus one nominal-change
 * handler for each of the i, j and k components.
 */
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
	public interface IComparisonDirObject
	{
		Command GetDirectionCmd(MDbl i_val, MDbl j_val, MDbl k_val);
		void OnIDirNomValueChange(ValueChangedEventArgs<double> e);
		void OnJDirNomValueChange(ValueChangedEventArgs<double> e);
		void OnKDirNomValueChange(ValueChangedEventArgs<double> e);
	}
}
