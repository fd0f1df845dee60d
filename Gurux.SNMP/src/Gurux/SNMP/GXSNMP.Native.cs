using System;
using System.ComponentModel;
using System.Windows.Forms;
using Gurux.Common;

namespace Gurux.SNMP
{
    /// <summary>
    /// The native half of the SNMP component: the session in the engine and its events.
    /// </summary>
    public sealed partial class GXSNMP : Gurux.SNMP.GuruxSNMPLib.IGXSNMPEvents
    {
        /// <summary>
        /// Holder for the native session; null means the component has been disposed.
        /// </summary>
        private unsafe SnmpHolder* m_base;
        private unsafe EventSink* m_sink;
        private MediaInfoProvider m_media;
        private ReceivedEventHandler m_OnReceived;
        private ErrorEventHandler m_OnError;
        private MediaStateChangeEventHandler m_OnMediaStateChange;

        /// <summary>
        /// Constructor.
        /// </summary>
        public unsafe GXSNMP()
        {
            m_base = (SnmpHolder*)NativeMethods.AllocHolder(ATL.SnmpPtr.CoCreateInstance());
            m_media = new MediaInfoProvider(this);
        }

        /// <summary>
        /// Host name or IP address of the target.
        /// </summary>
        [Description("Host name or IP address of the target.")]
        public unsafe string HostName
        {
            get
            {
                return GetBase()->HostName;
            }
            set
            {
                GetBase()->HostName = value;
            }
        }

        /// <summary>
        /// UDP port of the target.
        /// </summary>
        [Description("UDP port of the target.")]
        public unsafe int SNMPPort
        {
            get
            {
                return GetBase()->Port;
            }
            set
            {
                GetBase()->Port = value;
            }
        }

        /// <summary>
        /// Opens the connection to the target.
        /// </summary>
        public unsafe void Open()
        {
            GetBase()->Open();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public unsafe void Close()
        {
            GetBase()->Close();
        }

        /// <summary>
        /// Sends a packet and waits for its reply, which replaces the packet's command, error and items.
        /// </summary>
        /// <param name="receiver">Reserved for future use.</param>
        /// <param name="waitTime">How long to wait for the reply, in milliseconds.</param>
        /// <returns>False when no reply came.</returns>
        public unsafe bool SendSync(GXSNMPPacket packet, object receiver, int waitTime)
        {
            return GetBase()->SendSync(packet.GetBase(), waitTime);
        }

        /// <summary>
        /// Shows the component's name and version.
        /// </summary>
        public void AboutBox()
        {
            MessageBox.Show("GXSNMP " + GetType().Assembly.GetName().Version, "About");
        }

        /// <summary>
        /// Shows the component's properties; Cancel puts back the settings it had.
        /// </summary>
        /// <param name="parent">Owner window, or its handle.</param>
        /// <returns>True if user accepts new settings and false if user cancels the dialog.</returns>
        public bool Properties(object parent)
        {
            string settings = m_media.GetSettings();
            using (Form dlg = new Form())
            {
                PropertyGrid grid = new PropertyGrid();
                grid.Dock = DockStyle.Fill;
                grid.SelectedObject = this;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Dock = DockStyle.Bottom;
                dlg.Controls.AddRange(new Control[] { grid, ok, cancel });
                dlg.Text = "Properties";
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                IWin32Window owner = parent is IntPtr ? Control.FromHandle((IntPtr)parent) : parent as IWin32Window;
                if (dlg.ShowDialog(owner) == DialogResult.OK)
                {
                    m_media.Dirty = true;
                    return true;
                }
                m_media.SetSettings(settings);
                return false;
            }
        }

        /// <summary>
        /// Counts one event handler, and connects the sink to the engine on the first.
        /// </summary>
        private unsafe void InitSink()
        {
            Gurux.SNMP.GuruxSNMPLib.IGXSNMP2* p = GetBase();
            if (m_sink == null)
            {
                m_sink = NativeMethods.CreateEventSink();
                ATL.UnknownPtr* slot = (ATL.UnknownPtr*)((IntPtr)m_base + 20);
                NativeMethods.ResetPointer(slot, IUnknown.AddRef(this));
                p->Advise((int*)slot);
            }
            ++m_sink->Count;
        }

        private unsafe void __dtor()
        {
            NativeMethods.FreeHolder(m_base);
            m_base = null;
        }

        #region IGXSNMPEvents Members

        void Gurux.SNMP.GuruxSNMPLib.IGXSNMPEvents.OnReceived(int packet, string senderInfo)
        {
            GXSNMPPacket p = new GXSNMPPacket(packet);
            m_OnReceived?.Invoke(this, p, senderInfo);
        }

        void Gurux.SNMP.GuruxSNMPLib.IGXSNMPEvents.OnError(string errorInfo)
        {
            m_OnError?.Invoke(this, errorInfo);
        }

        void Gurux.SNMP.GuruxSNMPLib.IGXSNMPEvents.OnMediaStateChange(MediaState state)
        {
            m_OnMediaStateChange?.Invoke(this, state);
        }

        #endregion

        #region MEDIA

        void IGXMedia2.Copy(object value)
        {
            MediaCopy(value);
        }

        void IGXMedia2.LoadSettings(string regPath, bool localMachine)
        {
            MediaLoadSettings(regPath, localMachine);
        }

        string IGXMedia2.Name
        {
            get
            {
                return GetMediaName();
            }
        }

        void IGXMedia2.OpenMedia()
        {
            MediaOpenMedia();
        }

        bool IGXMedia2.Properties(IntPtr parentWindow)
        {
            return MediaProperties(parentWindow);
        }

        void IGXMedia2.SaveSettings(string regPath, bool localMachine)
        {
            MediaSaveSettings(regPath, localMachine);
        }

        void IGXMedia2.Send(ref object data, string receiver)
        {
            MediaSend(ref data, receiver);
        }

        string IGXMedia2.MediaTypeAsString
        {
            get
            {
                return GetMediaTypeAsString();
            }
        }

        bool IGXMedia2.IsOpen
        {
            get
            {
                return IsMediaOpen();
            }
        }

        #endregion
    }
}
