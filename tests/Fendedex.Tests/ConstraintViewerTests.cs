/*
 * Checks that LicenceConstraintViewer drops down a tree of the constraints only when an editor
 * service is available. The test class serves as its own type-descriptor context, service provider
 * and editor service. DropDownControl records the control it is given instead of displaying it.
 * With a null provider the value must come back unchanged and nothing must be shown. With this
 * class as provider, a TreeView must appear with one node per constraint, labelled by that
 * constraint's ToString.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Fendedex.Common.Licensing;
using Fendedex.Common.Licensing.Constraints;
using Xunit;

namespace Fendedex.Tests
{
    public class ConstraintViewerTests : ITypeDescriptorContext, IWindowsFormsEditorService
    {
        private Control _shown;

        [Fact]
        public void EditValueDropsDownATreeOfTheConstraintsOnlyWithAnEditorService()
        {
            LicenseConstraint[] constraints = { new MachineNameConstraint(), new TimeLimitedConstraint() };
            LicenceConstraintViewer viewer = new LicenceConstraintViewer();

            Assert.Same(constraints, viewer.EditValue(this, null, constraints));
            Assert.Null(_shown);

            Assert.Same(constraints, viewer.EditValue(this, this, constraints));
            TreeView tree = Assert.IsType<TreeView>(_shown);
            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal(constraints[1].ToString(), tree.Nodes[1].Text);
        }

        object ITypeDescriptorContext.Instance { get { return this; } }
        IContainer ITypeDescriptorContext.Container { get { return null; } }
        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor { get { return null; } }
        void ITypeDescriptorContext.OnComponentChanged() { }
        bool ITypeDescriptorContext.OnComponentChanging() { return true; }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Only the editor service is offered, so the viewer receives this class through the
            // provider.
            return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
        }

        void IWindowsFormsEditorService.CloseDropDown() { }
        void IWindowsFormsEditorService.DropDownControl(Control control) { _shown = control; }
        DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog) { return DialogResult.None; }
    }
}
