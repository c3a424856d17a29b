/*
 * Ties a license to one Windows machine name. The name is read from the license XML into
 * MachineName, and IsValid compares it case-insensitively with the name of the machine running the
 * code. When that check fails, Exception builds the matching InvalidMachineNameException for the
 * caller to throw.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Fendedex.Common.Licensing.Constraints
{
    /// <summary>
    /// Represents a LicenseConstraint which is validated by comparing the stored Windows machine name
    /// to the current windows machine name
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://schemas.fendedex.com/Common/Licensing/2006/07",ElementName="Constraint")]
    public sealed class MachineNameConstraint : LicenseConstraint
    {
        /// <summary>
        /// Holds the name deserialised from the MachineName element. If it is never set it stays
        /// null, so Details prints an empty name and IsValid always returns false.
        /// </summary>
        private string _storedMachineName;
       
        #region LicenseConstraint implementation
        public override string Name
        {
            get { return "Machine Name Constraint";}
        }

        public override string Description
        {
            get { return "Constrains the license to a specific machine name";}
        }

        public override string Details
        {
            get { return string.Format("Restricted for use with a machine named {0}",_storedMachineName);}
        }

        public override string ErrorDescription
        {
            get { return "Your license is not valid for this machine name";}
        }
        #endregion

        #region Implementation specific
        /// <summary>
        /// The machine name within the license
        /// </summary>
        [XmlElement("MachineName")]
        public string MachineName
        {
            get { return _storedMachineName;}
            set { _storedMachineName = value;}
        }
        #endregion
        #region Helper Methods
        public override LicenseException Exception(Type licensedType)
        {
            // don't actually throw it here - just create it for
            // the caller to throw when validation fails
            InvalidMachineNameException invalidMachineNameException = new InvalidMachineNameException(licensedType, null, ErrorDescription);
            return invalidMachineNameException;
        }

        public override bool IsValid(Type licensedType)
        {
            string macName = Environment.MachineName;
            // The invariant culture comparison ignores case, so a stored "BUILD01" matches a
            // machine named "build01". A null stored name never matches because string.Equals
            // returns false for a null argument.
            return macName.Equals(_storedMachineName, StringComparison.InvariantCultureIgnoreCase);                    
        }
        #endregion
    }

    /// <summary>
    /// A LicensedException thrown when the validation of a license fails due to an invalid machine name
    /// </summary>
    [Serializable]
    public sealed class InvalidMachineNameException : LicenseException
    {
        public InvalidMachineNameException(Type type, object instance, string message)
            : base(type, instance, message)
        {            
        }

        /// <summary>
        /// The runtime uses this serialization constructor when it rebuilds the exception from a
        /// SerializationInfo, for example across an application domain boundary.
        /// </summary>
        private InvalidMachineNameException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {            
        }
    }
}
