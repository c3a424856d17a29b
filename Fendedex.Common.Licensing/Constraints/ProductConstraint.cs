using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;

namespace Fendedex.Common.Licensing.Constraints
{
	/// <summary>
	/// Constraint restricting a license to a particular product name and/or a particular version.
	/// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07",
        ElementName = "Constraint")]
    public sealed class ProductConstraint : LicenseConstraint
	{

		private string _productName;
		private int _productVersionMajor;
		private int	_productVersionMinor;
        
		/// <summary>
		/// Gets/Sets the product name
		/// </summary>
		public string ProductName
		{
			get { return this._productName; }
			set { this._productName = value; }
		}

		/// <summary>
		/// Gets/Sets the major version number.
		/// </summary>
		public int MajorVersionNumber
		{
			get { return this._productVersionMajor; }
			set { this._productVersionMajor = value; }
		}

		/// <summary>
		/// Gets/Sets the minor version number
		/// </summary>
		public int MinorVersionNumber
		{
			get { return this._productVersionMinor; }
			set { this._productVersionMinor = value; }
		}
        
		/// <summary>
		/// Determines whether this license is valid for use with a product name and version
		/// indicated by the assembly for a type.
		/// </summary>
		public override bool IsValid(Type licensedType)
		{
			
			
			// An empty product name skips the name check; a null one throws here, so deserialised
			// licenses need the element present.
			if (this._productName.Length > 0)
			{
                string attributeProductName = LicenseHelper.GetProductName(licensedType);
                
                if (!LicenseHelper.AreStringsEqual(attributeProductName, this._productName))
					return false;
			}

			// A major version of 0 or less turns the whole version check off, minor version
			// included.
			if (this._productVersionMajor > 0 )
			{
                string attributeProductVersion = LicenseHelper.GetProductVersion(licensedType);
                // Expects "Major.Minor" from ProductVersionAttribute; if the assembly has no
                // attribute the string is empty and indexing versions[1] throws.
                string[] versions = attributeProductVersion.Split('.');
                int major = Convert.ToInt32(versions[0], CultureInfo.InvariantCulture);
                int minor = Convert.ToInt32(versions[1], CultureInfo.InvariantCulture);

				// The license is an upper bound: with licensed 2.3, assembly 2.1 and 1.9 pass,
				// while 2.4 and 3.0 fail.
				if (major > this._productVersionMajor)
					return false;
				if (major == this._productVersionMajor)
				{
					// The minor number is compared only when the major numbers are equal.
					if (minor > this._productVersionMinor)
						return false;
				}
			}
			
			return true;
		}

        /// <summary>
        /// Gets the description of this constraint.
        /// </summary>
        /// <value>A string</value>
        public override string Description
        {
            get { return "Constraints the license to a particular product or product version"; }
        }

        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        /// <value>Always returns the string "Product Constraint"</value>
        public override string Name
        {
            get { return "Product Constraint"; }
        }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        /// <value>Returns the string "The license is not valid for this product or product version."</value>
        public override string ErrorDescription
        {
            get { return "The license is not valid for this product or product version."; }
        }

        /// <summary>
        /// Gets the details about this license
        /// </summary>
        /// <value>Returns details about the product version</value>
        public override string Details
        {
            get
            {
                return string.Format("Valid for {0} version {1}.{2}",
                    this._productName, this._productVersionMajor, this._productVersionMinor);
            }
        }

        /// <summary>
        /// Return an exception that should be thrown when this constraint is violated
        /// </summary>
        /// <param name="licensedType">The type being licensed</param>
        /// <returns>InvalidProductException</returns>
        public override LicenseException Exception(Type licensedType)
        {
            InvalidProductException e = new InvalidProductException(licensedType,
            null, this.ErrorDescription);
            return e;
        }
    }

    /// <summary>
    /// Exception thrown when a wrong product is being licensed.
    /// </summary>
    [Serializable]
    public sealed class InvalidProductException : LicenseException
    {
        public InvalidProductException(Type type, object instance, string message)
            : base(type, instance, message)
        {

        }
        private InvalidProductException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    } // class

}
