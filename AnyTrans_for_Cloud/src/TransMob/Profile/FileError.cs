// Generated pattern of ProtoGen 2.4.1; the fields of this message are not known here and are kept as unknown fields.
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace TransMob.Profile {

  [global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
  public sealed partial class FileError : pb::GeneratedMessage<FileError, FileError.Builder> {
    /// <summary>
    /// FileError declares no fields, so everything parsed is held in UnknownFields and written back
    /// unchanged. The default instance is built in the field initializer, before the static
    /// constructor body runs.
    /// </summary>
    private static readonly FileError defaultInstance = new Builder().BuildPartial();
    public static FileError DefaultInstance {
      get { return defaultInstance; }
    }
  
    public override FileError DefaultInstanceForType {
      get { return defaultInstance; }
    }
  
    protected override FileError ThisMessage {
      get { return this; }
    }
  
    public static pbd::MessageDescriptor Descriptor {
      get { return global::TransMob.Profile.Protocol.internal__static_FileError__Descriptor; }
    }
  
    protected override pb::FieldAccess.FieldAccessorTable<FileError, FileError.Builder> InternalFieldAccessors {
      get { return global::TransMob.Profile.Protocol.internal__static_FileError__FieldAccessorTable; }
    }
  
    /// <summary>
    /// There are no required fields, so every instance counts as initialized.
    /// </summary>
    public override bool IsInitialized {
      get { return true; }
    }
  
    public override void WriteTo(pb::CodedOutputStream output) {
      UnknownFields.WriteTo(output);
    }
  
    /// <summary>
    /// The size is exactly the unknown fields' size and is not cached here.
    /// </summary>
    public override int SerializedSize {
      get { return UnknownFields.SerializedSize; }
    }
  
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(FileError prototype) {
      return new Builder().MergeFrom(prototype);
    }
  
    static FileError() {
      // Touching Protocol.Descriptor forces Protocol's static constructor to run, so the
      // descriptor fields used by Descriptor are assigned.
      object.ReferenceEquals(global::TransMob.Profile.Protocol.Descriptor, null);
    }
  
    [global::Google.ProtocolBuffers.ProtocolBufferGeneratedCode("ProtoGen", "2.4.1.555")]
    public sealed partial class Builder : pb::GeneratedBuilder<FileError, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
    
      private FileError result = new FileError();
    
      protected override FileError MessageBeingBuilt {
        get { return result; }
      }
    
      public override Builder Clear() {
        result = new FileError();
        return this;
      }
    
      public override Builder Clone() {
        return new Builder().MergeFrom(result);
      }
    
      public override pbd::MessageDescriptor DescriptorForType {
        get { return global::TransMob.Profile.FileError.Descriptor; }
      }
    
      public override FileError DefaultInstanceForType {
        get { return global::TransMob.Profile.FileError.DefaultInstance; }
      }
    
      public override FileError BuildPartial() {
        if (result == null) {
          throw new global::System.InvalidOperationException("build() has already been called on this Builder");
        }
        FileError returnMe = result;
        // The builder now holds null, so any further BuildPartial on it throws.
        result = null;
        return returnMe;
      }
    
      public override Builder MergeFrom(pb::IMessage other) {
        if (other is FileError) {
          return MergeFrom((FileError) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
    
      public override Builder MergeFrom(FileError other) {
        // The shared default instance carries no unknown fields, so merging it is skipped.
        if (other == global::TransMob.Profile.FileError.DefaultInstance) return this;
        this.MergeUnknownFields(other.UnknownFields);
        return this;
      }
    
      public override Builder MergeFrom(pb::CodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
    
      public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        pb::UnknownFieldSet.Builder unknownFields = null;
        uint tag;
        // The loop stops at end of input (tag 0) or at an end-group tag. Every other tag, whatever
        // its field number, is stored as an unknown field.
        while ((tag = input.ReadTag()) != 0 && !pb::WireFormat.IsEndGroupTag(tag)) {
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
