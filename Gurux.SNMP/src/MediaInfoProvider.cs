using System;
using Gurux.Common;

internal partial class MediaInfoProvider
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public MediaInfoProvider(Gurux.SNMP.GXSNMP comp)
    {
        // The SNMP component whose media settings this provider exposes.
        m_component = comp;
    }

    /// <summary>
    /// Returns media name.
    /// </summary>
    public virtual String Name
    {
        // Every member below is a virtual auto-property with no backing logic, so values only
        // change when they are set on this provider or in an override.
        get;
    }

    /// <summary>
    /// Returns media type as string.
    /// </summary>
    public virtual String MediaTypeAsString
    {
        get;
    }

    /// <summary>
    /// Get an object's device id . 
    /// </summary>
    public virtual String DeviceID
    {
        get;
        set;
    }

    /// <summary>
    /// Tells if the device is capable of using a device id.
    /// </summary>
    public virtual Boolean UseDeviceID
    {
        get;
    }

    /// <summary>
    /// Returns the size of a received reply data when sendSync or receiveSync methods are used.
    /// </summary>
    public virtual int ReplyDataSize
    {
        // Size of the reply data gathered by the synchronous send and receive calls.
        get;
    }

    /// <summary>
    /// Locale Identifier.
    /// </summary>
    public virtual Int32 LocaleIdentifier
    {
        get;
        set;
    }

    /// <summary>
    /// Send Sync complete.
    /// </summary>
    public virtual Boolean SendSyncComplete
    {
        set;
        get;
    }

    /// <summary>
    /// Bytes send.
    /// </summary>
    public virtual UInt64 BytesSent
    {
        // Transfer counters are 64-bit, so long-running links do not wrap the way a 32-bit count
        // would.
        get;
    }

    /// <summary>
    /// Bytes received.
    /// </summary>
    public virtual UInt64 BytesReceived
    {
        get;
    }

    /// <summary>
    /// Owner.
    /// </summary>
    public virtual object Owner
    {
        get;
        set;
    }

    /// <summary>
    /// Tells if the media is shareable
    /// </summary>
    public virtual Boolean IsShareable
    {
        // A shareable media is one that does not need callers to synchronize threads around it.
        get;
    }

    /// <summary>
    /// OperationMode.
    /// </summary>
    public virtual Gurux.Common.OperationModes OperationMode
    {
        // Limits which operations the media allows, for example configuring a connection without
        // using it.
        set;
        get;
    }

    /// <summary>
    /// Returns media type.
    /// </summary>
    public virtual Gurux.Common.MediaType MediaType
    {
        get;
    }

    /// <summary>
    /// Is media dirty
    /// </summary>
    public virtual Boolean Dirty
    {
        get;
        set;
    }

    /// <summary>
    /// Is this server.
    /// </summary>
    public virtual Boolean IsServer
    {
        get;
    }

    /// <summary>
    /// Is media open.
    /// </summary>
    public virtual Boolean IsOpen
    {
        get;
    }

    /// <summary>
    /// The set of operation modes the media can offer; OperationMode is expected to stay within it.
    /// </summary>
    public virtual OperationModes AvailableOperationModes
    {
        get;
    }

    /// <summary>
    /// EOP.
    /// </summary>
    public virtual object EOP
    {
        set;
        get;
    }

    /// <summary>
    /// Bit flags for which settings controls are shown in the properties dialog.
    /// </summary>
    public virtual int VisibleControls
    {
        set;
        get;
    }
}
