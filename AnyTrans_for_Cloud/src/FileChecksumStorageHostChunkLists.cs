// Generated pattern of ProtoGen 2.4.1; the fields of this message are not known here and are kept as unknown fields.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

[global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
public sealed partial class FileChecksumStorageHostChunkLists : pb::GeneratedMessage<FileChecksumStorageHostChunkLists, FileChecksumStorageHostChunkLists.Builder> {
  /// <summary>
  /// Built once from an empty builder. Merges skip this instance by reference.
  /// </summary>
  private static readonly FileChecksumStorageHostChunkLists defaultInstance = new Builder().BuildPartial();
  public static FileChecksumStorageHostChunkLists DefaultInstance {
    get { return defaultInstance; }
  }
  
  public override FileChecksumStorageHostChunkLists DefaultInstanceForType {
    get { return defaultInstance; }
  }
  
  protected override FileChecksumStorageHostChunkLists ThisMessage {
    get { return this; }
  }
  
  public static pbd::MessageDescriptor Descriptor {
    get { return global::Protocol.internal__static_FileChecksumStorageHostChunkLists__Descriptor; }
  }
  
  protected override pb::FieldAccess.FieldAccessorTable<FileChecksumStorageHostChunkLists, FileChecksumStorageHostChunkLists.Builder> InternalFieldAccessors {
    get { return global::Protocol.internal__static_FileChecksumStorageHostChunkLists__FieldAccessorTable; }
  }
  
  /// <summary>
  /// The message declares no required fields, so it is always initialized.
  /// </summary>
  public override bool IsInitialized {
    get { return true; }
  }
  
  /// <summary>
  /// All content sits in unknown fields, so serializing writes back what parsing read.
  /// </summary>
  public override void WriteTo(pb::CodedOutputStream output) {
    UnknownFields.WriteTo(output);
  }
  
  public override int SerializedSize {
    get { return UnknownFields.SerializedSize; }
  }
  
  public static Builder CreateBuilder() { return new Builder(); }
  public override Builder ToBuilder() { return CreateBuilder(this); }
  public override Builder CreateBuilderForType() { return new Builder(); }
  public static Builder CreateBuilder(FileChecksumStorageHostChunkLists prototype) {
    return new Builder().MergeFrom(prototype);
  }
  
  /// <summary>
  /// Reading Protocol.Descriptor makes Protocol's static initialization run first, so Descriptor
  /// and InternalFieldAccessors are set before use.
  /// </summary>
  static FileChecksumStorageHostChunkLists() {
    object.ReferenceEquals(global::Protocol.Descriptor, null);
  }
  
  [global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
  public sealed partial class Builder : pb::GeneratedBuilder<FileChecksumStorageHostChunkLists, Builder> {
    protected override Builder ThisBuilder {
      get { return this; }
    }
    
    private FileChecksumStorageHostChunkLists result = new FileChecksumStorageHostChunkLists();
    
    protected override FileChecksumStorageHostChunkLists MessageBeingBuilt {
      get { return result; }
    }
    
    public override Builder Clear() {
      result = new FileChecksumStorageHostChunkLists();
      return this;
    }
    
    /// <summary>
    /// Copies by merging into a new builder, so the clone and this builder never share a message.
    /// </summary>
    public override Builder Clone() {
      return new Builder().MergeFrom(result);
    }
    
    public override pbd::MessageDescriptor DescriptorForType {
      get { return global::FileChecksumStorageHostChunkLists.Descriptor; }
    }
    
    public override FileChecksumStorageHostChunkLists DefaultInstanceForType {
      get { return global::FileChecksumStorageHostChunkLists.DefaultInstance; }
    }
    
    /// <summary>
    /// Transfers ownership of result and nulls it. A repeated call throws
    /// InvalidOperationException; Clear makes the builder usable again.
    /// </summary>
    public override FileChecksumStorageHostChunkLists BuildPartial() {
      if (result == null) {
        throw new global::System.InvalidOperationException("build() has already been called on this Builder");
      }
      FileChecksumStorageHostChunkLists returnMe = result;
      result = null;
      return returnMe;
    }
    
    public override Builder MergeFrom(pb::IMessage other) {
      if (other is FileChecksumStorageHostChunkLists) {
        return MergeFrom((FileChecksumStorageHostChunkLists) other);
      } else {
        base.MergeFrom(other);
        return this;
      }
    }
    
    public override Builder MergeFrom(FileChecksumStorageHostChunkLists other) {
      // The default instance is recognized by reference and adds nothing.
      if (other == global::FileChecksumStorageHostChunkLists.DefaultInstance) return this;
      this.MergeUnknownFields(other.UnknownFields);
      return this;
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input) {
      return MergeFrom(input, pb::ExtensionRegistry.Empty);
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      pb::UnknownFieldSet.Builder unknownFields = null;
      uint tag;
      // Reads until end of input (tag 0) or an end-group tag that closes an enclosing group. Every
      // tag becomes an unknown field.
      while ((tag = input.ReadTag()) != 0 && !pb::WireFormat.IsEndGroupTag(tag)) {
        // Made lazily from the current unknown fields, so an empty stream leaves UnknownFields
        // unchanged.
        if (unknownFields == null) {
          unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
        }
        ParseUnknownField(input, unknownFields, extensionRegistry, tag);
      }
      if (unknownFields != null) {
        this.UnknownFields = unknownFields.Build();
      }
      return this;
    }
  }
}
