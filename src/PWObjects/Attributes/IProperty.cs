using System.Linq;


namespace SYBETRO.PW.PWObjects.Attributes
{
    /// <summary>
    /// An interface to desribe a property
    /// </summary>
    /// <typeparam name="T">the type of the property</typeparam>
    public interface IProperty<T>:IAttribute<T>, IPwIO
	{
		/// <summary>
		/// The name of the property i.e. subtype (e.g. thickness, print color, print font, ...)
		/// </summary>
		string[] Name { get; set; }

        /// <summary>
        /// Copy a property from another property
        /// </summary>
        /// <param name="fromProperty">The property to copy from</param>
        void CopyFrom(IProperty<T> fromProperty);

        /// <summary>
        /// Get the last name of the property, e.g. ThicknessProperty returns Thickness
        /// </summary>
        /// <returns></returns>
        string GetName();
    }

}
