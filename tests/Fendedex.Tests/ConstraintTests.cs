/*
 * Checks each licence constraint kind against the machine running the tests. Kinds yields one row
 * per kind: a constraint built from this machine's own values, one that cannot match, and the
 * exception type the failing one must give. The assembly attribute sets a product version of 2.3
 * for the licensed type, which ProductConstraint compares against. ChangedIdentifier alters the
 * first few parts of a hardware identifier, so the tests can measure how many differences the
 * hardware check counts and tolerates. Further tests pin down product version bounds,
 * case-sensitive locale matching, and how HardwareIdentifier reads this machine and survives
 * encryption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using Fendedex.Common.Licensing;
using Fendedex.Common.Licensing.Constraints;
using Xunit;

[assembly: ProductVersion(2, 3)]

namespace Fendedex.Tests
{
    public class ConstraintTests
    {
        // This assembly's product is its name (the SDK's default) and its version 2.3.
        private static readonly Type Licensed = typeof(ConstraintTests);

        /// <summary>
        /// Each named property is read by reflection and has "-changed" appended. With parts = 3,
        /// ComputerModel, OSVersionNo and SerialNumber differ and SystemDevice is untouched. A null
        /// part becomes just "-changed". A count above 4 runs past the names array and throws.
        /// </summary>
        private static HardwareIdentifier ChangedIdentifier(int parts)
        {
            HardwareIdentifier id = new HardwareIdentifier();
            string[] names = { "ComputerModel", "OSVersionNo", "SerialNumber", "SystemDevice" };
            for (int i = 0; i < parts; i++)
            {
                PropertyInfo p = typeof(HardwareIdentifier).GetProperty(names[i]);
                p.SetValue(id, p.GetValue(id, null) + "-changed", null);
            }
            return id;
        }

        /// <summary>
        /// MemberData feeds each row to the theory below as passing constraint, failing constraint
        /// and exception type.
        /// </summary>
        public static IEnumerable<object[]> Kinds()
        {
            DomainConstraint domain = new DomainConstraint();
            domain.DomainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            DomainConstraint otherDomain = new DomainConstraint();
            otherDomain.DomainName = "other.example";
            yield return new object[] { domain, otherDomain, typeof(InvalidDomainException) };

            HardwareConstraint hardware = new HardwareConstraint();
            hardware.HardwareId = HardwareIdentifier.SerialiseAndEncrypt(new HardwareIdentifier());
            HardwareConstraint otherHardware = new HardwareConstraint();
            // All four parts are changed here. The round-trip test later shows three changed parts
            // still pass.
            otherHardware.HardwareId = HardwareIdentifier.SerialiseAndEncrypt(ChangedIdentifier(4));
            yield return new object[] { hardware, otherHardware, typeof(InvalidHardwareException) };

            IPAddressConstraint ip = new IPAddressConstraint();
            ip.IPAddress = "127.0.0.1";
            IPAddressConstraint otherIp = new IPAddressConstraint();
            // This address lies in a range reserved for documentation, so no interface on the
            // machine carries it.
            otherIp.IPAddress = "203.0.113.77";
            yield return new object[] { ip, otherIp, typeof(InvalidIPAddressException) };

            LanguageConstraint language = new LanguageConstraint();
            language.OperatingSystemLanguage = CultureInfo.InstalledUICulture.LCID;
            LanguageConstraint otherLanguage = new LanguageConstraint();
            // Adding one gives a language id that differs from the installed UI culture.
            otherLanguage.OperatingSystemLanguage = CultureInfo.InstalledUICulture.LCID + 1;
            yield return new object[] { language, otherLanguage, typeof(InvalidLanguageException) };

            LocaleConstraint locale = new LocaleConstraint();
            locale.LocaleName = CultureInfo.CurrentCulture.Name;
            LocaleConstraint otherLocale = new LocaleConstraint();
            otherLocale.LocaleName = "xx-XX";
            yield return new object[] { locale, otherLocale, typeof(InvalidLocaleException) };

            MachineNameConstraint machine = new MachineNameConstraint();
            machine.MachineName = Environment.MachineName;
            MachineNameConstraint otherMachine = new MachineNameConstraint();
            otherMachine.MachineName = "not-" + Environment.MachineName;
            yield return new object[] { machine, otherMachine, typeof(InvalidMachineNameException) };

            // The name matches this assembly's product and version 2.3. "Other Product" names a
            // different product.
            yield return new object[] { Product("Fendedex.Tests", 2, 3), Product("Other Product", 0, 0), typeof(InvalidProductException) };

            TimeLimitedConstraint time = new TimeLimitedConstraint();
            // A whole day either side keeps both constraints on their side of the expiry date for
            // the length of the run.
            time.ExpiryDate = DateTime.Now.AddDays(1);
            TimeLimitedConstraint expired = new TimeLimitedConstraint();
            expired.ExpiryDate = DateTime.Now.AddDays(-1);
            yield return new object[] { time, expired, typeof(LicenseExpiredException) };
        }

        private static ProductConstraint Product(string name, int major, int minor)
        {
            ProductConstraint product = new ProductConstraint();
            product.ProductName = name;
            product.MajorVersionNumber = major;
            product.MinorVersionNumber = minor;
            return product;
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void ConstraintPassesOnThisMachineAndFailsWithItsException(LicenseConstraint passing, LicenseConstraint failing, Type exceptionType)
        {
            Assert.True(passing.IsValid(Licensed));
            Assert.False(failing.IsValid(Licensed));
            LicenseException e = failing.Exception(Licensed);
            Assert.IsType(exceptionType, e);
            // The exception's message must be the constraint's ErrorDescription, and the exception
            // must carry the type being licensed.
            Assert.Equal(failing.ErrorDescription, e.Message);
            Assert.Equal(Licensed, e.LicensedType);
        }

        [Fact]
        public void ProductVersionIsAnUpperBoundReadFromTheLicensedAssembly()
        {
            // Traced against version 2.3: 2.4 and 3.0 pass and 2.2 and 1.9 fail, so the licence
            // version is an upper bound. A lower-case name still matches. An empty name matches
            // any product, and version 0.0 passes here. That 0.0 licence still fails for
            // LicenseView, whose assembly is a different product.
            Assert.True(Product("fendedex.tests", 2, 4).IsValid(Licensed));
            Assert.False(Product("Fendedex.Tests", 2, 2).IsValid(Licensed));
            Assert.True(Product("Fendedex.Tests", 3, 0).IsValid(Licensed));
            Assert.False(Product("Fendedex.Tests", 1, 9).IsValid(Licensed));
            Assert.True(Product("", 2, 3).IsValid(Licensed));
            Assert.True(Product("Fendedex.Tests", 0, 0).IsValid(Licensed));
            Assert.False(Product("Fendedex.Tests", 0, 0).IsValid(typeof(LicenseView)));
        }

        [Fact]
        public void LocaleMatchIsCaseSensitive()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // CurrentCulture is changed for this thread only and restored in finally, so other
            // tests keep their culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                LocaleConstraint locale = new LocaleConstraint();
                locale.LocaleName = "en-GB";
                Assert.True(locale.IsValid(Licensed));
                locale.LocaleName = "en-gb";
                Assert.False(locale.IsValid(Licensed));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void HardwareIdentifierReadsThisMachineAndRoundTrips()
        {
            HardwareIdentifier id = new HardwareIdentifier();
            Assert.Equal("Unix", id.Platform);
            string firstMac = null;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // This picks the first non-loopback interface that has an IP address. BitConverter
                // writes upper-case hex joined by dashes, turned into colons. If no interface
                // qualifies, firstMac stays null and id.MACAddress must be null as well.
                if (firstMac == null && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    nic.GetIPProperties().UnicastAddresses.Count > 0)
                    firstMac = BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':');
            }
            Assert.Equal(firstMac, id.MACAddress);

            // Encrypting and decrypting must keep every part, so the copy shows zero differences
            // from a fresh read of the machine.
            HardwareIdentifier copy = HardwareIdentifier.DecryptAndDeserialise(HardwareIdentifier.SerialiseAndEncrypt(id));
            Assert.Equal(0, copy.GetDifferenceCount(new HardwareIdentifier()));
            Assert.Equal(3, ChangedIdentifier(3).GetDifferenceCount(copy));

            // Three changed parts still pass; a hashed MAC of this machine passes as well.
            HardwareConstraint hardware = new HardwareConstraint();
            hardware.HardwareId = HardwareIdentifier.SerialiseAndEncrypt(ChangedIdentifier(3));
            Assert.True(hardware.IsValid(Licensed));
            // A licence may also hold the hashed MAC address of this machine instead of a full
            // encrypted identifier.
            hardware.HardwareId = LicenseHelper.HashString(firstMac);
            Assert.True(hardware.IsValid(Licensed));
        }
    }
}
