// Generated pattern of ProtoGen 2.4.1: descriptor holder of the messages of namespace TransMob.Profile.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace TransMob.Profile {

  public static partial class Protocol {
    /// <summary>
    /// These descriptors and accessor tables are assigned only in the static constructor below.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_StorageContainerChunkLists__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.StorageContainerChunkLists, global::TransMob.Profile.StorageContainerChunkLists.Builder> internal__static_StorageContainerChunkLists__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_FileError__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.FileError, global::TransMob.Profile.FileError.Builder> internal__static_FileError__FieldAccessorTable;
  
    private static pbd::FileDescriptor descriptor;
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  
    static Protocol() {
      descriptor = new pbd::FileDescriptor("StorageContainerChunkLists", "FileError");
      // The MessageTypes indexes must follow the order the file descriptor declares its messages.
      // Swapping 0 and 1 would bind each accessor table to the other message.
      internal__static_StorageContainerChunkLists__Descriptor = Descriptor.MessageTypes[0];
      internal__static_StorageContainerChunkLists__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.StorageContainerChunkLists, global::TransMob.Profile.StorageContainerChunkLists.Builder>(internal__static_StorageContainerChunkLists__Descriptor);
      internal__static_FileError__Descriptor = Descriptor.MessageTypes[1];
      internal__static_FileError__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.FileError, global::TransMob.Profile.FileError.Builder>(internal__static_FileError__Descriptor);
    }
  }

}
