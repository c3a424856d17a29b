using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Base class for all license constraints
    /// </summary>
    [Serializable]
    [XmlRoot("Constraint")]
    public abstract class LicenseConstraint
    {
        /// <summary>
        /// Determines whether or not this constraint is valid
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed</param>
        /// <returns>Returns true if the constraint has been met, false if this constraint is no longer valid</returns>
        public abstract bool IsValid(Type licensedType);
        /// <summary>
        /// Coimputes the exception that should be thrown if this constraint is not met
        /// </summary>
        /// <param name="licensedType">The type of the component being licensed</param>
        public abstract LicenseException Exception(Type licensedType);
        /// <summary>
        /// Gets the description of this constraint.
        /// </summary>
        /// <value>Text</value>
        public abstract string Description { get; }
        /// <summary>
        /// Gets the name of this constraint.
        /// </summary>
        /// <value>Name</value>
        public abstract string Name { get; }
        /// <summary>
        /// Gets the error description given when this constraint is violated.
        /// </summary>
        /// <value>Error description</value>
        public abstract string ErrorDescription { get; }
        /// <summary>
        /// Gets the details of this constraint.
        /// </summary>
        /// <value>Details</value>
        public abstract string Details { get; }
        /// <summary>
        /// Used only by the serialiser, returns the type of this object. Assists in deserialisation.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute("name")]
        public string TypeName { get { return this.GetType().FullName; } set { } }
        /// <summary>
        /// Used only by the de-serialiser, returns the full name of the assembly
        /// that defines this constraint, or an empty string for this assembly
        /// </summary>
        [Browsable(false)]
        [XmlAttribute("src")]
        public string AssemblyName
        {
            // The type name and assembly name are written as XML attributes so a reader can find
            // and load the concrete constraint type when it deserialises a license.
            get
            {
                // Constraints defined in this assembly write an empty src attribute, which keeps
                // licenses for built-in constraints independent of this assembly's version and
                // strong name.
                if (this.GetType().Assembly == typeof(LicenseConstraint).Assembly)
                {
                    return string.Empty;
                }
                else
                {
                    return this.GetType().Assembly.FullName;
                }
            }
            // The setter does nothing on purpose; XmlSerializer only writes public properties that
            // have a setter, and the value is always computed from the runtime type.
            set { }
        }
    }
}
