/*
 * Gives a designed component three design-time verbs on top of the Form-root check inherited from
 * ComponentFormPersisterDesigner. The constructor builds the verbs once and Verbs hands them to
 * the host. About and Properties reach the component through reflection by method name, and every
 * handler shows failures in a message box rather than throwing.
 */
using System;
using System.ComponentModel.Design;
using Gurux.Common;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

namespace Gurux
{
    [Serializable()]
    internal class GXDesigner : ComponentFormPersisterDesigner
    {
        [NonSerialized()]
        DesignerVerbCollection dvc;

        public GXDesigner()
        {
            // The flag records whether all verbs were added; if any step throws, the finally block
            // disposes the base designer before the exception leaves the constructor.
            bool succeeded = false;
            try
            {
                dvc = new DesignerVerbCollection();
                dvc.Add(new DesignerVerb("About...", new EventHandler(ShowAbout)));
                dvc.Add(new DesignerVerb("Properties...", new EventHandler(ShowProperties)));
                dvc.Add(new DesignerVerb("Check for updates...", new EventHandler(CheckForUpdates)));
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    base.Dispose(true);
                }
            }
        }
        public override DesignerVerbCollection Verbs
        {
            get
            {
                return dvc;
            }
        }
        public void ShowAbout(object sender, EventArgs e)
        {
            if (Component != null)
            {
                try
                {
                    // Late-bound call to a public AboutBox method taking no arguments; a component
                    // without one raises an exception that the catch below turns into a message.
                    Component.GetType().InvokeMember("AboutBox", BindingFlags.InvokeMethod, System.Type.DefaultBinder, Component, null, Thread.CurrentThread.CurrentCulture);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void ShowProperties(object sender, EventArgs e)
        {
            if (Component != null)
            {
                try
                {
                    // Properties receives the parent component as its single argument.
                    Component.GetType().InvokeMember("Properties", BindingFlags.InvokeMethod, System.Type.DefaultBinder, Component, new object[] { this.ParentComponent }, Thread.CurrentThread.CurrentCulture);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void CheckForUpdates(object sender, EventArgs e)
        {
            if (Component != null)
            {
                try
                {
                    GXAutoUpdate update = new GXAutoUpdate();
                    update.CheckUpdates(IntPtr.Zero);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
