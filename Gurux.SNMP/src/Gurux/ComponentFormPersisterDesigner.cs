/*
 * Designer that refuses to attach a component unless the design surface's root component is a
 * Form.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Gurux.Common;

namespace Gurux
{
    internal class ComponentFormPersisterDesigner : ComponentDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            IDesignerHost h = (IDesignerHost)GetService(typeof(IDesignerHost));
            Form f = h.RootComponent as Form;
            // Any non-Form root, such as a UserControl, yields null from the as-cast and aborts
            // initialization.
            if (f == null)
            {
                throw new GXException("A Form host must be a top-level form.", null);
            }
        }
    }
}
