using System;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Gurux.Common;
using Gurux.SNMP;
using Microsoft.Win32;

/// <summary>
/// The methods of the media face, which work through the component.
/// </summary>
internal partial class MediaInfoProvider
{
    private readonly GXSNMP m_component;
    private object m_replyData;

    /// <summary>
    /// Opens the component.
    /// </summary>
    public virtual void OpenMedia()
    {
        m_component.Open();
    }

    /// <summary>
    /// Closes the component.
    /// </summary>
    public virtual void Close()
    {
        m_component.Close();
    }

    /// <summary>
    /// Gives the host name and port as XML elements.
    /// </summary>
    public virtual string GetSettings()
    {
        return "<HostName>" + SecurityElement.Escape(m_component.HostName) + "</HostName><SNMPPort>" + m_component.SNMPPort + "</SNMPPort>";
    }

    /// <summary>
    /// Reads the settings that GetSettings gives.
    /// </summary>
    public virtual void SetSettings(string value)
    {
        XElement settings = XElement.Parse("<Settings>" + value + "</Settings>");
        m_component.HostName = (string)settings.Element("HostName");
        m_component.SNMPPort = (int)settings.Element("SNMPPort");
    }

    /// <summary>
    /// Takes the settings of another media.
    /// </summary>
    public virtual void Copy(object value)
    {
        SetSettings(((IGXMedia2)value).GetSettings());
    }

    /// <summary>
    /// Saves the settings under regPath.
    /// </summary>
    public virtual void SaveSettings(string regPath, bool localMachine)
    {
        using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(regPath))
        {
            key.SetValue("Settings", GetSettings());
        }
    }

    /// <summary>
    /// Loads the settings that SaveSettings saved under regPath.
    /// </summary>
    public virtual void LoadSettings(string regPath, bool localMachine)
    {
        using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(regPath))
        {
            SetSettings((string)key.GetValue("Settings"));
        }
    }

    /// <summary>
    /// Shows the component's Properties dialog.
    /// </summary>
    public virtual bool Properties(IntPtr parentWindow)
    {
        return m_component.Properties(parentWindow);
    }

    /// <summary>
    /// Sends a packet without waiting; its reply comes through OnReceived.
    /// </summary>
    public virtual unsafe void Send(ref object data, string receiver)
    {
        m_component.GetBase()->Send(((GXSNMPPacket)data).GetBase());
    }

    /// <summary>
    /// Sends a packet and hands it back, holding the reply, in replyData.
    /// </summary>
    public virtual bool SendSync(object data, VariantType dataType, object receiver, object replyTerminator, int replyByteCnt,
        int waitTime, bool copyAllData, VariantType replyDataType, ref object replyData)
    {
        if (!m_component.SendSync((GXSNMPPacket)data, receiver, waitTime))
        {
            return false;
        }
        replyData = m_replyData = data;
        return true;
    }

    /// <summary>
    /// Gives the last reply of SendSync.
    /// </summary>
    public virtual object GetReplyData(VariantType replyDataType)
    {
        return m_replyData;
    }

    /// <summary>
    /// Waits up to waitTime for the next packet that the component receives.
    /// </summary>
    public virtual bool WaitMoreReplyData(object replyTerminator, int replyByteCnt, int waitTime, bool copyAllData,
        VariantType type, ref object data)
    {
        GXSNMPPacket received = null;
        using (ManualResetEvent done = new ManualResetEvent(false))
        {
            ReceivedEventHandler handler = (sender, packet, senderInfo) =>
            {
                received = packet;
                done.Set();
            };
            m_component.OnReceived += handler;
            bool ret = done.WaitOne(waitTime);
            m_component.OnReceived -= handler;
            if (ret)
            {
                data = received;
            }
            return ret;
        }
    }

    /// <summary>
    /// Byte counts mean nothing for whole SNMP messages, so there is nothing to reset.
    /// </summary>
    public virtual void ResetByteCounters()
    {
    }

    /// <summary>
    /// Gives the locale identifiers that the component has texts for.
    /// </summary>
    public virtual object GetAvailableLocaleIdentifiers()
    {
        return new int[] { 1033 };
    }

    /// <summary>
    /// Gives one message a check, empty where it passes.
    /// </summary>
    public virtual object Validate()
    {
        int port = m_component.SNMPPort;
        return new string[]
        {
            string.IsNullOrEmpty(m_component.HostName) ? "Host name is not set." : string.Empty,
            port < 1 || port > 65535 ? "Port must be between 1 and 65535." : string.Empty
        };
    }

    /// <summary>
    /// Makes a control that shows the target and whether it is open, refreshed every interval milliseconds.
    /// </summary>
    /// <returns>Handle of the control.</returns>
    public virtual unsafe IntPtr GetInfoWindow(IntPtr parent, int interval)
    {
        Label info = new Label();
        info.AutoSize = true;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = interval;
        timer.Tick += (sender, e) => info.Text = m_component.HostName + ":" + m_component.SNMPPort + (m_component.GetBase()->IsOpen ? " open" : " closed");
        info.Disposed += (sender, e) => timer.Dispose();
        Control owner = Control.FromHandle(parent);
        if (owner != null)
        {
            owner.Controls.Add(info);
        }
        timer.Start();
        return info.Handle;
    }
}
