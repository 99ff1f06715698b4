// Generated pattern of ProtoGen 2.4.1; the fields of this message are not known here and are kept as unknown fields.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

[global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
public sealed partial class HostInfo : pb::GeneratedMessage<HostInfo, HostInfo.Builder> {
  /// <summary>
  /// Built once from a fresh Builder, whose message is handed over by BuildPartial; that builder is
  /// not used again.
  /// </summary>
  private static readonly HostInfo defaultInstance = new Builder().BuildPartial();
  public static HostInfo DefaultInstance {
    get { return defaultInstance; }
  }
  
  public override HostInfo DefaultInstanceForType {
    get { return defaultInstance; }
  }
  
  protected override HostInfo ThisMessage {
    get { return this; }
  }
  
  public static pbd::MessageDescriptor Descriptor {
    get { return global::Protocol.internal__static_HostInfo__Descriptor; }
  }
  
  protected override pb::FieldAccess.FieldAccessorTable<HostInfo, HostInfo.Builder> InternalFieldAccessors {
    get { return global::Protocol.internal__static_HostInfo__FieldAccessorTable; }
  }
  
  public override bool IsInitialized {
    get { return true; }
  }
  
  /// <summary>
  /// With no declared fields, the output is exactly the unknown fields that were read or merged.
  /// SerializedSize reports the same set.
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
  public static Builder CreateBuilder(HostInfo prototype) {
    return new Builder().MergeFrom(prototype);
  }
  
  /// <summary>
  /// Touching Protocol.Descriptor makes Protocol's static constructor run first, so Descriptor and
  /// the accessor table are set before any use here.
  /// </summary>
  static HostInfo() {
    object.ReferenceEquals(global::Protocol.Descriptor, null);
  }
  
  [global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
  public sealed partial class Builder : pb::GeneratedBuilder<HostInfo, Builder> {
    protected override Builder ThisBuilder {
      get { return this; }
    }
    
    private HostInfo result = new HostInfo();
    
    protected override HostInfo MessageBeingBuilt {
      get { return result; }
    }
    
    public override Builder Clear() {
      result = new HostInfo();
      return this;
    }
    
    public override Builder Clone() {
      return new Builder().MergeFrom(result);
    }
    
    public override pbd::MessageDescriptor DescriptorForType {
      get { return global::HostInfo.Descriptor; }
    }
    
    public override HostInfo DefaultInstanceForType {
      get { return global::HostInfo.DefaultInstance; }
    }
    
    /// <summary>
    /// Hands the message over and clears result, so one Builder builds once; calling again throws
    /// InvalidOperationException.
    /// </summary>
    public override HostInfo BuildPartial() {
      if (result == null) {
        throw new global::System.InvalidOperationException("build() has already been called on this Builder");
      }
      HostInfo returnMe = result;
      result = null;
      return returnMe;
    }
    
    public override Builder MergeFrom(pb::IMessage other) {
      if (other is HostInfo) {
        return MergeFrom((HostInfo) other);
      } else {
        base.MergeFrom(other);
        return this;
      }
    }
    
    public override Builder MergeFrom(HostInfo other) {
      // The default instance is matched by reference and adds nothing, so it is skipped.
      if (other == global::HostInfo.DefaultInstance) return this;
      this.MergeUnknownFields(other.UnknownFields);
      return this;
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input) {
      return MergeFrom(input, pb::ExtensionRegistry.Empty);
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      pb::UnknownFieldSet.Builder unknownFields = null;
      uint tag;
      // Tag 0 is the end of input. An end-group tag ends the group this message was read from.
      while ((tag = input.ReadTag()) != 0 && !pb::WireFormat.IsEndGroupTag(tag)) {
        // Made only when a tag is read, so an empty stream leaves UnknownFields untouched. Fields
        // already held are kept, and new ones are added to them.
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
