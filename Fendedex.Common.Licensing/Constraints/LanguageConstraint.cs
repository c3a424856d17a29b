using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;

namespace Fendedex.Common.Licensing.Constraints
{
    	/// <summary>
	/// Constraint restricting a license to a particular language of the operating system.
	/// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07",
        ElementName = "Constraint")]
    public sealed class LanguageConstraint : LicenseConstraint
	{
        /// <summary>
        /// Holds the numeric Windows OSLanguage code reported by WMI, not a culture name.
        /// </summary>
        private int _operatingSystemLanguage;

        /// <summary>
		/// Gets/Sets the language we're restricting to
		/// </summary>
        [XmlElement("OperatingSystemLanguage")]
        public int OperatingSystemLanguage
        {
            get { return _operatingSystemLanguage; }
            set { _operatingSystemLanguage = value; }
        }

        /// <summary>
        /// Determines whether or not this constraint is valid
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed</param>
        /// <returns>Returns true if the constraint has been met, false if this constraint is no longer valid</returns>
        public override bool IsValid(Type licensedType)
        {
            // The WMI value is compared as text, so the stored integer is formatted with the
            // invariant culture to match the digits WMI returns.
            string osLanguage = LicenseHelper.GetOSLanguage();
            
            // If WMI returns no Win32_OperatingSystem instance the result is an empty string and
            // the check fails.
            return LicenseHelper.AreStringsEqual(osLanguage,
                this._operatingSystemLanguage.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Gets the description of this constraint.
        /// </summary>
        public override string Description
        {
            get { return "Constrains a license to a specific langauge of the operating system."; }
        }


        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        public override string Name
        {
            get { return "Windows Language Constraint"; }
        }


        /// <summary>
        /// Gets the description given when this constraint is broken.
        /// </summary>
        /// <value>Your license is not valid for this version of Windows</value>
        public override string ErrorDescription
        {
            get { return "Your license is not valid for this version of Windows"; }
        }


        /// <summary>
        /// Gets the details of this constraint.
        /// </summary>
        public override string Details
        {
            get { return string.Format("Restricted for use on Windows language {0}", this._operatingSystemLanguage.ToString()); }
        }


        /// <summary>
        /// Gets the exception to throw if this constraint is violated
        /// </summary>
        /// <returns>InvalidLanguageExceptio</returns>
        public override LicenseException Exception(Type licensedType)
        {
            InvalidLanguageException e = new InvalidLanguageException(licensedType,
                null, this.ErrorDescription);
            return e;
        }

    }


    /// <summary>
    /// Exception thrown when the language for the operating system isn't 
    /// matched for the license contraint.
    /// </summary>
    [Serializable]
    public sealed class InvalidLanguageException : LicenseException
    {
        public InvalidLanguageException(Type type, object instance, string message)
            : base(type, instance, message)
        {

        }

        private InvalidLanguageException(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context) : 
            base(info, context)
        { 
        }
    }
}
