using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace Fendedex.Common.Licensing.Examples
{
	/// <summary>
	/// A component licensed through the Fendedex provider.
	/// </summary>
	[LicenseProvider(typeof(FendedexProvider))]
	class LicensedComponent
	{
	}

	/// <summary>
	/// The library's example: validates a license file, prints its details and shows its
	/// constraints in a property grid. Usage: LicenseStatus.exe &lt;license file&gt;
	/// </summary>
	class LicenseStatus
	{
		private LicenseConstraint[] _constraints;

		/// <summary>
		/// The constraints of the license, shown by the constraint viewer's drop-down.
		/// </summary>
		[Editor(typeof(LicenceConstraintViewer), typeof(UITypeEditor))]
		public LicenseConstraint[] Constraints
		{
			get { return _constraints; }
			set { _constraints = value; }
		}

		[STAThread]
		static void Main(string[] args)
		{
			LicenseManager.CurrentContext = new FendedexContext(args[0]);
			try
			{
				LicenseManager.Validate(typeof(LicensedComponent));
				Console.WriteLine("The license is valid");
			}
			catch (LicenseException ex)
			{
				Console.WriteLine("The license is not valid: " + ex.Message);
			}

			FendedexLicense license = new FendedexLicense(new FendedexProvider(), File.ReadAllText(args[0]));
			foreach (LicenseDetail detail in new LicenseView(license).GetLicenseDetails())
				Console.WriteLine(detail.Name + ": " + detail.Details);

			LicenseStatus status = new LicenseStatus();
			status.Constraints = new LicenseConstraint[license.Constraints.Count];
			license.Constraints.CopyTo(status.Constraints, 0);

			Form form = new Form();
			form.Text = "License status";
			PropertyGrid grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			grid.SelectedObject = status;
			form.Controls.Add(grid);
			Application.Run(form);
		}
	}
}
