// Generated pattern of ProtoGen 2.4.1: descriptor holder of the messages of namespace Cloud.Protocol.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace Cloud.Protocol {

  public static partial class Protocol {
    internal static pbd::MessageDescriptor internal__static_MethodCompletionInfo__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::Cloud.Protocol.MethodCompletionInfo, global::Cloud.Protocol.MethodCompletionInfo.Builder> internal__static_MethodCompletionInfo__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_NameValuePair__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::Cloud.Protocol.NameValuePair, global::Cloud.Protocol.NameValuePair.Builder> internal__static_NameValuePair__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_ErrorResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::Cloud.Protocol.ErrorResponse, global::Cloud.Protocol.ErrorResponse.Builder> internal__static_ErrorResponse__FieldAccessorTable;
  
    /// <summary>
    /// Set only by the static constructor; message classes read Descriptor to force that run.
    /// </summary>
    private static pbd::FileDescriptor descriptor;
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  
    /// <summary>
    /// The order of the names fixes the MessageTypes indexes: MethodCompletionInfo 0, NameValuePair
    /// 1, ErrorResponse 2. Reordering the names means changing every index below.
    /// </summary>
    static Protocol() {
      descriptor = new pbd::FileDescriptor("MethodCompletionInfo", "NameValuePair", "ErrorResponse");
      // Each descriptor is stored before its accessor table is built from it.
      internal__static_MethodCompletionInfo__Descriptor = Descriptor.MessageTypes[0];
      internal__static_MethodCompletionInfo__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::Cloud.Protocol.MethodCompletionInfo, global::Cloud.Protocol.MethodCompletionInfo.Builder>(internal__static_MethodCompletionInfo__Descriptor);
      internal__static_NameValuePair__Descriptor = Descriptor.MessageTypes[1];
      internal__static_NameValuePair__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::Cloud.Protocol.NameValuePair, global::Cloud.Protocol.NameValuePair.Builder>(internal__static_NameValuePair__Descriptor);
      internal__static_ErrorResponse__Descriptor = Descriptor.MessageTypes[2];
      internal__static_ErrorResponse__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::Cloud.Protocol.ErrorResponse, global::Cloud.Protocol.ErrorResponse.Builder>(internal__static_ErrorResponse__Descriptor);
    }
  }

}
