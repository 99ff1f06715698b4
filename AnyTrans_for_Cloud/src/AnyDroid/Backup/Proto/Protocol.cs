// Generated pattern of ProtoGen 2.4.1: descriptor holder of the messages of namespace AnyDroid.Backup.Proto.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace AnyDroid.Backup.Proto {

  public static partial class Protocol {
    internal static pbd::MessageDescriptor internal__static_BackupInfo__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::AnyDroid.Backup.Proto.BackupInfo, global::AnyDroid.Backup.Proto.BackupInfo.Builder> internal__static_BackupInfo__FieldAccessorTable;
  
    private static pbd::FileDescriptor descriptor;
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  
    /// <summary>
    /// Runs once, before any static member is first read. The message classes read Descriptor to
    /// force this before using the fields below.
    /// </summary>
    static Protocol() {
      descriptor = new pbd::FileDescriptor("BackupInfo");
      // Index 0 is BackupInfo, the only name given to the FileDescriptor.
      internal__static_BackupInfo__Descriptor = Descriptor.MessageTypes[0];
      internal__static_BackupInfo__FieldAccessorTable = new pb::FieldAccess.FieldAccessorTable<global::AnyDroid.Backup.Proto.BackupInfo, global::AnyDroid.Backup.Proto.BackupInfo.Builder>(internal__static_BackupInfo__Descriptor);
    }
  }

}
