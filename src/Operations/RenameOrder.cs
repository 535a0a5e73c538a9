/*
 * Holds one rename of a host object from ObjectName to NewName, carried out when Do runs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using MsclEngine;

namespace SYBETRO.PW.Operations
{
    [DebuggerDisplay("Old= {ObjectName}, New= {NewName}")]
    public class RenameOrder : IOrder
    {
        public string ObjectName { get; set; }

        public string NewName { get; set; }

        public int SortWeight { get; set; }

        public bool RenameOk { get; set; }

        /// <summary>
        /// Only stores both names; nothing is renamed until Do is called.
        /// </summary>
        public RenameOrder(string objectName, string newName)
        {
            ObjectName = objectName;
            NewName = newName;
        }

        public void Do()
        {
            // renames the given object in PiWeb
            ICMD.TREEVIEW.OBJECT.PROPERTIES.NAME.Execute(NewName, new List<string> { ObjectName });
        }

        public void UnDo()
        {
            throw new System.NotImplementedException("Implement it if needed");
        }
    }
}
