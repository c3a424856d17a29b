using System;
using System.IO;
using Fendedex.Common.Licensing;
using Fendedex.Common.Activation.Client.ActivationServiceProxy;

namespace Fendedex.Common.Activation.Client
{
	/// <summary>
	/// Sends an activation request for a serial number and this machine's hardware to the
	/// activation service, and saves the license it returns.
	/// </summary>
	class LicenseActivator
	{
		/// <summary>
		/// Returns true when the service issued a license, which is then written to licenseLocation.
		/// A null activationUrl leaves the proxy's own address.
		/// </summary>
		public static bool Activate(Guid serialNumber, Uri activationUrl, string licenseLocation)
		{
			MonthlyActivationRequest request = new MonthlyActivationRequest();
			request.SerialNumber = serialNumber;
			// HardwareConstraint decrypts exactly this form of the identifier.
			request.HardwareId = HardwareIdentifier.SerialiseAndEncrypt(new HardwareIdentifier());

			ActivationService service = new ActivationService();
			if (activationUrl != null)
				service.Url = activationUrl.ToString();

			ActivationResponse response = service.ActivateLicense(request);
			if (response == null || string.IsNullOrEmpty(response.License))
				return false;

			File.WriteAllText(licenseLocation, response.License);
			return true;
		}
	}
}
