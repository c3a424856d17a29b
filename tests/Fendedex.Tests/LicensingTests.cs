/*
 * Exercises FendedexProvider and FendedexLicense, both directly and through LicenseManager, using
 * licence XML built in the test. Licence wraps a body in a License element with the given
 * namespace and a fixed LicensedTo name. SignedWithOwnKey signs a document with a freshly
 * generated RSA key, so its signature is well formed but made with a key the provider does not
 * accept. Refusal validates LicensedComponent under a chosen licence context and returns the
 * InvalidLicenseException message. RefusalOf first writes the licence to a temporary file and
 * points a FendedexContext at it. The tests cover refusal messages, parsing of fields and
 * constraints, and the order of LicenseView details.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Fendedex.Common.Licensing;
using Fendedex.Common.Licensing.Constraints;
using Xunit;

namespace Fendedex.Tests
{
    /// <summary>
    /// This attribute makes LicenseManager.Validate use FendedexProvider for this type.
    /// </summary>
    [LicenseProvider(typeof(FendedexProvider))]
    public class LicensedComponent
    {
    }

    public class LicensingTests
    {
        private const string Schema = "http://schemas.fendedex.com/Common/Licensing/2006/07";

        private static string Licence(string ns, string body)
        {
            return "<License xmlns=\"" + ns + "\"><LicensedTo>Jane Example</LicensedTo>" + body + "</License>";
        }

        private static string SignedWithOwnKey(string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(key);
            SignedXml signed = new SignedXml(doc);
            signed.SigningKey = new RSACryptoServiceProvider(1024);
            // The empty URI references the whole document. The enveloped transform leaves the
            // Signature element out of the digest, which is needed because that element is
            // appended to the signed document afterwards.
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            return doc.OuterXml;
        }

        private static string Refusal(LicenseContext context)
        {
            // CurrentContext is process-wide, so it is restored in finally to keep other tests on
            // the previous context.
            LicenseContext saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = context;
            try
            {
                return Assert.Throws<InvalidLicenseException>(
                    delegate { LicenseManager.Validate(typeof(LicensedComponent)); }).Message;
            }
            finally
            {
                LicenseManager.CurrentContext = saved;
            }
        }

        private static string RefusalOf(string key)
        {
            // GetTempFileName creates an empty file, which is overwritten here and deleted in
            // finally.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, key);
                return Refusal(new FendedexContext(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LicenceWithoutSerialNumberIsRefusedWithResourceText()
        {
            InvalidLicenseException e = Assert.Throws<InvalidLicenseException>(
                delegate { new FendedexLicense(new FendedexProvider(), Licence(Schema, "")); });
            Assert.Equal("The key is either for a different product than {0}, or the format of the key is invalid. Check your license file.", e.Message);
        }

        [Fact]
        public void ValidationRefusesEveryLicenceThatIsNotSignedByTheVendor()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
            Assert.Equal("No license file found. Expecting " + missing, Refusal(new FendedexContext(missing)));

            string unsigned = Licence(Schema, "<SerialNumber>1</SerialNumber>");
            // Traced: an unsigned licence is reported as having no signature, and one signed with
            // another key as tampered. A licence in another namespace is also reported as
            // tampered, even though it carries no signature at all.
            Assert.Equal("The license signature does not exist", RefusalOf(unsigned));
            Assert.Equal("The license is not valid and may have been tampered with.", RefusalOf(SignedWithOwnKey(unsigned)));
            Assert.Equal("The license is not valid and may have been tampered with.", RefusalOf(Licence("urn:other", "<SerialNumber>1</SerialNumber>")));

            // With no FendedexContext the file is <assembly folder>\<type full name>.lic.
            string beside = Path.Combine(Path.GetDirectoryName(typeof(LicensedComponent).Module.FullyQualifiedName),
                typeof(LicensedComponent).FullName + ".lic");
            // The file is removed in finally so a later run does not pick it up beside the
            // assembly.
            File.WriteAllText(beside, unsigned);
            try
            {
                Assert.Equal("The license signature does not exist", Refusal(new LicenseContext()));
            }
            finally
            {
                File.Delete(beside);
            }

            // A null or empty key is never valid.
            Assert.False(new FendedexProvider().IsKeyValid(null, typeof(LicensedComponent)));
            Assert.False(new FendedexProvider().IsKeyValid("", typeof(LicensedComponent)));
        }

        [Fact]
        public void LicenceIsReadWithItsConstraints()
        {
            // Each Constraint element names its type in the name attribute. The src attribute may
            // be present or absent.
            FendedexLicense licence = new FendedexLicense(new FendedexProvider(), Licence(Schema,
                "<SerialNumber>42</SerialNumber><CompanyName>Example Ltd</CompanyName><Trial>true</Trial>" +
                "<Constraint name=\"Fendedex.Common.Licensing.Constraints.MachineNameConstraint\"><MachineName>pc1</MachineName></Constraint>" +
                "<Constraint name=\"Fendedex.Common.Licensing.Constraints.LocaleConstraint\" src=\"Fendedex.Common.Licensing\"><LocaleName>en-GB</LocaleName></Constraint>"));
            Assert.Equal("Jane Example", licence.LicensedTo);
            Assert.Equal("42", licence.SerialNumber);
            Assert.Equal("Example Ltd", licence.CompanyName);
            Assert.True(licence.IsTrial);
            Assert.Equal(2, licence.Constraints.Count);
            // Constraints keep the order of their elements in the licence.
            Assert.Equal("pc1", ((MachineNameConstraint)licence.Constraints[0]).MachineName);
            Assert.Equal("en-GB", ((LocaleConstraint)licence.Constraints[1]).LocaleName);

            // Both an unknown type name and a type that is not a constraint are refused with the
            // same message.
            foreach (string name in new string[] { "Fendedex.Common.Licensing.NoSuchConstraint", "Fendedex.Common.Licensing.LicenseView" })
            {
                InvalidLicenseException e = Assert.Throws<InvalidLicenseException>(delegate
                {
                    new FendedexLicense(new FendedexProvider(), Licence(Schema,
                        "<SerialNumber>42</SerialNumber><Constraint name=\"" + name + "\" />"));
                });
                Assert.Equal("The license file contains invalid constraint definitions.", e.Message);
            }
        }

        [Fact]
        public void LicenseViewListsInformationThenConstraints()
        {
            FendedexLicense licence = new FendedexLicense(new FendedexProvider(), Licence(Schema,
                "<SerialNumber>42</SerialNumber><CompanyName>Example Ltd</CompanyName>" +
                "<Constraint name=\"Fendedex.Common.Licensing.Constraints.MachineNameConstraint\"><MachineName>pc1</MachineName></Constraint>"));
            LicenseDetail[] details = new LicenseView(licence).GetLicenseDetails().ToArray();
            // Name and details alternate, so these ten strings describe five details. With no
            // Trial element the edition shown is "Standard Edition".
            string[] expected = { "Licensed To", "Jane Example", "Serial Number", "42", "Company Name", "Example Ltd",
                "Edition", "Standard Edition", "Machine Name Constraint", "Restricted for use with a machine named pc1" };
            Assert.Equal(expected.Length / 2, details.Length);
            for (int i = 0; i < details.Length; i++)
            {
                Assert.Equal(expected[2 * i], details[i].Name);
                Assert.Equal(expected[2 * i + 1], details[i].Details);
                // The first four details are licence information, and every later one comes from a
                // constraint.
                Assert.Equal(i < 4 ? LicenseDetailType.Information : LicenseDetailType.Constraint, details[i].DetailType);
            }
        }
    }
}
