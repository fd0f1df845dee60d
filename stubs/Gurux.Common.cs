// Stand-in for Gurux.Common, the shared media library that the component implements: only the
// types and members that the project uses. GXAutoUpdate stands in for the update service.
using System;
using System.Windows.Forms;

namespace Gurux.Common
{
    /// <summary>
    /// State of a media connection.
    /// </summary>
    public enum MediaState
    {
        Closed,
        Open,
        Opening,
        Closing
    }

    /// <summary>
    /// Type of the data that a media sends or receives.
    /// </summary>
    public enum VariantType
    {
    }

    /// <summary>
    /// Operations that a media allows.
    /// </summary>
    [Flags]
    public enum OperationModes
    {
    }

    /// <summary>
    /// Type of a media.
    /// </summary>
    public enum MediaType
    {
    }

    /// <summary>
    /// A component that wraps an engine object.
    /// </summary>
    public interface IGXComponentHost
    {
        /// <summary>
        /// The engine object behind the component.
        /// </summary>
        object GetOcx();
    }

    /// <summary>
    /// The generic media face.
    /// </summary>
    public interface IGXMedia2
    {
        string Name { get; }
        string MediaTypeAsString { get; }
        string DeviceID { get; set; }
        bool UseDeviceID { get; }
        int ReplyDataSize { get; }
        int LocaleIdentifier { get; set; }
        bool SendSyncComplete { get; set; }
        ulong BytesSent { get; }
        ulong BytesReceived { get; }
        object Owner { get; set; }
        bool IsShareable { get; }
        OperationModes OperationMode { set; }
        bool Dirty { get; set; }
        bool IsServer { get; }
        bool IsOpen { get; }
        object EOP { get; set; }
        void OpenMedia();
        void Close();
        void Copy(object value);
        string GetSettings();
        void SetSettings(string value);
        void LoadSettings(string regPath, bool localMachine);
        void SaveSettings(string regPath, bool localMachine);
        bool Properties(IntPtr parentWindow);
        object GetAvailableLocaleIdentifiers();
        void Send(ref object data, string receiver);
        bool SendSync(object data, VariantType dataType, object receiver, object replyTerminator, int replyByteCnt,
            int waitTime, bool copyAllData, VariantType replyDataType, ref object replyData);
        object GetReplyData(VariantType replyDataType);
        bool WaitMoreReplyData(object replyTerminator, int replyByteCnt, int waitTime, bool copyAllData,
            VariantType type, ref object data);
        void ResetByteCounters();
        object Validate();
        IntPtr GetInfoWindow(IntPtr parent, int interval);
    }

    /// <summary>
    /// Exception of a Gurux component.
    /// </summary>
    public class GXException : Exception
    {
        public GXException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Plain stand-in for the update service, which can't be reached: no update is ever available.
    /// </summary>
    public class GXAutoUpdate
    {
        public void CheckUpdates(IntPtr parent)
        {
            MessageBox.Show(Control.FromHandle(parent), "No update is available.", "Check for updates");
        }
    }
}
