using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace Fendedex.Common.Licensing.Constraints
{
    /// <summary>
    /// Locale constraint - a license is only valid for a particular country/locale
    /// as defined by Microsoft.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07", 
        ElementName = "Constraint")]
    public sealed class LocaleConstraint : LicenseConstraint
    {
        /// <summary>
        /// Holds a culture name in the form of CultureInfo.Name, such as "en-GB".
        /// </summary>
        private string _storedLocaleName;


        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        /// <value>The text Locale Constraint</value>
        public override string Name
        {
            get { return "Locale Constraint"; }
        }


        /// <summary>
        /// Gets the description of this constraint.
        /// </summary>
        /// <value>Description of this constraint</value>
        public override string Description
        {
            get { return "Constrains the license to a specific locale"; }
        }


        /// <summary>
        /// Gets the details about this constraint.
        /// </summary>
        /// <value>Details about this constraint</value>
        public override string Details
        {
            get
            {
                return string.Format("Restricted for use with locale {0}",
                    this._storedLocaleName);
            }
        }


        /// <summary>
        /// Gets the description given when this license fails.
        /// </summary>
        /// <value>The text Your license is not valid for this locale</value>
        public override string ErrorDescription
        {
            get { return "Your license is not valid for this locale"; }
        }


        /// <summary>
        /// Gets and sets the locale name
        /// </summary>
        [XmlElement("LocaleName")]
        public string LocaleName
        {
            get { return this._storedLocaleName; }
            set { this._storedLocaleName = value; }
        }


        /// <summary>
        /// Gets the exception that should be thrown when the license is being used in the wrong
        /// locale setting for this computer.
        /// </summary>
        /// <param name="licensedType">The type of the component that we're licensing</param>
        /// <returns>Returns an InvalidLocaleException</returns>
        public override LicenseException Exception(Type licensedType)
        {
            InvalidLocaleException e = new InvalidLocaleException(licensedType,
                null, this.ErrorDescription);
            return e;
        }


        /// <summary>
        /// A license constraint is only valid if the current locale is the same as that contained
        /// in this constraint.
        /// </summary>
        /// <param name="licensedType">The licensed type</param>
        public override bool IsValid(Type licensedType)
        {
            // The current culture of the calling thread is used, so a thread that changes its
            // culture changes the result.
            string currentLocale = CultureInfo.CurrentCulture.Name;

            // Unlike the other text constraints this comparison is case-sensitive, so "en-gb" does
            // not match "en-GB".
            return currentLocale.Equals(this._storedLocaleName, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// Exception thrown when a license constraint violates the current locale.
    /// </summary>
    [Serializable]
    public sealed class InvalidLocaleException : LicenseException
    {
        public InvalidLocaleException (Type type, object instance, string message )
            : base(type, instance, message)
        {

        }

        private InvalidLocaleException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {

        }
    }
}
