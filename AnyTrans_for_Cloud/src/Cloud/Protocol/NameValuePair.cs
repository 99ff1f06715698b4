// Generated pattern of ProtoGen 2.4.1; the fields of this message are not known here and are kept as unknown fields.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace Cloud.Protocol {

  [global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
  public sealed partial class NameValuePair : pb::GeneratedMessage<NameValuePair, NameValuePair.Builder> {
    /// <summary>
    /// Built once from an empty builder; merging it is treated as a no-op.
    /// </summary>
    private static readonly NameValuePair defaultInstance = new Builder().BuildPartial();
    public static NameValuePair DefaultInstance {
      get { return defaultInstance; }
    }
  
    public override NameValuePair DefaultInstanceForType {
      get { return defaultInstance; }
    }
  
    protected override NameValuePair ThisMessage {
      get { return this; }
    }
  
    public static pbd::MessageDescriptor Descriptor {
      get { return global::Cloud.Protocol.Protocol.internal__static_NameValuePair__Descriptor; }
    }
  
    protected override pb::FieldAccess.FieldAccessorTable<NameValuePair, NameValuePair.Builder> InternalFieldAccessors {
      get { return global::Cloud.Protocol.Protocol.internal__static_NameValuePair__FieldAccessorTable; }
    }
  
    /// <summary>
    /// No required fields, so this is always true.
    /// </summary>
    public override bool IsInitialized {
      get { return true; }
    }
  
    /// <summary>
    /// Writes back just the unknown fields that were read, keeping their contents on a round trip.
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
    public static Builder CreateBuilder(NameValuePair prototype) {
      return new Builder().MergeFrom(prototype);
    }
  
    /// <summary>
    /// Reading Protocol.Descriptor makes Protocol's static constructor run first, so Descriptor and
    /// InternalFieldAccessors return set values.
    /// </summary>
    static NameValuePair() {
      object.ReferenceEquals(global::Cloud.Protocol.Protocol.Descriptor, null);
    }
  
    [global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
    public sealed partial class Builder : pb::GeneratedBuilder<NameValuePair, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
    
      private NameValuePair result = new NameValuePair();
    
      protected override NameValuePair MessageBeingBuilt {
        get { return result; }
      }
    
      public override Builder Clear() {
        result = new NameValuePair();
        return this;
      }
    
      /// <summary>
      /// Merges into a new builder, so the copy does not share result.
      /// </summary>
      public override Builder Clone() {
        return new Builder().MergeFrom(result);
      }
    
      public override pbd::MessageDescriptor DescriptorForType {
        get { return global::Cloud.Protocol.NameValuePair.Descriptor; }
      }
    
      public override NameValuePair DefaultInstanceForType {
        get { return global::Cloud.Protocol.NameValuePair.DefaultInstance; }
      }
    
      /// <summary>
      /// Gives away result and nulls it. Calling again throws unless Clear has made a fresh
      /// message.
      /// </summary>
      public override NameValuePair BuildPartial() {
        if (result == null) {
          throw new global::System.InvalidOperationException("build() has already been called on this Builder");
        }
        NameValuePair returnMe = result;
        result = null;
        return returnMe;
      }
    
      public override Builder MergeFrom(pb::IMessage other) {
        if (other is NameValuePair) {
          return MergeFrom((NameValuePair) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
    
      public override Builder MergeFrom(NameValuePair other) {
        // Reference check against the default instance skips a merge that would add nothing.
        if (other == global::Cloud.Protocol.NameValuePair.DefaultInstance) return this;
        this.MergeUnknownFields(other.UnknownFields);
        return this;
      }
    
      public override Builder MergeFrom(pb::CodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
    
      public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        pb::UnknownFieldSet.Builder unknownFields = null;
        uint tag;
        // Stops at end of input (tag 0) or at an end-group tag belonging to an enclosing group.
        // All tags are kept as unknown fields.
        while ((tag = input.ReadTag()) != 0 && !pb::WireFormat.IsEndGroupTag(tag)) {
          // Made only when a tag arrives, starting from the existing unknown fields, so empty
          // input changes nothing.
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

}
