/*
 * Defines a protocol buffer message that carries a storage container key (bytes, field 1), a
 * nested HostInfo message (field 2), a repeated list of chunk checksums (field 3) and an
 * authorization token string (field 4), along with the Builder that assembles it. Every instance
 * is produced through a Builder: the static ParseFrom methods create one, merge wire data into its
 * working instance, then hand that instance out. After the handout the builder holds nothing, and
 * further BuildPartial calls throw until Clear gives it a fresh instance. The message caches its
 * encoded size, and WriteTo emits fields in field-number order followed by any unknown fields kept
 * from parsing.
 */
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Descriptors;
using System.Collections.Generic;
using pb = global::Google.ProtocolBuffers;
using scg = global::System.Collections.Generic;
namespace TransMob.Profile {
public sealed class StorageContainerChunkList : Google.ProtocolBuffers.GeneratedMessage<StorageContainerChunkList, StorageContainerChunkList.Builder> {
  /// <summary>
  /// Built once by the static constructor from an empty builder; MergeFrom compares against it by
  /// reference to detect "nothing to merge".
  /// </summary>
  private static readonly StorageContainerChunkList defaultInstance;
  public static StorageContainerChunkList DefaultInstance {
    get { return defaultInstance; }
  }
  
  public override StorageContainerChunkList DefaultInstanceForType {
    get { return defaultInstance; }
  }
  
  protected override StorageContainerChunkList ThisMessage {
    get { return this; }
  }
  
  public static Google.ProtocolBuffers.Descriptors.MessageDescriptor Descriptor {
    get { return global::Protocol.internal__static_StorageContainerChunkList__Descriptor; }
  }
  /// <summary>
  /// The separate presence flag tells an explicitly set key apart from the untouched default, since
  /// both can hold ByteString.Empty.
  /// </summary>
  private ByteString storageContainerKey_ = ByteString.Empty;
    public const int StorageContainerKeyFieldNumber = 1;
    private bool hasStorageContainerKey;
  
  /// <summary>
  /// Starts as the shared HostInfo default instance, which MergeHostInfo recognises by reference
  /// and replaces outright instead of merging into it.
  /// </summary>
  private HostInfo hostInfo_ = global::HostInfo.DefaultInstance;
    public const int HostInfoFieldNumber = 2;
    private bool hasHostInfo;
  
  /// <summary>
  /// The list has no presence flag, so an empty list means the field is absent; it stays mutable
  /// while a builder owns it and is frozen by BuildPartial.
  /// </summary>
  private Google.ProtocolBuffers.Collections.PopsicleList<ByteString> chunkChecksum_ = new Google.ProtocolBuffers.Collections.PopsicleList<ByteString>();
    public const int ChunkChecksumFieldNumber = 3;
  
  private string storageContainerAuthorizationToken_ = "";
    public const int StorageContainerAuthorizationTokenFieldNumber = 4;
    private bool hasStorageContainerAuthorizationToken;
  
  /// <summary>
  /// A value of -1 means not yet computed; SerializedSize fills it on first use and returns the
  /// cached value afterwards.
  /// </summary>
  private int memoizedSerializedSize = -1;
  
  protected override pb::FieldAccess.FieldAccessorTable<StorageContainerChunkList, StorageContainerChunkList.Builder> InternalFieldAccessors {
    get { return global::Protocol.internal__static_StorageContainerChunkList__FieldAccessorTable; }
  }
  
  public bool HasStorageContainerKey {
    get { return hasStorageContainerKey; }
  }
  public ByteString StorageContainerKey {
    get { return storageContainerKey_; }
  }
  
  public bool HasHostInfo {
    get { return hasHostInfo; }
  }
  public HostInfo HostInfo {
    get { return hostInfo_; }
  }
  /// <summary>
  /// Wraps the list read-only, so callers of a built message cannot add or remove checksums.
  /// </summary>
  public IList<ByteString> ChunkChecksumList {
    get { return Google.ProtocolBuffers.Collections.Lists.AsReadOnly(chunkChecksum_); }
  }
  public int ChunkChecksumCount {
    get { return chunkChecksum_.Count; }
  }
  public ByteString GetChunkChecksum(int index) {
    return chunkChecksum_[index];
  }
  
  public bool HasStorageContainerAuthorizationToken {
    get { return hasStorageContainerAuthorizationToken; }
  }
  public string StorageContainerAuthorizationToken {
    get { return storageContainerAuthorizationToken_; }
  }
  
  /// <summary>
  /// Fields 1, 2 and 4 are required and field 3 is optional; the nested HostInfo must also report
  /// itself initialized, so a missing field inside it fails the whole message.
  /// </summary>
  public override bool IsInitialized {
    get {
      if (!hasStorageContainerKey) return false;
      if (!hasHostInfo) return false;
      if (!hasStorageContainerAuthorizationToken) return false;
      if (!HostInfo.IsInitialized) return false;
      return true;
    }
  }
  
  /// <summary>
  /// Each checksum is written as its own tag-3 entry, not packed. Unknown fields go last, so data
  /// parsed from a newer schema is written back out unchanged.
  /// </summary>
  public override void WriteTo(pb::CodedOutputStream output) {
    int size = SerializedSize;
    if (HasStorageContainerKey) {
      output.WriteBytes(1, StorageContainerKey);
    }
    if (HasHostInfo) {
      output.WriteMessage(2, HostInfo);
    }
    if (chunkChecksum_.Count > 0) {
      foreach (ByteString element in chunkChecksum_) {
        output.WriteBytes(3, element);
      }
    }
    if (HasStorageContainerAuthorizationToken) {
      output.WriteString(4, StorageContainerAuthorizationToken);
    }
    UnknownFields.WriteTo(output);
  }
  
  public override int SerializedSize {
    get {
      int size = memoizedSerializedSize;
      if (size != -1) return size;
      
      size = 0;
      if (HasStorageContainerKey) {
        size += pb::CodedOutputStream.ComputeBytesSize(1, StorageContainerKey);
      }
      if (HasHostInfo) {
        size += pb::CodedOutputStream.ComputeMessageSize(2, HostInfo);
      }
      {
        // Tag 26 for field 3 fits in one varint byte, which is why the count is added once per
        // element. For example, two 20-byte checksums each cost 1 length byte plus 20 data bytes,
        // giving 42, and adding 2 tag bytes makes 44.
        int dataSize = 0;
        foreach (ByteString element in ChunkChecksumList) {
          dataSize += pb::CodedOutputStream.ComputeBytesSizeNoTag(element);
        }
        size += dataSize;
        size += 1 * chunkChecksum_.Count;
      }
      if (HasStorageContainerAuthorizationToken) {
        size += pb::CodedOutputStream.ComputeStringSize(4, StorageContainerAuthorizationToken);
      }
      size += UnknownFields.SerializedSize;
      memoizedSerializedSize = size;
      return size;
    }
  }
    public StorageContainerChunkList(){
    }
  /// <summary>
  /// Each ParseFrom overload follows the same path: a new builder, a merge of the input, then
  /// BuildParsed on the result.
  /// </summary>
  public static StorageContainerChunkList ParseFrom(ByteString data) {
    return CreateBuilder().MergeFrom(data).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(ByteString data, ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(byte[] data) {
    return CreateBuilder().MergeFrom(data).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(byte[] data, ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(global::System.IO.Stream input) {
    return CreateBuilder().MergeFrom(input).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(global::System.IO.Stream input, ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
  }
  /// <summary>
  /// Reads a varint length prefix first, so several messages can be read one after another from the
  /// same stream.
  /// </summary>
  public static StorageContainerChunkList ParseDelimitedFrom(global::System.IO.Stream input) {
    return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
  }
  public static StorageContainerChunkList ParseDelimitedFrom(global::System.IO.Stream input, ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(pb::CodedInputStream input) {
    return CreateBuilder().MergeFrom(input).BuildParsed();
  }
  public static StorageContainerChunkList ParseFrom(pb::CodedInputStream input, ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
  }
  public static Builder CreateBuilder() { return new Builder(); }
  /// <summary>
  /// Copies the set fields of this message into a new builder; the message itself is left
  /// untouched.
  /// </summary>
  public override Builder ToBuilder() { return CreateBuilder(this); }
  public override Builder CreateBuilderForType() { return new Builder(); }
  public static Builder CreateBuilder(StorageContainerChunkList prototype) {
    return new Builder().MergeFrom(prototype);
  }
  
  static StorageContainerChunkList() {
    defaultInstance = new Builder().BuildPartial();
    // The call's result is discarded; the line exists to touch Protocol.Descriptor, which forces
    // that class's static initialization to run.
    object.ReferenceEquals(global::Protocol.Descriptor, null);
  }
  
  public sealed class Builder : GeneratedBuilder<StorageContainerChunkList, Builder> {
    protected override Builder ThisBuilder {
      get { return this; }
    }
    /// <summary>
    /// This is the working message that the setters write into directly through its private fields;
    /// BuildPartial gives it away.
    /// </summary>
    private StorageContainerChunkList result = new StorageContainerChunkList();
    
    public Builder() {}
    
    protected override StorageContainerChunkList MessageBeingBuilt {
      get { return result; }
    }
    
    /// <summary>
    /// Swapping in a new instance also makes the builder usable again after BuildPartial has set
    /// result to null.
    /// </summary>
    public override Builder Clear() {
      result = new StorageContainerChunkList();
      return this;
    }
    
    /// <summary>
    /// The copy is made through MergeFrom, so the clone gets its own checksum list rather than
    /// sharing this builder's list.
    /// </summary>
    public override Builder Clone() {
      return new Builder().MergeFrom(result);
    }
    
    public override Google.ProtocolBuffers.Descriptors.MessageDescriptor DescriptorForType {
      get { return global::TransMob.Profile.StorageContainerChunkList.Descriptor; }
    }
    
    public override StorageContainerChunkList DefaultInstanceForType {
      get { return global::TransMob.Profile.StorageContainerChunkList.DefaultInstance; }
    }
    
    /// <summary>
    /// IsInitialized is not checked here, so required fields may be missing. Freezing the list and
    /// nulling result stop later builder calls from changing the returned message.
    /// </summary>
    public override StorageContainerChunkList BuildPartial() {
      if (result == null) {
        throw new global::System.InvalidOperationException("build() has already been called on this Builder");
      }
      result.chunkChecksum_.MakeReadOnly();
      StorageContainerChunkList returnMe = result;
      result = null;
      return returnMe;
    }
    
    public override StorageContainerChunkList.Builder MergeFrom(Google.ProtocolBuffers.IMessage other) {
      if (other is StorageContainerChunkList) {
        return MergeFrom((StorageContainerChunkList) other);
      } else {
        base.MergeFrom(other);
        return this;
      }
    }
    
    public override Builder MergeFrom(StorageContainerChunkList other) {
      // Singular fields below overwrite, HostInfo merges field by field, and checksums are
      // appended, so duplicates are kept.
      if (other == global::TransMob.Profile.StorageContainerChunkList.DefaultInstance) return this;
      if (other.HasStorageContainerKey) {
        StorageContainerKey = other.StorageContainerKey;
      }
      if (other.HasHostInfo) {
        MergeHostInfo(other.HostInfo);
      }
      if (other.chunkChecksum_.Count != 0) {
        base.AddRange(other.chunkChecksum_, result.chunkChecksum_);
      }
      if (other.HasStorageContainerAuthorizationToken) {
        StorageContainerAuthorizationToken = other.StorageContainerAuthorizationToken;
      }
      this.MergeUnknownFields(other.UnknownFields);
      return this;
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input) {
      return MergeFrom(input, Google.ProtocolBuffers.ExtensionRegistry.Empty);
    }
    
    /// <summary>
    /// Reads tags until ReadTag returns 0 at end of input, or until an end-group tag when this
    /// message is nested in a group. Each tag is (field &lt;&lt; 3) | wire type, so 10, 18, 26 and
    /// 34 are fields 1 to 4 with length-delimited encoding. A known field number arriving with
    /// another wire type falls to default and is kept as an unknown field.
    /// </summary>
    public override Builder MergeFrom(pb::CodedInputStream input, ExtensionRegistry extensionRegistry) {
      pb::UnknownFieldSet.Builder unknownFields = null;
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          case 0: {
            if (unknownFields != null) {
              this.UnknownFields = unknownFields.Build();
            }
            return this;
          }
          default: {
            if (pb::WireFormat.IsEndGroupTag(tag)) {
              if (unknownFields != null) {
                this.UnknownFields = unknownFields.Build();
              }
              return this;
            }
            // The unknown-field builder is created lazily and starts from the existing unknown
            // fields, so nothing gathered by earlier merges is lost.
            if (unknownFields == null) {
              unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
            }
            ParseUnknownField(input, unknownFields, extensionRegistry, tag);
            break;
          }
          case 10: {
            StorageContainerKey = input.ReadBytes();
            break;
          }
          case 18: {
            // When HostInfo is already present, the incoming bytes merge into a copy of it, so
            // repeated field-2 entries combine instead of replacing each other.
            global::HostInfo.Builder subBuilder = global::HostInfo.CreateBuilder();
            if (HasHostInfo) {
              subBuilder.MergeFrom(HostInfo);
            }
            input.ReadMessage(subBuilder, extensionRegistry);
            HostInfo = subBuilder.BuildPartial();
            break;
          }
          case 26: {
            // Each occurrence of field 3 appends one checksum, keeping the order in which they
            // appear on the wire.
            AddChunkChecksum(input.ReadBytes());
            break;
          }
          case 34: {
            StorageContainerAuthorizationToken = input.ReadString();
            break;
          }
        }
      }
      
      if (unknownFields != null) {
        this.UnknownFields = unknownFields.Build();
      }
      return this;
    }
    
    
    public bool HasStorageContainerKey {
      get { return result.HasStorageContainerKey; }
    }
    public ByteString StorageContainerKey {
      get { return result.StorageContainerKey; }
      set { SetStorageContainerKey(value); }
    }
    public Builder SetStorageContainerKey(ByteString value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasStorageContainerKey = true;
      result.storageContainerKey_ = value;
      return this;
    }
    public Builder ClearStorageContainerKey() {
      result.hasStorageContainerKey = false;
      result.storageContainerKey_ = ByteString.Empty;
      return this;
    }
    
    public bool HasHostInfo {
      get { return result.HasHostInfo; }
    }
    public HostInfo HostInfo {
      get { return result.HostInfo; }
      set { SetHostInfo(value); }
    }
    public Builder SetHostInfo(HostInfo value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      result.hasHostInfo = true;
      result.hostInfo_ = value;
      return this;
    }
    public Builder SetHostInfo(global::HostInfo.Builder builderForValue) {
      pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
      result.hasHostInfo = true;
      result.hostInfo_ = builderForValue.Build();
      return this;
    }
    /// <summary>
    /// If a non-default HostInfo is already set, the two are merged field by field. For example,
    /// merging a value that sets only one field keeps all the other fields of the current HostInfo.
    /// Otherwise the value is stored as it is.
    /// </summary>
    public Builder MergeHostInfo(global::HostInfo value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      if (result.HasHostInfo &&
          result.hostInfo_ != global::HostInfo.DefaultInstance) {
            result.hostInfo_ = global::HostInfo.CreateBuilder(result.hostInfo_).MergeFrom(value).BuildPartial();
      } else {
        result.hostInfo_ = value;
      }
      result.hasHostInfo = true;
      return this;
    }
    public Builder ClearHostInfo() {
      result.hasHostInfo = false;
      result.hostInfo_ = global::HostInfo.DefaultInstance;
      return this;
    }
    
    /// <summary>
    /// Unlike the message's read-only view, this returns the live list, so edits go straight into
    /// the message being built.
    /// </summary>
    public Google.ProtocolBuffers.Collections.IPopsicleList<ByteString> ChunkChecksumList {
      get { return result.chunkChecksum_; }
    }
    public int ChunkChecksumCount {
      get { return result.ChunkChecksumCount; }
    }
    public ByteString GetChunkChecksum(int index) {
      return result.GetChunkChecksum(index);
    }
    /// <summary>
    /// The index must refer to an existing element; this replaces an entry and never grows the
    /// list.
    /// </summary>
    public Builder SetChunkChecksum(int index, ByteString value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      result.chunkChecksum_[index] = value;
      return this;
    }
    public Builder AddChunkChecksum(ByteString value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      result.chunkChecksum_.Add(value);
      return this;
    }
    public Builder AddRangeChunkChecksum(scg::IEnumerable<ByteString> values) {
      base.AddRange(values, result.chunkChecksum_);
      return this;
    }
    public Builder ClearChunkChecksum() {
      result.chunkChecksum_.Clear();
      return this;
    }
    
    public bool HasStorageContainerAuthorizationToken {
      get { return result.HasStorageContainerAuthorizationToken; }
    }
    public string StorageContainerAuthorizationToken {
      get { return result.StorageContainerAuthorizationToken; }
      set { SetStorageContainerAuthorizationToken(value); }
    }
    public Builder SetStorageContainerAuthorizationToken(string value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      result.hasStorageContainerAuthorizationToken = true;
      result.storageContainerAuthorizationToken_ = value;
      return this;
    }
    /// <summary>
    /// After this, IsInitialized on the built message returns false, because the token is required.
    /// </summary>
    public Builder ClearStorageContainerAuthorizationToken() {
      result.hasStorageContainerAuthorizationToken = false;
      result.storageContainerAuthorizationToken_ = "";
      return this;
    }
  }

}
}
