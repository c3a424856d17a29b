using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Reflection;

namespace Fendedex.Common.Licensing
{
	/// <summary>
	/// License provider for Fendedex licenses. Contains the public key from the signing algorithm.
	/// </summary>
	public sealed class FendedexProvider : LicenseProvider
    {
        /// <summary>
        /// Licenses are accepted only if their root element is in this namespace, which serves as
        /// the license format version.
        /// </summary>
        private const string SCHEMAVERSION = "http://schemas.fendedex.com/Common/Licensing/2006/07";

		/// <summary>
		/// Creates the Fendedex licensing provider.
		/// </summary>
		public FendedexProvider ()
		{
		}

        /// <summary>
        /// Check that the license is valid and we can have a license for this object.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance,
            bool allowExceptions)
        {
            Debug.Assert(context != null, "No context proivided!");

            FendedexLicense l = null;

            // With no context or type, null is returned rather than an exception.
            if ((context != null) && (type != null))
            {
                // runtime usage mode
                if (context.UsageMode == LicenseUsageMode.Runtime)
                {
                    // get license key from the .licenses resource if it
                    // was embedded in the assembly at design-time
                    string key = context.GetSavedLicenseKey(type, null);
                    // At run time a key saved in the .licenses resource is tried first; IsKeyValid
                    // throws rather than returning false when the signature or a constraint fails.
                    if ((key != null) && this.IsKeyValid(key, type))
                    {
                        l = new FendedexLicense(this, key);
                    }
                }

                // try to load the proper license file either
                // if the embedded one was busted or we're at design-time

                // if we don't have a valid license from the resource, 
                // try to load the license file relative to the Fendedex 
                // dll assembly
                if ( l == null)
                {
                    string relativeLicFile = string.Empty;

                    FendedexContext slc = context as FendedexContext;

                    if (slc != null)
                    {
                        // A FendedexContext supplies an explicit license file path, which replaces
                        // the search next to the assembly.
                        relativeLicFile = slc.LicensePath;
                    }
                    else
                    {
                        // try to find the .lic file in the same folder as the dll
                        string assemblyFile = null;
                        if (context != null)
                        {
                            ITypeResolutionService typeResSvc =
                                (ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
                            if (typeResSvc != null)
                            {
                                // At design time the type resolution service gives the real
                                // assembly path, which can differ from the loaded module's
                                // location.
                                assemblyFile = typeResSvc.GetPathOfAssembly(type.Assembly.GetName());
                            }
                        }

                        if (assemblyFile == null)
                        {
                            assemblyFile = type.Module.FullyQualifiedName;
                        }

                        string dir = Path.GetDirectoryName(assemblyFile);
                        // The default file is named after the full type name, e.g. "Acme.Grid.lic"
                        // for type Acme.Grid, in the assembly's folder.
                        relativeLicFile = dir + '\\' + type.FullName + ".lic";
                    }

                    if (File.Exists(relativeLicFile))
                    {

                        // FileShare.Read lets other readers open the file while it is read.
                        Stream licStream = new FileStream(relativeLicFile,
                            FileMode.Open, FileAccess.Read, FileShare.Read);
                        StreamReader sr = new StreamReader(licStream);

                        string key = sr.ReadToEnd();

                        sr.Close();

                        if (this.IsKeyValid(key, type))
                        {
                            l = new FendedexLicense(this, key);
                        }
                    }
                    else
                    {
                        // A missing file always throws, even when the caller passed
                        // allowExceptions as false.
                        throw new InvalidLicenseException("No license file found. Expecting " + relativeLicFile);
                    }

                    // A validated key is written back so the next runtime check can take it from
                    // the .licenses resource without the file.
                    if (l != null)
                    {
                        // save the new license key in the .licenses resource
                        // at either run-time or design-time
                        context.SetSavedLicenseKey(type, l.LicenseKey);
                    }
                } // if
            }
            return l;
        }

		/// <summary>
		/// Determines whether the specified licence key is valid for the component referenced in the constructor. 
		/// </summary>
		/// <param name="key">License key</param>
		public bool IsKeyValid(string key, Type type)
		{
			// Null or empty keys return false without checking; every other failure below throws.
			if ((key == null) || (key.Length == 0))
			{
				return false;
			}
			
			// Read the public key and determine the signature validation
			if ( VerifyLicenceKey(key, type)  == false)
            {
                // The signature is checked before the license is parsed, so constraint data is
                // never read from an unsigned or altered key.
                throw new InvalidLicenseException(type, 
                    null, LicenseHelper.GetResourceString ("IDS_3"));   
            }

            // All licences are based on XML as the underlying
            // serialisation form, so we can instance an object
			// which allows access to the variables. But a perfectly
			// valid licence generated by a company might still
			// spark up an object with garbled load parameters so
			// double-check.

			FendedexLicense l = new FendedexLicense (this, key);
            
            LicenseException exception;
            
            try
            {
                if (!VerifyLicenseDetails(type, l, out exception))
                { 
                    // The details of this license are incorrect, so throw the proper exception
                    throw exception;
                }
            }
            finally
            {
                // The temporary license is only used for checking and is disposed whether or not a
                // constraint fails.
                if ( l != null )
                    l.Dispose();
            }
			return true;
		}

        /// <summary>
        /// Given a type and a set of license detaisl, validate that the license details
        /// are all valid for a set of licence constraints.
        /// </summary>
        /// <returns>False if the licence constraints are borked, an appropriate exception is returned in the out param</returns>
		private static bool VerifyLicenseDetails(Type type, FendedexLicense license, out LicenseException exception)
        {
            exception = null;
            // Constraints are checked in license order and the first failing one decides the
            // exception.
            foreach (LicenseConstraint c in license.Constraints)
			{
                if (!c.IsValid(type))
                {
                    exception = c.Exception(type);
                    return false;
                }    
			}
            return true;
        }

		/// <summary>
		/// Verifies the signature of the license key
		/// </summary>
		/// <param name="licenceKey">The license key XML used to construct this license instance</param>
		/// <returns>True if valid</returns>
		private static bool VerifyLicenceKey(string licenceKey, Type type)
		{
			XmlDocument doc = new XmlDocument ();
			// With no XmlResolver, external entities and DTDs in the key are not fetched.
			doc.XmlResolver = null;
			
            doc.PreserveWhitespace = false;
			doc.LoadXml(licenceKey);

			// Check that the version of the licence is current
			string schemaVersion = doc.DocumentElement.NamespaceURI;
			
			// Compared without regard to case, so a namespace differing only in letter case is
			// also accepted.
			if (!schemaVersion.Equals(SCHEMAVERSION, StringComparison.InvariantCultureIgnoreCase))
				return false;
			
			// check the XML elements
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
			nsmgr.AddNamespace ("dsig", "http://www.w3.org/2000/09/xmldsig#");

			// The first Signature element anywhere in the document is used.
			XmlElement sig = (XmlElement) doc.SelectSingleNode("//dsig:Signature", nsmgr);

            if (sig == null)
            {
                throw new InvalidLicenseException(type, null, LicenseHelper.GetResourceString("IDS_4"));
            }

            // Verify the security key in the public key resource object

			SignedXml signedXml = new SignedXml(doc);
			signedXml.LoadXml(sig);

			RSA key = GetKey();

            // Returns false for a bad signature; a missing signature element throws instead.
            return signedXml.CheckSignature(key);
		}

		private static RSA GetKey()
		{
			// Obtain the public key from the resource
            XmlDocument doc = new XmlDocument();
			Assembly asm = Assembly.GetExecutingAssembly();
            // The public key is read from an embedded resource, so changing the signing key pair
            // means rebuilding this assembly.
            doc.Load(asm.GetManifestResourceStream("Fendedex.Common.Licensing.publickey.xml"));
            string xmlPublicKeyStuff = doc.OuterXml;

			CspParameters csp = new CspParameters ();
			// The machine key store lets the provider be created under accounts that have no user
			// profile, such as services.
			csp.Flags = CspProviderFlags.UseMachineKeyStore;
			RSA decKey = new RSACryptoServiceProvider(csp);
			decKey.FromXmlString(xmlPublicKeyStuff);

			return decKey;
		}

        /// <summary>
        /// Gets the license schema version that validated this license.
        /// </summary>
        public string LicenseVersion
        {
            get { return FendedexProvider.SCHEMAVERSION; }
        }
        
    }
    
}    
