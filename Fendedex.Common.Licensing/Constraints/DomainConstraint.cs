using System;

using System.ComponentModel;
using System.Xml.Serialization;


namespace Fendedex.Common.Licensing.Constraints
{
	/// <summary>
	/// Constraint restricting a license to a particular Windows domain.
	/// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07",
        ElementName = "Constraint")]
    public sealed class DomainConstraint : LicenseConstraint
	{
        /// <summary>
        /// The stored domain is compared with the Win32_ComputerSystem Domain value, which is the
        /// workgroup name on machines outside a domain.
        /// </summary>
        private string _domainName;

        /// <summary>
        /// Gets/Sets the domain name to match
        /// </summary>
        [XmlElement("DomainName")]
        public string DomainName
        {
            get { return this._domainName; }
            set { this._domainName = value; }
        }

        /// <summary>
        /// Determines whether or not this constraint is valid
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed</param>
        /// <returns>Returns true if the constraint has been met, false if this constraint is no longer valid</returns>
        public override bool IsValid(Type licensedType)
        {
            string domainName = LicenseHelper.GetDomainName();
            // Case is ignored, but a short name and a fully qualified domain name do not match.
            return LicenseHelper.AreStringsEqual(domainName, this._domainName);
        }

        /// <summary>
        /// Gets the description of this constraint
        /// </summary>
        public override string Description
        {
            get { return "Restricts a license to a particular Windows domain."; }
        }


        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        public override string Name
        {
            get { return "Domain restriction"; }
        }


        /// <summary>
        /// Gets the description of failure of this constraint.
        /// </summary>
        public override string ErrorDescription
        {
            get { return "The license is not valid for your Windows domain."; }
        }


        /// <summary>
        /// Gets the details 
        /// </summary>
        public override string Details
        {
            get { return string.Format("Licensed for use in domain '{0}'", this._domainName); }
        }


        /// <summary>
        /// Gets the exception to throw if this constraint is violated
        /// </summary>
        public override LicenseException Exception(Type licensedType)
        {
            InvalidDomainException e = new InvalidDomainException(licensedType,
                null, this.ErrorDescription);
            return e;
        }
    }

    /// <summary>
    /// Exception thrown when a license constraint violates the current Windows domain.
    /// </summary>
    [Serializable]
    public sealed class InvalidDomainException : LicenseException
    {
        public InvalidDomainException(Type type, object instance, string message)
            : base(type, instance, message)
        {

        }


        private InvalidDomainException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {

        }
    }
}
