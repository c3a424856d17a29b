/*
 * Shows a LicenseConstraint array in a property grid as a drop-down tree. EditValue checks the
 * context and provider, then BuildAndShowTreeView fetches the editor service, fills the tree with
 * one node per constraint and opens it. Each node shows the constraint's ToString text. The value
 * is only displayed, never changed, so EditValue always returns what it was given.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Fendedex.Common.Licensing
{
	/// <summary>
	/// Summary description for LicenceConstraintViewer.
	/// </summary>
	public class LicenceConstraintViewer : UITypeEditor
	{
		private TreeView _trvMain=null;
		/// <summary>
		/// Set by InitServiceProivider or the ServiceProvider setter; ShowConstraints needs it to
		/// be non-null.
		/// </summary>
		private IWindowsFormsEditorService _editorService=null;	
		public LicenceConstraintViewer()
		{
			_trvMain = new TreeView();
		}


		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		#region Public Properties

		/// <summary>
		///The embedded treeview control
		/// </summary>
		public TreeView Tree
		{
			get	{return _trvMain;}
			set {_trvMain = value;}
		}
		/// <summary>
		///The service provider for the designer.
		/// </summary>
		public IWindowsFormsEditorService ServiceProvider
		{
			get	{return _editorService;}
			set {_editorService = value;}
		}
		#endregion
		/// <summary>
		///Initialise the service provider
		/// </summary>
		public void InitServiceProivider(IServiceProvider provider)
		{
			// GetService returns null when no drop-down editor service is available, and
			// BuildAndShowTreeView checks for that before showing the tree.
			_editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));						
		}

		#region Public Methods

		/// <summary>
		///Show the constraints in a dropdown list control
		/// </summary>
		public void ShowConstraints()
		{
			_editorService.DropDownControl(_trvMain);
		}

		/// <summary>
		///Build the tree view usign an array of constraints from the control.
		/// </summary>
		public void BuildTreeView(LicenseConstraint[] constraints)
		{
			// BeginUpdate and EndUpdate group the clear and the adds into a single repaint. A null
			// array leaves the tree empty.
			_trvMain.BeginUpdate();
			_trvMain.Nodes.Clear();

			//build the list of values to display
			if (constraints != null)
				foreach (LicenseConstraint constraint in constraints)
					_trvMain.Nodes.Add(constraint.ToString());
			_trvMain.EndUpdate();
		}
		/// <summary>
		///Build the tree view usign an array of constraints from the control,
		///shows the treeview to the user.
		/// </summary>
		public void BuildAndShowTreeView(LicenseConstraint[] constraints, IServiceProvider provider)
		{
			InitServiceProivider(provider);
			if (ServiceProvider!=null)
			{
				BuildTreeView(constraints);
				ShowConstraints();
			}
		}


		/// <summary>
		///Overriden version edits the values
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// see if the context, its instance and the provider aren't null
			if (context != null && context.Instance != null && provider != null)
			{
				// The cast throws InvalidCastException if the value is not a LicenseConstraint
				// array. A null value passes the cast and shows an empty tree.
				LicenseConstraint[] constraints = (LicenseConstraint[])value;				
				BuildAndShowTreeView(constraints,provider); 
			}
			// Returning the same object tells the property grid that nothing changed.
			return value;
		}
		#endregion	 
	}
}
