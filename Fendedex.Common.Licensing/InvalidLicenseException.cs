using System;
using System.ComponentModel;

namespace Fendedex.Common.Licensing
{
    /// <summary>
    /// Exception thrown when the wrong license key is being used - key is invalid or key does not exist
    /// </summary>
    [Serializable]
    public sealed class InvalidLicenseException : LicenseException 
    {
        /// <summary>
        /// Constructs the exception with the message only.
        /// </summary>
        /// <param name="message">The English description of the mismatch</param>
        public InvalidLicenseException(string message)
            : this(null, null, message)
        {

        }
        /// <summary>
        /// Constructs the exception with the type that wa slicensed,
        /// the instance of the type, and the message.
        /// </summary>
        /// <param name="type">The type being licensed</param>
        /// <param name="instance">The instance of the type being licensed</param>
        /// <param name="message">The English description of the mismatch</param>
        public InvalidLicenseException(Type type, object instance, string message): 
            base(type, instance, message)
        {

        }

        /// <summary>
        /// The private serialisation constructor lets the sealed exception be rebuilt when it
        /// crosses an application domain boundary.
        /// </summary>
        private InvalidLicenseException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
 
        }
    }
}
