/*
 * Holds an error report for one storage container as a protocol buffer message, with a key string
 * as field 1 and a nested ErrorResponse as field 2. Callers only read the message; all writing
 * goes through the nested Builder, which fills one private message and hands it over on
 * BuildPartial. Every ParseFrom overload creates a builder, merges wire data into it and calls
 * BuildParsed. Serialization computes the byte size once and caches it, then writes the set fields
 * in field-number order, followed by any unknown fields kept from parsing.
 */
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;
public sealed class StorageContainerError : pb::GeneratedMessage<StorageContainerError, StorageContainerError.Builder> {
  public StorageContainerError() { }
  /// <summary>
  /// Set once by the static constructor to a message with neither field set.
  /// </summary>
  private static readonly StorageContainerError defaultInstance;
  public static StorageContainerError DefaultInstance {
    get { return defaultInstance; }
  }

  public override StorageContainerError DefaultInstanceForType {
    get { return defaultInstance; }
  }
  
  protected override StorageContainerError ThisMessage {
    get { return this; }
  }
  
  public static pbd::MessageDescriptor Descriptor {
    get { return global::Protocol.internal__static_StorageContainerError__Descriptor; }
  }
  
  protected override pb::FieldAccess.FieldAccessorTable<StorageContainerError, StorageContainerError.Builder> InternalFieldAccessors {
    get { return global::Protocol.internal__static_StorageContainerError__FieldAccessorTable; }
  }
  
  public const int StorageContainerKeyFieldNumber = 1;
  private bool hasStorageContainerKey;
  public bool HasStorageContainerKey {
    get { return hasStorageContainerKey; }
  }
  /// <summary>
  /// Starts as the empty string, so the getter never returns null; HasStorageContainerKey is what
  /// tells an unset key from a key set to "".
  /// </summary>
  private string storageContainerKey_ = "";
  public string StorageContainerKey {
    get { return storageContainerKey_; }
  }
  
  public const int ErrorResponseFieldNumber = 2;
  private bool hasErrorResponse;
  public bool HasErrorResponse {
    get { return hasErrorResponse; }
  }
  /// <summary>
  /// Starts as the shared ErrorResponse default, so reading an unset field gives an empty message
  /// instead of null.
  /// </summary>
  private global::ErrorResponse errorResponse_ = global::ErrorResponse.DefaultInstance;
  public global::ErrorResponse ErrorResponse {
    get { return errorResponse_; }
  }
  
  /// <summary>
  /// Both fields are required, and the nested message must also pass its own required-field check.
  /// </summary>
  public override bool IsInitialized {
    get {
      if (!hasStorageContainerKey) return false;
      if (!hasErrorResponse) return false;
      if (!ErrorResponse.IsInitialized) return false;
      return true;
    }
  }
  
  public override void WriteTo(pb::CodedOutputStream output) {
    int size = SerializedSize;
    // Field 1 is written as a length-delimited string, which gives wire tag (1 << 3) | 2 = 10, the
    // tag the parser matches.
    if (HasStorageContainerKey) {
      output.WriteString(1, StorageContainerKey);
    }
    if (HasErrorResponse) {
      output.WriteMessage(2, ErrorResponse);
    }
    // Unknown fields are written back so data from a newer schema survives a parse-and-write round
    // trip.
    UnknownFields.WriteTo(output);
  }
  
  /// <summary>
  /// -1 means the size has not been computed yet; the first read stores the total, and later reads
  /// return it without walking the fields again.
  /// </summary>
  private int memoizedSerializedSize = -1;
  public override int SerializedSize {
    get {
      int size = memoizedSerializedSize;
      if (size != -1) return size;
      
      size = 0;
      if (HasStorageContainerKey) {
        size += pb::CodedOutputStream.ComputeStringSize(1, StorageContainerKey);
      }
      if (HasErrorResponse) {
        size += pb::CodedOutputStream.ComputeMessageSize(2, ErrorResponse);
      }
      size += UnknownFields.SerializedSize;
      memoizedSerializedSize = size;
      return size;
    }
  }
  public static StorageContainerError ParseFrom(pb::ByteString data) {
    return CreateBuilder().MergeFrom(data).BuildParsed();
  }
  public static StorageContainerError ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
  }
  public static StorageContainerError ParseFrom(byte[] data) {
    return CreateBuilder().MergeFrom(data).BuildParsed();
  }
  public static StorageContainerError ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
  }
  public static StorageContainerError ParseFrom(global::System.IO.Stream input) {
    return CreateBuilder().MergeFrom(input).BuildParsed();
  }
  public static StorageContainerError ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
  }
  /// <summary>
  /// Reads a length prefix first, so several messages can be read one after another from the same
  /// stream.
  /// </summary>
  public static StorageContainerError ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
  }
  public static StorageContainerError ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
  }
  public static StorageContainerError ParseFrom(pb::CodedInputStream input) {
    return CreateBuilder().MergeFrom(input).BuildParsed();
  }
  public static StorageContainerError ParseFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
    return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
  }
  
  public static Builder CreateBuilder() { return new Builder(); }
  /// <summary>
  /// Copies this message's fields into a new builder, so changes made through the builder do not
  /// affect this instance.
  /// </summary>
  public override Builder ToBuilder() { return CreateBuilder(this); }
  public override Builder CreateBuilderForType() { return new Builder(); }
  public static Builder CreateBuilder(StorageContainerError prototype) {
    return new Builder().MergeFrom(prototype);
  }

  static StorageContainerError() {
    // BuildPartial skips the required-field check, which a message with no fields set would fail.
    defaultInstance = new Builder().BuildPartial();
    // The comparison result is thrown away; reading Protocol.Descriptor makes sure Protocol's
    // static initialization has run.
    object.ReferenceEquals(global::Protocol.Descriptor, null);
  }
  
  public sealed class Builder : pb::GeneratedBuilder<StorageContainerError, Builder> {
    protected override Builder ThisBuilder {
      get { return this; }
    }
    public Builder() {}
    
    /// <summary>
    /// The one message this builder fills; it becomes null once BuildPartial hands it out.
    /// </summary>
    StorageContainerError result = new StorageContainerError();
    
    protected override StorageContainerError MessageBeingBuilt {
      get { return result; }
    }
    
    public override Builder Clear() {
      // A fresh message replaces the old one, which also makes a builder usable again after it has
      // built.
      result = new StorageContainerError();
      return this;
    }
    
    public override Builder Clone() {
      return new Builder().MergeFrom(result);
    }
    
    public override pbd::MessageDescriptor DescriptorForType {
      get { return global::StorageContainerError.Descriptor; }
    }
    
    public override global::StorageContainerError DefaultInstanceForType {
      get { return global::StorageContainerError.DefaultInstance; }
    }
    
    public override global::StorageContainerError BuildPartial() {
      // A null result means the message was already returned; throwing stops later setters from
      // changing a message someone else now holds.
      if (result == null) {
        throw new global::System.InvalidOperationException("build() has already been called on this Builder");
      }
      global::StorageContainerError returnMe = result;
      result = null;
      return returnMe;
    }
    
    public override Builder MergeFrom(pb::IMessage other) {
      // A message of the same type takes the typed field-by-field merge; any other message goes to
      // the base class's generic merge.
      if (other is StorageContainerError) {
        return MergeFrom((StorageContainerError) other);
      } else {
        base.MergeFrom(other);
        return this;
      }
    }
    
    public override Builder MergeFrom(StorageContainerError other) {
      // The comparison is by reference, so merging the shared default instance changes nothing.
      if (other == global::StorageContainerError.DefaultInstance) return this;
      if (other.HasStorageContainerKey) {
        StorageContainerKey = other.StorageContainerKey;
      }
      if (other.HasErrorResponse) {
        // A set nested message is merged into the current one, not swapped in.
        MergeErrorResponse(other.ErrorResponse);
      }
      this.MergeUnknownFields(other.UnknownFields);
      return this;
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input) {
      return MergeFrom(input, pb::ExtensionRegistry.Empty);
    }
    
    public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      pb::UnknownFieldSet.Builder unknownFields = null;
      uint tag;
      // A tag is the field number shifted left 3 bits, combined with the wire type: 10 is field 1
      // and 18 is field 2, both length-delimited; ReadTag returns 0 at the end of input.
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          case 0: {
            if (unknownFields != null) {
              this.UnknownFields = unknownFields.Build();
            }
            return this;
          }
          default: {
            // An end-group tag means this message was read as a group, so control goes back to the
            // enclosing parser.
            if (pb::WireFormat.IsEndGroupTag(tag)) {
              if (unknownFields != null) {
                this.UnknownFields = unknownFields.Build();
              }
              return this;
            }
            if (unknownFields == null) {
              // Created only when the first unknown tag appears, starting from the unknown fields
              // already held so they accumulate across merges.
              unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
            }
            ParseUnknownField(input, unknownFields, extensionRegistry, tag);
            break;
          }
          case 10: {
            StorageContainerKey = input.ReadString();
            break;
          }
          case 18: {
            global::ErrorResponse.Builder subBuilder = global::ErrorResponse.CreateBuilder();
            // If field 2 appears more than once, each later copy is merged on top of the earlier
            // one.
            if (HasErrorResponse) {
              subBuilder.MergeFrom(ErrorResponse);
            }
            input.ReadMessage(subBuilder, extensionRegistry);
            // BuildPartial leaves the nested required-field check to this message's IsInitialized.
            ErrorResponse = subBuilder.BuildPartial();
            break;
          }
        }
      }
      
      // Reached when input runs out, so unknown fields collected up to then are still stored.
      if (unknownFields != null) {
        this.UnknownFields = unknownFields.Build();
      }
      return this;
    }
    
    
    public bool HasStorageContainerKey {
      get { return result.HasStorageContainerKey; }
    }
    public string StorageContainerKey {
      get { return result.StorageContainerKey; }
      set { SetStorageContainerKey(value); }
    }
    public Builder SetStorageContainerKey(string value) {
      // Null is rejected, but an empty string is accepted and still marks the field as set.
      pb::ThrowHelper.ThrowIfNull(value, "value");
      result.hasStorageContainerKey = true;
      result.storageContainerKey_ = value;
      return this;
    }
    public Builder ClearStorageContainerKey() {
      result.hasStorageContainerKey = false;
      // Restores the same default the field starts with, so the message looks as if the key was
      // never set.
      result.storageContainerKey_ = "";
      return this;
    }
    
    public bool HasErrorResponse {
      get { return result.HasErrorResponse; }
    }
    public global::ErrorResponse ErrorResponse {
      get { return result.ErrorResponse; }
      set { SetErrorResponse(value); }
    }
    public Builder SetErrorResponse(global::ErrorResponse value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      result.hasErrorResponse = true;
      result.errorResponse_ = value;
      return this;
    }
    public Builder SetErrorResponse(global::ErrorResponse.Builder builderForValue) {
      pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
      result.hasErrorResponse = true;
      // Build, unlike BuildPartial, checks the nested message's required fields before storing it.
      result.errorResponse_ = builderForValue.Build();
      return this;
    }
    public Builder MergeErrorResponse(global::ErrorResponse value) {
      pb::ThrowHelper.ThrowIfNull(value, "value");
      // When the field is unset or still holds the shared default, the incoming value is stored as
      // is; otherwise a copy of the current value is made and the incoming one is merged into it.
      if (result.HasErrorResponse &&
          result.errorResponse_ != global::ErrorResponse.DefaultInstance) {
          result.errorResponse_ =
            global::ErrorResponse.CreateBuilder(result.errorResponse_).MergeFrom(value).BuildPartial();
      } else {
        result.errorResponse_ = value;
      }
      result.hasErrorResponse = true;
      return this;
    }
    public Builder ClearErrorResponse() {
      result.hasErrorResponse = false;
      result.errorResponse_ = global::ErrorResponse.DefaultInstance;
      return this;
    }
  }
}
