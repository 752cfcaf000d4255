using System;

namespace Alsanor.Foundation.Sqlite
{
	/// <summary>
	/// Flags controlling Property and Table Creation
	/// </summary>
	[Flags]
    public enum CreateFlags
    {
		/// <summary>
		/// Because None is 0, HasFlag(None) is always true, so test with (flags &amp; X) != 0.
		/// AllImplicit is 3 and does not include AutoIncPK (4).
		/// </summary>
		None = 0,

	    /// <summary>
	    /// Always create the primary key implicitly in the CreateTable
	    /// </summary>
	    ImplicitPK = 1,

	    /// <summary>
	    /// Always create an index for an implicit foreign key
	    /// </summary>
	    ImplicitIndex = 2,

	    /// <summary>
	    /// Always create an implicit auto-incremented primary key
	    /// If implicitly created it will be named "Id"
	    /// </summary>
	    AllImplicit = ImplicitPK | ImplicitIndex,

		/// <summary>
		/// Create primary key as auto-incremented (If implicitly created it will be named "Id")
		/// </summary>
	    AutoIncPK = 4
    }
}
