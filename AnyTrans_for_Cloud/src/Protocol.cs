// Generated pattern of ProtoGen 2.4.1: descriptor holder of the messages of namespace (global).
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

public static partial class Protocol {
  /// <summary>
  /// Each message type has a descriptor and a field accessor table built from that descriptor; both
  /// are set only in the static constructor.
  /// </summary>
  internal static pbd::MessageDescriptor internal__static_ChunkErrorIndex__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::ChunkErrorIndex, global::ChunkErrorIndex.Builder> internal__static_ChunkErrorIndex__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_FileChunkError__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::FileChunkError, global::FileChunkError.Builder> internal__static_FileChunkError__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_FileGroups__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::FileGroups, global::FileGroups.Builder> internal__static_FileGroups__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_StorageContainerChunkList__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.StorageContainerChunkList, global::TransMob.Profile.StorageContainerChunkList.Builder> internal__static_StorageContainerChunkList__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_StorageContainerError__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::StorageContainerError, global::StorageContainerError.Builder> internal__static_StorageContainerError__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_HostInfo__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::HostInfo, global::HostInfo.Builder> internal__static_HostInfo__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_ErrorResponse__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::ErrorResponse, global::ErrorResponse.Builder> internal__static_ErrorResponse__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_FileError__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::FileError, global::FileError.Builder> internal__static_FileError__FieldAccessorTable;
  internal static pbd::MessageDescriptor internal__static_FileChecksumStorageHostChunkLists__Descriptor;
  internal static pb::FieldAccess.FieldAccessorTable<global::FileChecksumStorageHostChunkLists, global::FileChecksumStorageHostChunkLists.Builder> internal__static_FileChecksumStorageHostChunkLists__FieldAccessorTable;
  
  private static pbd::FileDescriptor descriptor;
  /// <summary>
  /// Holds a value only once the static constructor has run, which happens before the first access
  /// to any static member.
  /// </summary>
  public static pbd::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  
  static Protocol() {
    // The order of these names fixes the MessageTypes indices used below, 0 for ChunkErrorIndex
    // through 8 for FileChecksumStorageHostChunkLists. Reordering them gives messages the wrong
    // descriptors.
    descriptor = new pbd::FileDescriptor("ChunkErrorIndex", "FileChunkError", "FileGroups", "StorageContainerChunkList", "StorageContainerError", "HostInfo", "ErrorResponse", "FileError", "FileChecksumStorageHostChunkLists");
    // Each descriptor is assigned before its accessor table because the table is built from that
    // field.
    internal__static_ChunkErrorIndex__Descriptor = Descriptor.MessageTypes[0];
    internal__static_ChunkErrorIndex__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::ChunkErrorIndex, global::ChunkErrorIndex.Builder>(internal__static_ChunkErrorIndex__Descriptor);
    internal__static_FileChunkError__Descriptor = Descriptor.MessageTypes[1];
    internal__static_FileChunkError__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::FileChunkError, global::FileChunkError.Builder>(internal__static_FileChunkError__Descriptor);
    internal__static_FileGroups__Descriptor = Descriptor.MessageTypes[2];
    internal__static_FileGroups__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::FileGroups, global::FileGroups.Builder>(internal__static_FileGroups__Descriptor);
    internal__static_StorageContainerChunkList__Descriptor = Descriptor.MessageTypes[3];
    // Unlike the other messages, this type is in TransMob.Profile rather than the global
    // namespace.
    internal__static_StorageContainerChunkList__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.StorageContainerChunkList, global::TransMob.Profile.StorageContainerChunkList.Builder>(internal__static_StorageContainerChunkList__Descriptor);
    internal__static_StorageContainerError__Descriptor = Descriptor.MessageTypes[4];
    internal__static_StorageContainerError__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::StorageContainerError, global::StorageContainerError.Builder>(internal__static_StorageContainerError__Descriptor);
    internal__static_HostInfo__Descriptor = Descriptor.MessageTypes[5];
    internal__static_HostInfo__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::HostInfo, global::HostInfo.Builder>(internal__static_HostInfo__Descriptor);
    internal__static_ErrorResponse__Descriptor = Descriptor.MessageTypes[6];
    internal__static_ErrorResponse__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::ErrorResponse, global::ErrorResponse.Builder>(internal__static_ErrorResponse__Descriptor);
    internal__static_FileError__Descriptor = Descriptor.MessageTypes[7];
    internal__static_FileError__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::FileError, global::FileError.Builder>(internal__static_FileError__Descriptor);
    internal__static_FileChecksumStorageHostChunkLists__Descriptor = Descriptor.MessageTypes[8];
    internal__static_FileChecksumStorageHostChunkLists__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::FileChecksumStorageHostChunkLists, global::FileChecksumStorageHostChunkLists.Builder>(internal__static_FileChecksumStorageHostChunkLists__Descriptor);
  }
}
