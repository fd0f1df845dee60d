using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Gurux.Common;

namespace Gurux.SNMP
{
	/// <summary>
	/// Supported SNMP versions.
	/// </summary>
	public enum SNMPVersion : int
	{
		/// <summary>
		/// Numeric values are passed to the native engine, so they must not be renumbered.
		/// </summary>
		Ver2 = 1,
		Ver1 = 0,
	}

	/// <summary>
	/// SNMP Packet command.
	/// </summary>
	public enum SnmpCommand : int
	{
		/// <summary>
		/// Command values are the protocol PDU tags that the native engine uses, so they must stay
		/// as they are.
		/// </summary>
		Trap = 167,
		Response = 162,
		Bulk = 165,
		Inform = 166,
		GetNext = 161,
		Get = 160,
		Set = 163,
		None = 0,
	}
 
 	/// <summary>
 	/// SNMP Packet SnmpType.
 	/// </summary>
	public enum SnmpType : int
	{
		/// <summary>
		/// Type values are the tags the native engine reads and writes, so renumbering them breaks
		/// the conversion of values.
		/// </summary>
		PhysAdd = 8,
		DisplayString = 7,
		NsapAddress = 69,
		BitString = 3,
		SnmpIp = 64,
		TimeTicks = 67,
		Counter64 = 70,
		Gauge = 66,
		Opaque = 68,
		OctetString = 4,
		UInt = 71,
		Int = 2,
		Counter = 65,
		Identifier = 6,
		Empty = 0,
		Null = 5,
		Bits = 1,
	}

    public delegate void ErrorEventHandler(object sender, string errorInfo);
    public delegate void MediaStateChangeEventHandler(object sender, Gurux.Common.MediaState state);
    public delegate void ReceivedEventHandler(object sender, GXSNMPPacket packet, string senderInfo);

    /// <summary>
    /// SNMP component makes it possible to monitor SNMP telegrams.
    /// </summary>
    [Serializable(), Designer(typeof(Gurux.GXDesigner))]
    public sealed partial class GXSNMP : System.ComponentModel.Component, System.IDisposable, Gurux.Common.IGXMedia2, Gurux.Common.IGXComponentHost
    {
        /// <summary>
        /// Returns the native SNMP interface, or throws ObjectDisposedException after the component
        /// has been disposed.
        /// </summary>
        internal unsafe Gurux.SNMP.GuruxSNMPLib.IGXSNMP2* GetBase()
        {
            if (this.m_base == null)
            {
                throw new System.ObjectDisposedException("GXSNMP");
            }
            // The native SNMP pointer is at offset 16 in the holder, and the event sink pointer is
            // at offset 20 (see ReleaseSink).
            return NativeMethods.GetSnmp((ATL.SnmpPtr*)((IntPtr)this.m_base + 16));
        }

        #region IGXComponentHost Members

        /// <summary>
        /// Retrieves a reference to the underlying ActiveX control.
        /// </summary>
        [Description("Retrieves a reference to the underlying ActiveX control.")]
		unsafe object Gurux.Common.IGXComponentHost.GetOcx() 
        {
			// Gives callers the COM object behind the component so they can make calls that the
			// wrapper does not expose.
			return NativeMethods.GetObjectForUnknown((IUnknown*)this.GetBase());
		}

		#endregion

        #region MEDIA
        /// <summary>
        /// Every media member below forwards to m_media without change, so its behaviour and
        /// exceptions are those of the native media.
        /// </summary>
        void Gurux.Common.IGXMedia2.Close()
        {
            m_media.Close();
        }

        /// <summary>
        /// Returns the size of a received reply data when SendSync or ReceiveSync methods are used.
        /// </summary>
        int Gurux.Common.IGXMedia2.ReplyDataSize
        {
            get
            {
                return m_media.ReplyDataSize;
            }
        }

        /// <summary>
        /// Copies the contents of another component to this component.
        /// </summary>
        private void MediaCopy(Object Value)
        {
            m_media.Copy(Value);
        }

        /// <summary>
        /// Load component's settings from the registry.
        /// </summary>
        /// <param name="regPath">Registry path from where to load the settings.</param>
        /// <param name="localMachine">Use the local or current user's registry path.</param>
        private void MediaLoadSettings(string regPath,
            [MarshalAs(UnmanagedType.I1)] bool localMachine)
        {
            m_media.LoadSettings(regPath, localMachine);
        }

        /// <summary>
        /// Retrieves the media's name.
        /// </summary>
        private string GetMediaName()
        {
            return m_media.Name;
        }

        /// <summary>
        /// Opens the component or connection.
        /// </summary>
        private void MediaOpenMedia()
        {
            m_media.OpenMedia();
        }

        /// <summary>
        /// Get medias properties.
        /// </summary>
        /// <param name="parentWindow">Parent window handle.</param>
        /// <returns>True if user accepts new settings and false if user cancels the dialog.</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        private bool MediaProperties(IntPtr parentWindow)
        {
            return m_media.Properties(parentWindow);
        }

        /// <summary>
        /// Save component's settings to the registry.
        /// </summary>
        /// <param name="regPath">Registry path to where to save the settings.</param>
        /// <param name="localMachine">Use the local or current user's registry path.</param>
        private void MediaSaveSettings(string regPath,
            bool localMachine)
        {
            m_media.SaveSettings(regPath, localMachine);
        }

        /// <summary>
        /// Sends message to the server.
        /// </summary>
        /// <param name="data">Any data. For example string.</param>
        /// <param name="receiver">Reserved for future use.</param>
        private void MediaSend(ref object data, string receiver)
        {
            m_media.Send(ref data, receiver);
        }

        /// <summary>
        /// Get the media's type as a string.
        /// </summary>
        private string GetMediaTypeAsString()
        {
            return m_media.MediaTypeAsString;
        }

        /// <summary>
        /// Get the media serialized to a string.
        /// </summary>
        /// <returns>Serialized media.</returns>
        System.String Gurux.Common.IGXMedia2.GetSettings()
        {
            return m_media.GetSettings();
        }

        /// <summary>
        /// Create new media using serialized data.
        /// </summary>        
        void Gurux.Common.IGXMedia2.SetSettings(System.String value)
        {
            m_media.SetSettings(value);
        }

        /// <summary>
        /// Get an object's device id . 
        /// </summary>
        System.String Gurux.Common.IGXMedia2.DeviceID
        {
            get
            {
                return m_media.DeviceID;
            }

            set
            {
                m_media.DeviceID = value;
            }
        }

        /// <summary>
        /// Tells if the device is capable of using a device id.
        /// </summary>
        ///           
        bool Gurux.Common.IGXMedia2.UseDeviceID
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return m_media.UseDeviceID;
            }
        }

        /// <summary>
        /// Returns the current locale identifier property.
        /// </summary>
        int Gurux.Common.IGXMedia2.LocaleIdentifier
        {
            set
            {
                m_media.LocaleIdentifier = value;
            }

            get
            {
                return m_media.LocaleIdentifier;
            }
        }

        /// <summary>
        /// Retrieves a list of available locale identifiers.
        /// </summary>
        object Gurux.Common.IGXMedia2.GetAvailableLocaleIdentifiers()
        {
            return m_media.GetAvailableLocaleIdentifiers();
        }

        /// <summary>
        /// Sends a message and waits for the reply. 
        /// </summary>
        bool Gurux.Common.IGXMedia2.SendSync(
            object data,
              Gurux.Common.VariantType dataType,
            object receiver,
            object replyTerminator,
            int replyByteCnt,
            int waitTime,
            [MarshalAs(UnmanagedType.I1)] bool copyAllData,
            Gurux.Common.VariantType replyDataType, ref object replyData)
        {
            // The reply is passed back through replyData, and the return value tells whether the
            // reply arrived within waitTime.
            return m_media.SendSync(data, dataType, receiver, replyTerminator, replyByteCnt, waitTime, copyAllData, replyDataType, ref replyData);
        }

        /// <summary>
        /// Retrieves a reply data. This function is using by SendSync and ReceiveSync methods
        /// </summary>
        ///
        object Gurux.Common.IGXMedia2.GetReplyData(Gurux.Common.VariantType ReplyDataType)
        {
            return m_media.GetReplyData(ReplyDataType);
        }

        /// <summary>
        /// Continues a synchronous read after SendSync and adds more data to the reply until the
        /// terminator or byte count is reached.
        /// </summary>
        bool Gurux.Common.IGXMedia2.WaitMoreReplyData(
            object replyTerminator,
            int replyByteCnt,
            int waitTime,
            [MarshalAs(UnmanagedType.I1)] bool copyAllData,
            Gurux.Common.VariantType type,
            ref object data)
        {
            return m_media.WaitMoreReplyData(replyTerminator, replyByteCnt, waitTime, copyAllData, type, ref data);
        }

        /// <summary>
        /// Get/Set send sync complete.
        /// </summary>
        bool Gurux.Common.IGXMedia2.SendSyncComplete
        {
            set
            {
                m_media.SendSyncComplete = value;
            }

            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return m_media.SendSyncComplete;
            }
        }

        /// <summary>
        /// Get the number of bytes sent.
        /// </summary>
        UInt64 Gurux.Common.IGXMedia2.BytesSent
        {
            get
            {
                return m_media.BytesSent;
            }
        }

        /// <summary>
        /// Get the number of bytes received.
        /// </summary>
        UInt64 Gurux.Common.IGXMedia2.BytesReceived
        {
            get
            {
                return m_media.BytesReceived;
            }
        }

        /// <summary>
        /// Reset received and send byte counters.
        /// </summary>
        void Gurux.Common.IGXMedia2.ResetByteCounters()
        {
            m_media.ResetByteCounters();
        }

        /// <summary>
        /// Sets the owner of this component.If owner is set, the owner handles all messages sent by the component.
        /// All received data are sent to the owner of the component, if it is defined, so do not try to receive the
        /// same data again, using the ReceiveSync method for example.
        /// </summary>
        ///           
        object Gurux.Common.IGXMedia2.Owner
        {
            // Once an owner is set, received data goes to the owner, so ReceiveSync would not see
            // the same data.
            set
            {
                m_media.Owner = value;
            }

            get
            {
                return m_media.Owner;
            }
        }

        /// <summary>
        /// Returns IsShareable
        /// Tells if the media is shareable.Shareable media means that the media itself is multithreaded,
        /// realized by multidropping or for example by using UDP. In this case,
        /// the media does not require Thread synchronization
        /// </summary>
        ///         
        bool Gurux.Common.IGXMedia2.IsShareable
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return m_media.IsShareable;
            }
        }

        /// <summary>
        /// Validates the component.
        /// </summary>
        /// <returns>
        /// Error messages (for each empty string, validation is succeeded).
        /// </returns>
        object Gurux.Common.IGXMedia2.Validate()
        {
            // Each element is an error message, and an empty string means that check passed.
            return m_media.Validate();
        }

        /// <summary>
        /// Sets the Operation  mode of this media. With this property, the user can limit the operations
        /// that this media supports. It can be used to restrict users to configure a connection but not to
        /// use it, for example.
        /// </summary>
        Gurux.Common.OperationModes Gurux.Common.IGXMedia2.OperationMode
        {
            // This member only has a setter; reading the mode goes through the media provider
            // instead.
            set
            {
                m_media.OperationMode = value;
            }
        }

        /// <summary>
        /// Returns handle to the info window.
        /// </summary>
        IntPtr Gurux.Common.IGXMedia2.GetInfoWindow(System.IntPtr Parent, System.Int32 Interval)
        {
            return m_media.GetInfoWindow(Parent, Interval);
        }

        /// <summary>
        /// Informs if the settings of this media have been altered, either at design time or when a user has
        /// selected Properties from the pop-up menu in a run-time environment.
        /// This property can be checked before closing the program, in order to tell if the user
        /// really wants to save changes or not.
        /// </summary>
        bool Gurux.Common.IGXMedia2.Dirty
        {
            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                m_media.Dirty = value;
            }

            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return m_media.Dirty;
            }
        }

        /// <summary>
        /// if NetworkingType is Server and server is not connected then all status requests are denied.
        /// Can only be used with server connections, otherwise returns always false.  
        /// </summary>        
        bool Gurux.Common.IGXMedia2.IsServer
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return m_media.IsServer;
            }
        }

        /// <summary>
        /// Is media opened or closed.
        /// </summary>        
        [return: MarshalAs(UnmanagedType.I1)]
        private bool IsMediaOpen()
        {
            return m_media.IsOpen;
        }

        /// <summary>
        /// Gets or sets the end of packet character.
        /// </summary>
        object Gurux.Common.IGXMedia2.EOP
        {
            set
            {
                m_media.EOP = value;
            }

            get
            {
                return m_media.EOP;
            }
        }

        /// <summary>
        /// Exposed publicly, not only through the interface, so designers and hosts can set it
        /// directly.
        /// </summary>
        public int VisibleControls
        {
            set
            {
                m_media.VisibleControls = value;
            }

            get
            {
                return m_media.VisibleControls;
            }
        }
        #endregion

        ///<summary>
        /// Add handlers to IGXSNMP events
        ///</summary>
        [Description("GXSNMP component sends received data through this method.")]
        public event ReceivedEventHandler OnReceived
        {
            // The native event sink is connected before the first handler is added, so no event is
            // lost between the two steps.
            add
            {
                InitSink();
                m_OnReceived = (Gurux.SNMP.ReceivedEventHandler)System.Delegate.Combine(m_OnReceived, value);
            }

            remove
            {
                // The handler is removed first, so ReleaseSink(false) can disconnect the sink once
                // the native side reports no remaining users.
                m_OnReceived = (Gurux.SNMP.ReceivedEventHandler)System.Delegate.Remove(m_OnReceived, value);
                ReleaseSink(false);
            }
        }

        [Description("Errors that occur after the connection is established, are sent through this method.")]
        public event ErrorEventHandler OnError
        {
            add
            {
                InitSink();
                m_OnError = (Gurux.SNMP.ErrorEventHandler)System.Delegate.Combine(m_OnError, value);
            }

            remove
            {
                m_OnError = (Gurux.SNMP.ErrorEventHandler)System.Delegate.Remove(m_OnError, value);
                ReleaseSink(false);
            }
        }

        [Description("Media component sends notification, when its state changes.")]
        public event MediaStateChangeEventHandler OnMediaStateChange
        {
            add
            {
                InitSink();
                m_OnMediaStateChange = (Gurux.SNMP.MediaStateChangeEventHandler)System.Delegate.Combine(m_OnMediaStateChange, value);
            }

            remove
            {
                m_OnMediaStateChange = (Gurux.SNMP.MediaStateChangeEventHandler)System.Delegate.Remove(m_OnMediaStateChange, value);
                ReleaseSink(false);
            }
        }

        /// <summary>
        /// The sink is released with force before __dtor, because clearing the sink slot needs the
        /// holder that __dtor frees.
        /// </summary>
        private void __Finalize()
        {
            this.ReleaseSink(true);
            this.__dtor();
        }

        private unsafe void ReleaseSink([MarshalAs(UnmanagedType.I1)] bool force)
        {
            // The sink slot is cleared only when the native release returns 0; otherwise the sink
            // is kept and m_sink still points to it.
            if ((this.m_sink != null) && (NativeMethods.ReleaseEventSink((EventSink*)this.m_sink, force) == 0))
            {
                // Clears the sink pointer at offset 20 of the holder so that later events are not
                // routed to a released sink.
                NativeMethods.ResetPointer((ATL.UnknownPtr*)((IntPtr)this.m_base + 20), 0);
                this.m_sink = null;
            }
        }

        /// <summary>
        /// Both paths release the native resources first, and the finally block makes sure
        /// Component.Dispose still runs if that throws.
        /// </summary>
        protected sealed override void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            if (disposing)
            {
                // dispose managed resources
                try
                {
                    this.__Finalize();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalize unmanaged resources
                try
                {
                    this.__Finalize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
