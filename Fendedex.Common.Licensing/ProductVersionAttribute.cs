using System;
using System.Globalization;

namespace Fendedex.Common.Licensing
{
	/// <summary>
	/// Assembly level custom attribute that declares the version of the product.
	/// </summary>
    [AttributeUsage(AttributeTargets.Assembly,
        AllowMultiple = false, Inherited = false)]
    public sealed class ProductVersionAttribute : Attribute
	{
        private int _major;
        private int _minor;

        /// <summary>
        /// The constructor is the only way to set the version; the properties are read-only.
        /// </summary>
        public ProductVersionAttribute(int majorVersion, int minorVersion)
			: base()
		{
            this._major = majorVersion;
            this._minor = minorVersion;
		}
		


        /// <summary>
        /// Formats the attribute as a string
        /// </summary>
        public override string ToString()
        {
            // The current culture is used here, while ProductConstraint parses the parts with the
            // invariant culture; both give plain digits for ordinary cultures.
            return this._major.ToString(CultureInfo.CurrentCulture) + "." +
                this._minor.ToString(CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Gets the major version number
        /// </summary>
        public int MajorVersion
        {
            get { return this._major; }
        }
        /// <summary>
        /// Gets the minor version number
        /// </summary>
        public int MinorVersion
        {
            get { return this._minor; }

        }
    }
}
