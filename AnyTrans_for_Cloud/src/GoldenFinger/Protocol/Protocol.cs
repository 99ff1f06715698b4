// Generated pattern of ProtoGen 2.4.1: descriptor holder of the messages of namespace GoldenFinger.Protocol.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace GoldenFinger.Protocol {

  public static partial class Protocol {
    internal static pbd::MessageDescriptor internal__static_DeviceInfo__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::GoldenFinger.Protocol.DeviceInfo, global::GoldenFinger.Protocol.DeviceInfo.Builder> internal__static_DeviceInfo__FieldAccessorTable;
  
    private static pbd::FileDescriptor descriptor;
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  
    /// <summary>
    /// The accessor table is built from the message descriptor, which comes from the file
    /// descriptor, so these three steps must stay in this order. MessageTypes[0] must be the
    /// DeviceInfo message, or the table is built for the wrong type.
    /// </summary>
    static Protocol() {
      descriptor = new pbd::FileDescriptor("DeviceInfo");
      internal__static_DeviceInfo__Descriptor = Descriptor.MessageTypes[0];
      internal__static_DeviceInfo__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::GoldenFinger.Protocol.DeviceInfo, global::GoldenFinger.Protocol.DeviceInfo.Builder>(internal__static_DeviceInfo__Descriptor);
    }
  }

}
