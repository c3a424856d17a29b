using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Fendedex.Common.Licensing.Constraints
{
    /// <summary>
    /// Time limited license, where a license will only be valid
    /// prior to a particular date.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07", 
        ElementName = "Constraint")]
    public sealed class TimeLimitedConstraint : LicenseConstraint
    {
        /// <summary>
        /// Compared against local time, so the expiry moment follows the clock and time zone of the
        /// checking machine.
        /// </summary>
        private DateTime _expiryDate;

        /// <summary>
        /// Determines whether or not this constraint is valid
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed</param>
        /// <returns>Returns true if the constraint has been met, false if this constraint is no longer valid</returns>
        public override bool IsValid(System.Type licensedType)
        {
            // Valid up to and including the exact ExpiryDate instant; a date with no time part
            // expires at midnight at the start of that day.
            if( System.DateTime.Now > this.ExpiryDate )
                return false;
            return true;
        }


        /// <summary>
        /// Gets the description of this constraint
        /// </summary>
        /// <value>Returns "Limits the license for use until an expiry date"</value>
        public override string Description
        {
            get { return "Limits the license for use until an expiry date"; }
        }


        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        /// <value>Returns "Time limited license"</value>
        public override string Name
        {
            get { return "Time limited license"; }
        }


        /// <summary>
        /// Gets the expiry date for this license.
        /// </summary>
        /// <value>A valid DateTime</value>
        [XmlElement ("ExpiryDate")]
        public DateTime ExpiryDate
        {
            get { return this._expiryDate; }
            set { this._expiryDate = value; }
        }


        /// <summary>
        /// Gets the failure description for this constraint.
        /// </summary>
        /// <value>Returns "Your license has passed its expiry date"</value>        
        public override string ErrorDescription
        {
            get { return "Your license has passed its expiry date"; }
        }


        /// <summary>
        /// Compiles the exception that should be thrown in the event that this constraint is violated.
        /// </summary>
        /// <param name="licensedType">The type of the licensed component</param>
        /// <returns>A LicenseException type</returns>
        public override LicenseException Exception(Type licensedType)
        {
            // The instance is passed as null because constraints are checked against a type, not
            // an object.
            LicenseExpiredException e = new LicenseExpiredException(licensedType,
                null, this.ErrorDescription);
            return e;
        }


        /// <summary>
        /// Gets the details of this constraint.
        /// </summary>
        /// <value>Returns details</value>
        public override string Details
        {
            // ToShortDateString uses the current culture, so the same license shows differently on
            // machines with different regional settings.
            get { return string.Format("Expires on {0}", this._expiryDate.ToShortDateString()); }
        }


        /// <summary>
        /// Returns the details of this constraint, a synonym for Details.
        /// </summary>
        /// <returns>Returns details</returns>
        public override string ToString()
        {
            return string.Format("Expires on {0}", this._expiryDate.ToShortDateString());
        }
    }


    /// <summary>
    /// Exception thrown when a date-limited license has expired past its valid use period
    /// </summary>
    [Serializable]
    public sealed class LicenseExpiredException : LicenseException
    {
        /// <summary>
        /// Creates a new license expired exception with the details and message provided.
        /// </summary>
        /// <param name="type">The licensed type</param>
        /// <param name="instance">The instance of the licensed type</param>
        /// <param name="message">Error message</param>
        public LicenseExpiredException(Type type, object instance, string message)
            : base(type, instance, message)
        {
           
        }
        private LicenseExpiredException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : 
            base(info, context)
        {
        }
    }

}
