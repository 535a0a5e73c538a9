/*
 * Reads and writes project-level custom properties through engine commands, with one ProjectCp per
 * property name. Instances come only from the nested factory. It looks the name up
 * case-insensitively in ProjectCustomProperties.Properties and hands back the registered instance
 * when the name repeats. The Value getter runs a get command and falls back to an empty string,
 * while the setter first adds the property and then runs a write command built through SetVal. The
 * implicit string conversion lets a property stand in wherever its current value is wanted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYBETRO.Tools;
using MsclEngine;

// ReSharper disable InconsistentNaming
namespace SYBETRO.PW.CustomProperties
{
	[Serializable]
	public class ProjectCp : BaseCp
	{
		/// <summary>
		/// Private, so every instance is created through the factory and passes its duplicate
		/// check.
		/// </summary>
		private ProjectCp(string name) : base(name) { }

		/// <summary>
		/// Only appends the write to the given command without running it. The Value setter hands
		/// this method to GetProperWriteCmd as the callback that fills the command.
		/// </summary>
		protected void SetVal(Command command, string propertyName, string value)
		{
			command.Append(Command.ProjectPropertiesCustom(propertyName, value));
		}

		protected override void AddPropertyIfNotExists(string propertyName)
		{
			AddProperty(propertyName);
		}

		protected void AddProperty(string propertyName)
		{
			// Adds the property with an empty value; the Value setter follows up with the real
			// value.
			var cmd =
				(CommandBase)Command.ProjectPropertiesCustomAdd(propertyName,
					string.Empty);
			cmd.DisableAdvancedErrorChecking = true;
			cmd.Execute(CommandBase.ExecutionOptions.QUITE, "");
		}

		/// <summary>
		/// Returns the empty string both when the property holds an empty value and when the get
		/// command fails, so callers cannot tell the two cases apart. The Value getter passes this
		/// method to ResolveProperRead as its read callback.
		/// </summary>
		protected string GetVal(string propertyName)
		{
			if (
				Command.ProjectPropertiesCustomGet(propertyName, out var val)
					.Execute(CommandBase.ExecutionOptions.OUTPUT_RESULTS, ""))
			{
				return val.Value;
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets or sets value for property. If accessed thru . operator, can be used without need to refer property Value.
		/// </summary>
		public string Value
		{
			get
			{
				// The callback attached here gives ResolveProperRead the fetched value together
				// with GetVal once the get command has executed.
				if (Command.ProjectPropertiesCustomGet(Name, out var val)
					.AddOnCommandExecuted(() => this.ResolveProperRead(val, GetVal))
					.Execute(CommandBase.ExecutionOptions.OUTPUT_RESULTS, "")
				    )
				{
					return val.Value;
				}

				return string.Empty;
			}

			set
			{
				// The add comes first so that the write below targets a property that exists.
				AddProperty(Name);
				var cmd = GetProperWriteCmd(value, SetVal);
				cmd.Execute(CommandBase.ExecutionOptions.OUTPUT_RESULTS, "");
			}
		}

		/// <summary>
		/// Implicit convert operator from ProjectCp to string.
		/// </summary>
		/// <param name="pcp">Pcp object</param>
		/// <returns>Value.</returns>
		public static implicit operator string(ProjectCp pcp)
		{
			// A null ProjectCp throws NullReferenceException here, because Value is read through
			// the reference.
			return pcp.Value;
		}

		public static ProjectCustomPropertyFactory Factory { get; private set; } = new ProjectCustomPropertyFactory();

		public class ProjectCustomPropertyFactory
		{
			public ProjectCp Create(string name)
			{
				var cp = new ProjectCp(name);
				// Compares against the Name of the freshly built instance and ignores case. For
				// example, once CPType exists, Create("sybetro.type") finds it, trips the assert,
				// returns CPType and discards the new object.
				var existing = ProjectCustomProperties.Properties.FirstOrDefault(
					p => p.Name.Equals(cp.Name, StringComparison.InvariantCultureIgnoreCase));
				SYBETROTools.Assert(existing == null, "Cannot declare same custom property '" + cp.Name + "'");
				if (existing == null)
				{
					ProjectCustomProperties.Properties.Add(cp);
					return cp;
				}

				return existing;
			}
		}
	}

	public static class ProjectCustomProperties
	{
		/// <summary>
		/// Must stay above the entries. Static initializers run in textual order, and each
		/// Factory.Create call below adds to this list, so the list has to exist before those calls
		/// run.
		/// </summary>
		public static IList<ProjectCp> Properties { get; } = new List<ProjectCp>();
		public static ProjectCp CPType { get; } = ProjectCp.Factory.Create("SYBETRO.Type");
		public static ProjectCp CPKeyword { get; } = ProjectCp.Factory.Create("SYBETRO.Keyword");
		public static ProjectCp CPArtcode { get; } = ProjectCp.Factory.Create("SYBETRO.Artcode");
		public static ProjectCp CPNaming { get; } = ProjectCp.Factory.Create("SYBETRO.Naming");
		public static ProjectCp CPArtcodeprod { get; } = ProjectCp.Factory.Create("SYBETRO.Artcodeprod");
		public static ProjectCp CPNamingprod { get; } = ProjectCp.Factory.Create("SYBETRO.Namingprod");
		public static ProjectCp CPSupplier { get; } = ProjectCp.Factory.Create("SYBETRO.Supplier");
		public static ProjectCp CPSuppliercode { get; } = ProjectCp.Factory.Create("SYBETRO.Suppliercode");
		public static ProjectCp CPEditcode { get; } = ProjectCp.Factory.Create("SYBETRO.Editcode");
		public static ProjectCp CPEditindex { get; } = ProjectCp.Factory.Create("SYBETRO.Editindex");
		public static ProjectCp CPVersion { get; } = ProjectCp.Factory.Create("SYBETRO.Version");
		public static ProjectCp CPObjectcode { get; } = ProjectCp.Factory.Create("SYBETRO.Objectcode");
		public static ProjectCp CPProductId { get; } = ProjectCp.Factory.Create("SYBETRO.ProductId");
		public static ProjectCp CPReceiptcode { get; } = ProjectCp.Factory.Create("SYBETRO.Receiptcode");
		public static ProjectCp CPMeastype { get; } = ProjectCp.Factory.Create("SYBETRO.Meastype");
		public static ProjectCp CPName { get; } = ProjectCp.Factory.Create("SYBETRO.Name");
		public static ProjectCp CPDivision { get; } = ProjectCp.Factory.Create("SYBETRO.Division");
		public static ProjectCp CPPhone { get; } = ProjectCp.Factory.Create("SYBETRO.Phone");
		public static ProjectCp CPDate { get; } = ProjectCp.Factory.Create("SYBETRO.Date");
		public static ProjectCp CPTime { get; } = ProjectCp.Factory.Create("SYBETRO.Time");
		public static ProjectCp CPReportnumber { get; } = ProjectCp.Factory.Create("SYBETRO.Reportnumber");
		public static ProjectCp CPOrdernumber { get; } = ProjectCp.Factory.Create("SYBETRO.Ordernumber");
		public static ProjectCp CPProductstage { get; } = ProjectCp.Factory.Create("SYBETRO.Productstage");
		public static ProjectCp CPEquipvariant { get; } = ProjectCp.Factory.Create("SYBETRO.Equipvariant");
		public static ProjectCp CPEquipprod { get; } = ProjectCp.Factory.Create("SYBETRO.Equipprod");
		public static ProjectCp CPAssembly { get; } = ProjectCp.Factory.Create("SYBETRO.Assembly");
		public static ProjectCp CPMeasset { get; } = ProjectCp.Factory.Create("SYBETRO.Measset");
	}
}
