/*
 * Holds the result of one method call as an immutable protocol-buffer message: a URL, a numeric
 * status code and status line, three lists of NameValuePair, a byte body, an optional nested
 * ErrorResponse, a client checksum and a token. Data arrives through the nested Builder, either
 * from its setters or from the static ParseFrom methods, which run the builder's tag-by-tag
 * MergeFrom over the input. The builder writes straight into the private fields of its one result
 * instance, and BuildPartial freezes the lists and hands that instance out. WriteTo and
 * SerializedSize walk the fields in the same order, and the size is cached after the first read.
 * IsInitialized decides which messages count as complete.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace Cloud.Protocol {

  #region Messages

  /// <summary>
  /// Instances expose only getters; the private fields are written only by the nested Builder. A
  /// field's Has flag, not its value, records whether it was set, so an empty string or a zero that
  /// was set on purpose still goes on the wire.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class MethodCompletionInfo : pb::GeneratedMessage<MethodCompletionInfo, MethodCompletionInfo.Builder> {
    public MethodCompletionInfo() { }
    /// <summary>
    /// Built from an empty builder, so every Has flag is false and every list is empty and frozen.
    /// MergeFrom compares against this exact object by reference so it can skip merging a message
    /// with nothing set.
    /// </summary>
    private static readonly MethodCompletionInfo defaultInstance = new Builder().BuildPartial();

    public static MethodCompletionInfo DefaultInstance {
      get { return MethodCompletionInfo.defaultInstance; }
    }

    public override MethodCompletionInfo DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override MethodCompletionInfo ThisMessage {
      get { return this; }
    }

    /// <summary>
    /// The descriptor and the accessor table both come from the shared Protocol class; the static
    /// constructor below touches that class so its initialization has run.
    /// </summary>
    public static pbd::MessageDescriptor Descriptor {
      get { return global::Cloud.Protocol.Protocol.internal__static_MethodCompletionInfo__Descriptor; }
    }

    protected override pb::FieldAccess.FieldAccessorTable<MethodCompletionInfo, MethodCompletionInfo.Builder> InternalFieldAccessors {
      get { return global::Cloud.Protocol.Protocol.internal__static_MethodCompletionInfo__FieldAccessorTable; }
    }

	  /// <summary>
	  /// WriteTo and IsInitialized test hasUrl, not the value. Url returns "" both when it is unset
	  /// and when it was set to "", so a caller that needs to tell these apart must check HasUrl.
	  /// </summary>
	  public const int UrlFieldNumber = 1;
    private bool hasUrl;
    public bool HasUrl {
	    get { return hasUrl; }
    }
    private string url_ = "";
				    public string Url {
				        get { return url_; }
			    }
      
    /// <summary>
    /// The value is a uint, which is why this property and the builder's setter carry
    /// CLSCompliant(false). It is written as a varint, so a value below 128 takes one byte and 200
    /// takes two.
    /// </summary>
    public const int ResponseStatusCodeFieldNumber = 2;
    private bool hasResponseStatusCode;
    private uint responseStatusCode_;
    public bool HasResponseStatusCode {
      get { return hasResponseStatusCode; }
    }
    [global::System.CLSCompliant(false)]
    public uint ResponseStatusCode {
			get { return responseStatusCode_; }
    }
    
    public const int ResponseStatusLineFieldNumber = 3;
    private bool hasResponseStatusLine;
    private string responseStatusLine_ = "";
    public bool HasResponseStatusLine {
      get { return hasResponseStatusLine; }
    }
    public string ResponseStatusLine {
			get { return responseStatusLine_; }
    }
    
    /// <summary>
    /// The three repeated fields start as mutable PopsicleLists, and BuildPartial freezes them, so
    /// a built message's list cannot be changed through the IList it returns. Repeated fields have
    /// no Has flag: an empty list simply writes nothing.
    /// </summary>
    public const int VendorResponseHeadersFieldNumber = 4;
    private pbc::PopsicleList<global::Cloud.Protocol.NameValuePair> vendorResponseHeaders_ = new pbc::PopsicleList<global::Cloud.Protocol.NameValuePair>();
    public scg::IList<global::Cloud.Protocol.NameValuePair> VendorResponseHeadersList {
      get { return vendorResponseHeaders_; }
    }
    public int VendorResponseHeadersCount {
      get { return vendorResponseHeaders_.Count; }
    }
    /// <summary>
    /// Index checking is left to the list indexer; no range check is done here.
    /// </summary>
    public global::Cloud.Protocol.NameValuePair GetVendorResponseHeaders(int index) {
      return vendorResponseHeaders_[index];
    }
    
    public const int ResponseBodyFieldNumber = 5;
    private bool hasResponseBody;
    private pb::ByteString responseBody_ = pb::ByteString.Empty;
    public bool HasResponseBody {
      get { return hasResponseBody; }
    }
    /// <summary>
    /// Defaults to ByteString.Empty, so the getter never returns null; only HasResponseBody tells
    /// an empty body that was sent from one that is absent.
    /// </summary>
    public pb::ByteString ResponseBody {
			get { return responseBody_; }
    }
    
    public const int ErrorFieldNumber = 6;
    private bool hasError;
    /// <summary>
    /// error_ starts as ErrorResponse.DefaultInstance rather than null, so Error can be read safely
    /// even when HasError is false.
    /// </summary>
    private global::Cloud.Protocol.ErrorResponse error_ = global::Cloud.Protocol.ErrorResponse.DefaultInstance;
    public bool HasError {
      get { return hasError; }
    }
    public global::Cloud.Protocol.ErrorResponse Error {
			get { return error_; }
    }
    
    public const int ClientComputedMd5FieldNumber = 7;
    private bool hasClientComputedMd5;
    private pb::ByteString clientComputedMd5_ = pb::ByteString.Empty;
    public bool HasClientComputedMd5 {
      get { return hasClientComputedMd5; }
    }
    public pb::ByteString ClientComputedMd5 {
			get { return clientComputedMd5_; }
    }
    
    public const int VendorNvPairsFieldNumber = 8;
    private pbc::PopsicleList<global::Cloud.Protocol.NameValuePair> vendorNvPairs_ = new pbc::PopsicleList<global::Cloud.Protocol.NameValuePair>();
    public scg::IList<global::Cloud.Protocol.NameValuePair> VendorNvPairsList {
      get { return vendorNvPairs_; }
    }
    public int VendorNvPairsCount {
      get { return vendorNvPairs_.Count; }
    }
    public global::Cloud.Protocol.NameValuePair GetVendorNvPairs(int index) {
      return vendorNvPairs_[index];
    }
    
    public const int ClientNvPairsFieldNumber = 9;
    private pbc::PopsicleList<global::Cloud.Protocol.NameValuePair> clientNvPairs_ = new pbc::PopsicleList<global::Cloud.Protocol.NameValuePair>();
    public scg::IList<global::Cloud.Protocol.NameValuePair> ClientNvPairsList {
      get { return clientNvPairs_; }
    }
    public int ClientNvPairsCount {
      get { return clientNvPairs_.Count; }
    }
    public global::Cloud.Protocol.NameValuePair GetClientNvPairs(int index) {
      return clientNvPairs_[index];
    }
    
    public const int StorageContainerAuthorizationTokenFieldNumber = 10;
    private bool hasStorageContainerAuthorizationToken;
    private string storageContainerAuthorizationToken_ = "";
    public bool HasStorageContainerAuthorizationToken {
      get { return hasStorageContainerAuthorizationToken; }
    }
    public string StorageContainerAuthorizationToken {
			get { return storageContainerAuthorizationToken_; }
    }
    
    /// <summary>
    /// Only Url, ResponseStatusCode and StorageContainerAuthorizationToken are required; the status
    /// line, body, checksum and Error may be missing. Each nested NameValuePair must itself be
    /// initialized, and Error is checked only when it is present. For example, a message with only
    /// Url and ResponseStatusCode set returns false here, so BuildParsed rejects it.
    /// </summary>
    public override bool IsInitialized {
      get {
        if (!hasUrl) return false;
        if (!hasResponseStatusCode) return false;
        if (!hasStorageContainerAuthorizationToken) return false;
        foreach (global::Cloud.Protocol.NameValuePair element in VendorResponseHeadersList) {
          if (!element.IsInitialized) return false;
        }
        if (HasError) {
          if (!Error.IsInitialized) return false;
        }
        foreach (global::Cloud.Protocol.NameValuePair element in VendorNvPairsList) {
          if (!element.IsInitialized) return false;
        }
        foreach (global::Cloud.Protocol.NameValuePair element in ClientNvPairsList) {
          if (!element.IsInitialized) return false;
        }
        return true;
      }
    }
    
    /// <summary>
    /// Fields go out in ascending field number, each one only when its Has flag is set or its list
    /// has elements, and unknown fields kept from parsing come last. This order and these
    /// conditions must match SerializedSize field for field, because an enclosing message uses that
    /// size as the length prefix.
    /// </summary>
    public override void WriteTo(pb::CodedOutputStream output) {
      int size = SerializedSize;
      if (hasUrl) {
        output.WriteString(1, Url);
      }
      if (hasResponseStatusCode) {
        output.WriteUInt32(2, ResponseStatusCode);
      }
      if (hasResponseStatusLine) {
        output.WriteString(3, ResponseStatusLine);
      }
      foreach (global::Cloud.Protocol.NameValuePair element in VendorResponseHeadersList) {
        output.WriteMessage(4, element);
      }
      if (hasResponseBody) {
        output.WriteBytes(5, ResponseBody);
      }
      if (hasError) {
        output.WriteMessage(6, Error);
      }
      if (hasClientComputedMd5) {
        output.WriteBytes(7, ClientComputedMd5);
      }
      foreach (global::Cloud.Protocol.NameValuePair element in VendorNvPairsList) {
        output.WriteMessage(8, element);
      }
      foreach (global::Cloud.Protocol.NameValuePair element in ClientNvPairsList) {
        output.WriteMessage(9, element);
      }
      if (hasStorageContainerAuthorizationToken) {
        output.WriteString(10, StorageContainerAuthorizationToken);
      }
      UnknownFields.WriteTo(output);
    }
      	  
    /// <summary>
    /// -1 means "not yet computed", since a real size can't be negative. The first read computes
    /// and stores the total, and later reads return it straight away.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        // Worked example: Url "abc" costs one tag byte, one length byte and three data bytes, 5 in
        // all. ResponseStatusCode 200 costs one tag byte plus a two-byte varint, 3 in all. With
        // nothing else set, the total is 8.
        size = 0;
        if (hasUrl) {
          size += pb::CodedOutputStream.ComputeStringSize(1, Url);
        }
        if (hasResponseStatusCode) {
          size += pb::CodedOutputStream.ComputeUInt32Size(2, ResponseStatusCode);
        }
        if (hasResponseStatusLine) {
          size += pb::CodedOutputStream.ComputeStringSize(3, ResponseStatusLine);
        }
        foreach (global::Cloud.Protocol.NameValuePair element in VendorResponseHeadersList) {
          size += pb::CodedOutputStream.ComputeMessageSize(4, element);
        }
        if (hasResponseBody) {
          size += pb::CodedOutputStream.ComputeBytesSize(5, ResponseBody);
        }
        if (hasError) {
          size += pb::CodedOutputStream.ComputeMessageSize(6, Error);
        }
        if (hasClientComputedMd5) {
          size += pb::CodedOutputStream.ComputeBytesSize(7, ClientComputedMd5);
        }
        foreach (global::Cloud.Protocol.NameValuePair element in VendorNvPairsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(8, element);
        }
        foreach (global::Cloud.Protocol.NameValuePair element in ClientNvPairsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(9, element);
        }
        if (hasStorageContainerAuthorizationToken) {
          size += pb::CodedOutputStream.ComputeStringSize(10, StorageContainerAuthorizationToken);
        }
        // Unknown fields picked up while parsing are counted too, matching the
        // UnknownFields.WriteTo call at the end of WriteTo.
        size += UnknownFields.SerializedSize;
        memoizedSerializedSize = size;
        return size;
      }
    }
    /// <summary>
    /// Every ParseFrom overload takes the same path: a fresh builder merges the input, then
    /// BuildParsed checks IsInitialized. If a required field is missing it throws rather than
    /// return a partial message. The overloads that take an ExtensionRegistry pass it down to the
    /// nested message reads.
    /// </summary>
    public static MethodCompletionInfo ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// The Delimited variants first read a varint length and then only that many bytes, so several
    /// messages can share one stream.
    /// </summary>
    public static MethodCompletionInfo ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static MethodCompletionInfo ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(pb::CodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static MethodCompletionInfo ParseFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// CreateBuilder(prototype) and ToBuilder copy the set fields of an existing message into a new
    /// builder. The lists get new containers, so editing the builder leaves the original message
    /// unchanged.
    /// </summary>
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(MethodCompletionInfo prototype) {
      return (Builder) new Builder().MergeFrom(prototype);
    }

          /// <summary>
          /// Reading Protocol.Descriptor makes the Protocol class's type initializer run when this
          /// type is first initialized. The comparison's result is thrown away; only the access
          /// matters.
          /// </summary>
          static MethodCompletionInfo() {
      object.ReferenceEquals(global::Cloud.Protocol.Protocol.Descriptor, null);
    }
  
    /// <summary>
    /// Owns one MethodCompletionInfo in result and changes its private fields directly; every
    /// setter returns the builder so calls can be chained. Once BuildPartial has handed result out,
    /// the builder is spent until Clear installs a fresh instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilder<MethodCompletionInfo, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      private MethodCompletionInfo result = new MethodCompletionInfo();
      protected override MethodCompletionInfo MessageBeingBuilt {
          get { return result; }
      }

      /// <summary>
      /// Replaces the instance instead of resetting each field, which also makes the builder usable
      /// again after BuildPartial.
      /// </summary>
      public override Builder Clear() {
        result = new MethodCompletionInfo();
        return this;
      }

      /// <summary>
      /// Copies through MergeFrom, so the clone gets its own result and lists, while the nested
      /// messages inside them are shared by reference.
      /// </summary>
      public override Builder Clone() {
        return new Builder().MergeFrom(result);
      }

      public override pbd::MessageDescriptor DescriptorForType {
        get { return global::Cloud.Protocol.MethodCompletionInfo.Descriptor; }
      }

      public override MethodCompletionInfo DefaultInstanceForType {
        get { return global::Cloud.Protocol.MethodCompletionInfo.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezing the lists before handing result over keeps later list edits from reaching the
      /// built message. Setting result to null detaches this builder from that message, and a
      /// second call hits the exception above. No IsInitialized check happens here; Build and
      /// BuildParsed add that check.
      /// </summary>
      public override MethodCompletionInfo BuildPartial() {
        if (result == null) {
          throw new global::System.InvalidOperationException("build() has already been called on this Builder");
        }
        result.vendorResponseHeaders_.MakeReadOnly();
        result.vendorNvPairs_.MakeReadOnly();
        result.clientNvPairs_.MakeReadOnly();
        MethodCompletionInfo returnMe = result;
        result = null;
        return returnMe;
      }
      
      /// <summary>
      /// A message of any other type goes to the base class's merge; only a MethodCompletionInfo
      /// takes the field-by-field path below.
      /// </summary>
      public override Builder MergeFrom(pb::IMessage other) {
        if (other is MethodCompletionInfo) {
          return MergeFrom((MethodCompletionInfo) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      /// <summary>
      /// Merge rules: a singular field that is set in other overwrites this one, Error is merged
      /// through MergeError, and each repeated list is appended to, never replaced. For example,
      /// merging a message with two client pairs into a builder that holds one leaves three, in
      /// that order.
      /// </summary>
      public override Builder MergeFrom(MethodCompletionInfo other) {
        if (other == global::Cloud.Protocol.MethodCompletionInfo.DefaultInstance) return this;
        if (other.HasUrl) {
          Url = other.Url;
        }
        if (other.HasResponseStatusCode) {
          ResponseStatusCode = other.ResponseStatusCode;
        }
        if (other.HasResponseStatusLine) {
          ResponseStatusLine = other.ResponseStatusLine;
        }
        if (other.vendorResponseHeaders_.Count != 0) {
          base.AddRange(other.vendorResponseHeaders_, result.vendorResponseHeaders_);
        }
        if (other.HasResponseBody) {
          ResponseBody = other.ResponseBody;
        }
        if (other.HasError) {
          MergeError(other.Error);
        }
        if (other.HasClientComputedMd5) {
          ClientComputedMd5 = other.ClientComputedMd5;
        }
        if (other.vendorNvPairs_.Count != 0) {
          base.AddRange(other.vendorNvPairs_, result.vendorNvPairs_);
        }
        if (other.clientNvPairs_.Count != 0) {
          base.AddRange(other.clientNvPairs_, result.clientNvPairs_);
        }
        if (other.HasStorageContainerAuthorizationToken) {
          StorageContainerAuthorizationToken = other.StorageContainerAuthorizationToken;
        }
        // other's unknown fields are combined with this builder's, so data this type does not
        // recognize survives the merge.
        this.MergeUnknownFields(other.UnknownFields);
        return this;
      }
      
      public override Builder MergeFrom(pb::CodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }

      /// <summary>
      /// Reads tag after tag until ReadTag returns 0 at the end of the input. Each tag packs the
      /// field number shifted left three bits with the wire type in the low bits. So 10 is field 1
      /// as length-delimited data, 16 is field 2 as a varint, and 82 is field 10 as
      /// length-delimited data.
      /// </summary>
      public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        pb::UnknownFieldSet.Builder unknownFields = null;
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
          switch (tag) {
            // If a scalar field appears more than once in the input it is just set again, so the
            // last occurrence wins.
            case 10: {
              Url = input.ReadString();
              break;
            }
            case 16: {
              ResponseStatusCode = input.ReadUInt32();
              break;
            }
            case 26: {
              ResponseStatusLine = input.ReadString();
              break;
            }
            // Each field-4 entry is parsed into its own NameValuePair and appended, so entries
            // pile up. BuildPartial skips the per-element check; BuildParsed on the outer message
            // covers it through IsInitialized.
            case 34: {
              global::Cloud.Protocol.NameValuePair.Builder subBuilder = global::Cloud.Protocol.NameValuePair.CreateBuilder();
              input.ReadMessage(subBuilder, extensionRegistry);
              AddVendorResponseHeaders(subBuilder.BuildPartial());
              break;
            }
            case 42: {
              ResponseBody = input.ReadBytes();
              break;
            }
            // Unlike the scalar cases, a second field-6 occurrence is merged into the Error
            // already present instead of replacing it, because the sub-builder is seeded with the
            // current value first.
            case 50: {
              global::Cloud.Protocol.ErrorResponse.Builder subBuilder = global::Cloud.Protocol.ErrorResponse.CreateBuilder();
              if (HasError) {
                subBuilder.MergeFrom(Error);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              Error = subBuilder.BuildPartial();
              break;
            }
            case 58: {
              ClientComputedMd5 = input.ReadBytes();
              break;
            }
            case 66: {
              global::Cloud.Protocol.NameValuePair.Builder subBuilder = global::Cloud.Protocol.NameValuePair.CreateBuilder();
              input.ReadMessage(subBuilder, extensionRegistry);
              AddVendorNvPairs(subBuilder.BuildPartial());
              break;
            }
            case 74: {
              global::Cloud.Protocol.NameValuePair.Builder subBuilder = global::Cloud.Protocol.NameValuePair.CreateBuilder();
              input.ReadMessage(subBuilder, extensionRegistry);
              AddClientNvPairs(subBuilder.BuildPartial());
              break;
            }
            case 82: {
              StorageContainerAuthorizationToken = input.ReadString();
              break;
            }
            // An end-group tag means this message was being read as a group inside another one, so
            // parsing returns there. Any other tag this switch does not know is stored rather than
            // dropped.
            default: {
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                if (unknownFields != null) {
                  this.UnknownFields = unknownFields.Build();
                }
                return this;
              }
              // Created only when the first unknown tag arrives, and seeded from the existing
              // UnknownFields. A parse with no unknown tags allocates nothing, and unknown fields
              // gathered earlier are kept.
              if (unknownFields == null) {
                unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
              }
              ParseUnknownField(input, unknownFields, extensionRegistry, tag);
              break;
            }
          }
        }
        
        // The collected unknown fields are committed once, after the loop ends or at the end-group
        // return above.
        if (unknownFields != null) {
          this.UnknownFields = unknownFields.Build();
        }
        return this;
      }
      			
      
      public bool HasUrl {
        get { return result.HasUrl; }
      }
      public string Url {
        get { return result.Url; }
        set { SetUrl(value); }
      }
      /// <summary>
      /// ThrowIfNull rejects null, so "unset" is shown only by the Has flag. ClearUrl restores ""
      /// and false together, and WriteTo then leaves field 1 out.
      /// </summary>
      public Builder SetUrl(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasUrl = true;
        result.url_ = value;
        return this;
      }
      public Builder ClearUrl() {
        result.hasUrl = false;
        result.url_ = "";
        return this;
      }
      
      public bool HasResponseStatusCode {
        get { return result.HasResponseStatusCode; }
      }
      [global::System.CLSCompliant(false)]
      public uint ResponseStatusCode {
        get { return result.ResponseStatusCode; }
        set { SetResponseStatusCode(value); }
      }
      [global::System.CLSCompliant(false)]
      public Builder SetResponseStatusCode(uint value) {
        result.hasResponseStatusCode = true;
        result.responseStatusCode_ = value;
        return this;
      }
      public Builder ClearResponseStatusCode() {
        result.hasResponseStatusCode = false;
        result.responseStatusCode_ = 0;
        return this;
      }
      
      public bool HasResponseStatusLine {
        get { return result.HasResponseStatusLine; }
      }
      public string ResponseStatusLine {
        get { return result.ResponseStatusLine; }
        set { SetResponseStatusLine(value); }
      }
      public Builder SetResponseStatusLine(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasResponseStatusLine = true;
        result.responseStatusLine_ = value;
        return this;
      }
      public Builder ClearResponseStatusLine() {
        result.hasResponseStatusLine = false;
        result.responseStatusLine_ = "";
        return this;
      }
      
      /// <summary>
      /// Returns result's own list, so changes made through it go straight into the message being
      /// built until BuildPartial freezes it.
      /// </summary>
      public pbc::IPopsicleList<global::Cloud.Protocol.NameValuePair> VendorResponseHeadersList {
        get { return result.vendorResponseHeaders_; }
      }
      public int VendorResponseHeadersCount {
        get { return result.VendorResponseHeadersCount; }
      }
      public global::Cloud.Protocol.NameValuePair GetVendorResponseHeaders(int index) {
        return result.GetVendorResponseHeaders(index);
      }
      public Builder SetVendorResponseHeaders(int index, global::Cloud.Protocol.NameValuePair value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.vendorResponseHeaders_[index] = value;
        return this;
      }
      /// <summary>
      /// The builder overloads call Build, which, unlike the BuildPartial used when parsing,
      /// rejects a NameValuePair whose required fields are missing.
      /// </summary>
      public Builder SetVendorResponseHeaders(int index, global::Cloud.Protocol.NameValuePair.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.vendorResponseHeaders_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddVendorResponseHeaders(global::Cloud.Protocol.NameValuePair value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.vendorResponseHeaders_.Add(value);
        return this;
      }
      public Builder AddVendorResponseHeaders(global::Cloud.Protocol.NameValuePair.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.vendorResponseHeaders_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// base.AddRange appends the values in the order they are enumerated, after any elements
      /// already in result's list.
      /// </summary>
      public Builder AddRangeVendorResponseHeaders(scg::IEnumerable<global::Cloud.Protocol.NameValuePair> values) {
        base.AddRange(values, result.vendorResponseHeaders_);
        return this;
      }
      /// <summary>
      /// Only empties the list; a repeated field has no Has flag to reset.
      /// </summary>
      public Builder ClearVendorResponseHeaders() {
        result.vendorResponseHeaders_.Clear();
        return this;
      }
      
      public bool HasResponseBody {
        get { return result.HasResponseBody; }
      }
      public pb::ByteString ResponseBody {
        get { return result.ResponseBody; }
        set { SetResponseBody(value); }
      }
      public Builder SetResponseBody(pb::ByteString value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasResponseBody = true;
        result.responseBody_ = value;
        return this;
      }
      public Builder ClearResponseBody() {
        result.hasResponseBody = false;
        result.responseBody_ = pb::ByteString.Empty;
        return this;
      }
      
      public bool HasError {
        get { return result.HasError; }
      }
      public global::Cloud.Protocol.ErrorResponse Error {
        get { return result.Error; }
        set { SetError(value); }
      }
      public Builder SetError(global::Cloud.Protocol.ErrorResponse value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasError = true;
        result.error_ = value;
        return this;
      }
      /// <summary>
      /// The same Build check applies to the ErrorResponse made from builderForValue.
      /// </summary>
      public Builder SetError(global::Cloud.Protocol.ErrorResponse.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.hasError = true;
        result.error_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// When an Error is already set and is not the shared default instance, the two are combined
      /// field by field through a new ErrorResponse builder. Otherwise value itself becomes the
      /// Error. Either way HasError ends up true, so merging into an unset Error stores the very
      /// object passed in.
      /// </summary>
      public Builder MergeError(global::Cloud.Protocol.ErrorResponse value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        if (result.HasError &&
            result.error_ != global::Cloud.Protocol.ErrorResponse.DefaultInstance) {
            result.error_ = global::Cloud.Protocol.ErrorResponse.CreateBuilder(result.error_).MergeFrom(value).BuildPartial();
        } else {
          result.error_ = value;
        }
        result.hasError = true;
        return this;
      }
      /// <summary>
      /// Restores the default instance rather than null, so the Error getter keeps returning an
      /// object.
      /// </summary>
      public Builder ClearError() {
        result.hasError = false;
        result.error_ = global::Cloud.Protocol.ErrorResponse.DefaultInstance;
        return this;
      }
      
      public bool HasClientComputedMd5 {
        get { return result.HasClientComputedMd5; }
      }
      public pb::ByteString ClientComputedMd5 {
        get { return result.ClientComputedMd5; }
        set { SetClientComputedMd5(value); }
      }
      /// <summary>
      /// The bytes are stored as given; nothing in this type computes or compares the checksum.
      /// </summary>
      public Builder SetClientComputedMd5(pb::ByteString value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasClientComputedMd5 = true;
        result.clientComputedMd5_ = value;
        return this;
      }
      public Builder ClearClientComputedMd5() {
        result.hasClientComputedMd5 = false;
        result.clientComputedMd5_ = pb::ByteString.Empty;
        return this;
      }
      
      public pbc::IPopsicleList<global::Cloud.Protocol.NameValuePair> VendorNvPairsList {
        get { return result.vendorNvPairs_; }
      }
      public int VendorNvPairsCount {
        get { return result.VendorNvPairsCount; }
      }
      public global::Cloud.Protocol.NameValuePair GetVendorNvPairs(int index) {
        return result.GetVendorNvPairs(index);
      }
      /// <summary>
      /// Same pattern as the other lists: Set replaces the element at an existing index, and Add
      /// appends.
      /// </summary>
      public Builder SetVendorNvPairs(int index, global::Cloud.Protocol.NameValuePair value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.vendorNvPairs_[index] = value;
        return this;
      }
      public Builder SetVendorNvPairs(int index, global::Cloud.Protocol.NameValuePair.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.vendorNvPairs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddVendorNvPairs(global::Cloud.Protocol.NameValuePair value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.vendorNvPairs_.Add(value);
        return this;
      }
      public Builder AddVendorNvPairs(global::Cloud.Protocol.NameValuePair.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.vendorNvPairs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeVendorNvPairs(scg::IEnumerable<global::Cloud.Protocol.NameValuePair> values) {
        base.AddRange(values, result.vendorNvPairs_);
        return this;
      }
      public Builder ClearVendorNvPairs() {
        result.vendorNvPairs_.Clear();
        return this;
      }
      
      /// <summary>
      /// ClientNvPairs follow the same list rules; parsing and MergeFrom append to this list
      /// separately from VendorNvPairs.
      /// </summary>
      public pbc::IPopsicleList<global::Cloud.Protocol.NameValuePair> ClientNvPairsList {
        get { return result.clientNvPairs_; }
      }
      public int ClientNvPairsCount {
        get { return result.ClientNvPairsCount; }
      }
      public global::Cloud.Protocol.NameValuePair GetClientNvPairs(int index) {
        return result.GetClientNvPairs(index);
      }
      public Builder SetClientNvPairs(int index, global::Cloud.Protocol.NameValuePair value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.clientNvPairs_[index] = value;
        return this;
      }
      public Builder SetClientNvPairs(int index, global::Cloud.Protocol.NameValuePair.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.clientNvPairs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddClientNvPairs(global::Cloud.Protocol.NameValuePair value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.clientNvPairs_.Add(value);
        return this;
      }
      public Builder AddClientNvPairs(global::Cloud.Protocol.NameValuePair.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        result.clientNvPairs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeClientNvPairs(scg::IEnumerable<global::Cloud.Protocol.NameValuePair> values) {
        base.AddRange(values, result.clientNvPairs_);
        return this;
      }
      public Builder ClearClientNvPairs() {
        result.clientNvPairs_.Clear();
        return this;
      }
      
      public bool HasStorageContainerAuthorizationToken {
        get { return result.HasStorageContainerAuthorizationToken; }
      }
      public string StorageContainerAuthorizationToken {
        get { return result.StorageContainerAuthorizationToken; }
        set { SetStorageContainerAuthorizationToken(value); }
      }
      /// <summary>
      /// This is one of the three required fields, so without it IsInitialized reports false and
      /// BuildParsed rejects the parsed message.
      /// </summary>
      public Builder SetStorageContainerAuthorizationToken(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        result.hasStorageContainerAuthorizationToken = true;
        result.storageContainerAuthorizationToken_ = value;
        return this;
      }
      public Builder ClearStorageContainerAuthorizationToken() {
        result.hasStorageContainerAuthorizationToken = false;
        result.storageContainerAuthorizationToken_ = "";
        return this;
      }
      
    }
    
  }
  
  #endregion
  
}
