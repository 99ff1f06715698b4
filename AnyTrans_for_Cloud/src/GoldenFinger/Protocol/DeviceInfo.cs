/*
 * Defines a protocol buffer message holding six string fields that describe a device. A nested
 * Builder changes a private message instance, and BuildPartial hands that instance out and drops
 * its own reference to it. Every parsing entry point creates a Builder, feeds it bytes through the
 * tag loop in the Builder's MergeFrom(CodedInputStream), and then finishes the message.
 * Serialization runs the other way, through SerializedSize and WriteTo. Each field keeps a
 * has-flag beside its value, and those flags decide what is written, what is merged, and whether
 * IsInitialized reports true.
 */
namespace GoldenFinger.Protocol
{
    using pb = global::Google.ProtocolBuffers;
    using pbc = global::Google.ProtocolBuffers.Collections;
    using pbd = global::Google.ProtocolBuffers.Descriptors;
    using scg = global::System.Collections.Generic;
#region Messages
    public sealed class DeviceInfo : pb::GeneratedMessage<DeviceInfo, DeviceInfo.Builder> {
        /// <summary>
        /// The default instance comes from an empty builder, so none of its has-flags are set,
        /// every string is "", and IsInitialized is false for it. MergeFrom checks for this
        /// instance by reference to skip work.
        /// </summary>
        private static readonly DeviceInfo defaultInstance = new DeviceInfo.Builder().BuildPartial();

        public static DeviceInfo DefaultInstance {
            get { return defaultInstance; }
        }

        public override DeviceInfo DefaultInstanceForType {
            get { return defaultInstance; }
        }

        protected override DeviceInfo ThisMessage {
            get { return this; }
        }

        public static pbd::MessageDescriptor Descriptor {
            get { return global::GoldenFinger.Protocol.Protocol.internal__static_DeviceInfo__Descriptor; }
        }

        protected override pb::FieldAccess.FieldAccessorTable<DeviceInfo, DeviceInfo.Builder> InternalFieldAccessors {
            get { return global::GoldenFinger.Protocol.Protocol.internal__static_DeviceInfo__FieldAccessorTable; }
        }
        
        public const int DeviceClassFieldNumber = 1;
        /// <summary>
        /// Each field pairs a has-flag with a value. The flag, not the value, records presence, so
        /// a field explicitly set to "" still counts as present and is serialized.
        /// </summary>
        private bool hasDeviceClass;
        public bool HasDeviceClass {
            get { return hasDeviceClass; }
        }
        
        private string deviceClass_ = "";
        public string DeviceClass {
            get { return deviceClass_; }
        }
        
        public const int ProductTypeFieldNumber = 2;
        private bool hasProductType;
        public bool HasProductType {
            get { return hasProductType; }
        }
        
        private string productType_ = "";
        public string ProductType {
            get { return productType_; }
        }
        
        public const int SerialNumberFieldNumber = 3;
        private bool hasSerialNumber;
        public bool HasSerialNumber {
            get { return hasSerialNumber; }
        }
        
        private string serialNumber_ = "";
        public string SerialNumber {
            get { return serialNumber_; }
        }
        
        public const int DeviceColorFieldNumber = 4;
        private bool hasDeviceColor;
        public bool HasDeviceColor {
            get { return hasDeviceColor; }
        }
        
        private string deviceColor_ = "";
        public string DeviceColor {
            get { return deviceColor_; }
        }
        
        public const int HardwareModelFieldNumber = 5;
        private bool hasHardwareModel;
        public bool HasHardwareModel {
            get { return hasHardwareModel; }
        }
        
        private string hardwareModel_ = "";
        public string HardwareModel {
            get { return hardwareModel_; }
        }
        
        public const int MarketingNameFieldNumber = 6;
        private bool hasMarketingName;
        public bool HasMarketingName {
            get { return hasMarketingName; }
        }
        
        private string marketingName_ = "";
        public string MarketingName {
            get { return marketingName_; }
        }
        
        /// <summary>
        /// All six fields are required. Any single missing one makes the message uninitialized, so
        /// a message with everything but MarketingName set reports false.
        /// </summary>
        public override bool IsInitialized {
            get {
                if (!hasDeviceClass) return false;
                if (!hasProductType) return false;
                if (!hasSerialNumber) return false;
                if (!hasDeviceColor) return false;
                if (!hasHardwareModel) return false;
                if (!hasMarketingName) return false;
                return true;
            }
        }
        
        /// <summary>
        /// Fields are written in ascending field number, each only if its has-flag is set. Any
        /// unknown fields kept from parsing or merging are appended last, so they round-trip.
        /// </summary>
        public override void WriteTo(pb::CodedOutputStream output) {
            int size = SerializedSize;
            if (hasDeviceClass) {
                output.WriteString(1, DeviceClass);
            }
            if (hasProductType) {
                output.WriteString(2, ProductType);
            }
            if (hasSerialNumber) {
                output.WriteString(3, SerialNumber);
            }
            if (hasDeviceColor) {
                output.WriteString(4, DeviceColor);
            }
            if (hasHardwareModel) {
                output.WriteString(5, HardwareModel);
            }
            if (hasMarketingName) {
                output.WriteString(6, MarketingName);
            }
            UnknownFields.WriteTo(output);
        }
        
        /// <summary>
        /// -1 marks "not computed yet". Real sizes are never negative, so the marker can't collide
        /// with a computed size.
        /// </summary>
        private int memoizedSerializedSize = -1;
        /// <summary>
        /// Each present field costs tag bytes plus a length prefix plus its UTF-8 payload; for
        /// example, DeviceClass "abc" costs 1 tag byte + 1 length byte + 3 = 5. The sum is cached
        /// on first read, so it reflects the fields as they stood at that moment.
        /// </summary>
        public override int SerializedSize {
            get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasDeviceClass) {
                    size += pb::CodedOutputStream.ComputeStringSize(1, DeviceClass);
                }
                if (hasProductType) {
                    size += pb::CodedOutputStream.ComputeStringSize(2, ProductType);
                }
                if (hasSerialNumber) {
                    size += pb::CodedOutputStream.ComputeStringSize(3, SerialNumber);
                }
                if (hasDeviceColor) {
                    size += pb::CodedOutputStream.ComputeStringSize(4, DeviceColor);
                }
                if (hasHardwareModel) {
                    size += pb::CodedOutputStream.ComputeStringSize(5, HardwareModel);
                }
                if (hasMarketingName) {
                    size += pb::CodedOutputStream.ComputeStringSize(6, MarketingName);
                }
                size += UnknownFields.SerializedSize;
                memoizedSerializedSize = size;
                return size;
            }
        }
        /// <summary>
        /// Every ParseFrom and ParseDelimitedFrom overload follows the same path: a fresh Builder
        /// merges the input, then BuildParsed finishes it. The delimited variants first read a
        /// length prefix, so several messages can share one stream.
        /// </summary>
        public static DeviceInfo ParseFrom(pb::ByteString data) {
            return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static DeviceInfo ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static DeviceInfo ParseFrom(byte[] data) {
            return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static DeviceInfo ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static DeviceInfo ParseFrom(global::System.IO.Stream input) {
            return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static DeviceInfo ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static DeviceInfo ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static DeviceInfo ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static DeviceInfo ParseFrom(pb::CodedInputStream input) {
            return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static DeviceInfo ParseFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// ToBuilder and CreateBuilder(prototype) copy the set fields into a new builder that owns
        /// a separate DeviceInfo, so editing that builder doesn't alter the source message.
        /// </summary>
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(DeviceInfo prototype) {
            return new Builder().MergeFrom(prototype);
        }
        
        /// <summary>
        /// Reads Protocol.Descriptor only for the side effect of making that class's static setup
        /// run before this type is used. The comparison result is discarded.
        /// </summary>
        static DeviceInfo() {
            object.ReferenceEquals(global::GoldenFinger.Protocol.Protocol.Descriptor, null);
        }
      

        /// <summary>
        /// The builder owns a single mutable DeviceInfo. Its setters write that message's private
        /// fields directly, which a nested class is allowed to do.
        /// </summary>
        public sealed class Builder : pb::GeneratedBuilder<DeviceInfo, Builder> {
            protected override Builder ThisBuilder {
                get { return this; }
            }
            /// <summary>
            /// This is set to null by BuildPartial, and that null is how a second build is
            /// detected.
            /// </summary>
            private DeviceInfo result = new DeviceInfo();
	        
            public Builder() {}

            protected override DeviceInfo MessageBeingBuilt {
                get { return result; }
            }
	    
            /// <summary>
            /// Replaces the message with a fresh empty one. This also makes the builder usable
            /// again after BuildPartial has detached its previous result.
            /// </summary>
            public override Builder Clear() {
                result = new DeviceInfo();
                return this;
            }
            
            /// <summary>
            /// Copies only the set fields and the unknown fields into a new builder, so the two
            /// builders then change independently.
            /// </summary>
            public override Builder Clone() {
                return new Builder().MergeFrom(result);
            }
            
            public override pbd::MessageDescriptor DescriptorForType {
                get { return global::GoldenFinger.Protocol.DeviceInfo.Descriptor; }
            }
            
            public override DeviceInfo DefaultInstanceForType {
                get { return global::GoldenFinger.Protocol.DeviceInfo.DefaultInstance; }
            }
            
            /// <summary>
            /// Returns the builder's own instance without copying it and then drops the reference,
            /// so later calls on this builder can't reach the returned message. A second call
            /// throws InvalidOperationException unless Clear ran in between.
            /// </summary>
            public override DeviceInfo BuildPartial() {
                if (result == null) {
                    throw new global::System.InvalidOperationException("build() has already been called on this Builder");
                }
                DeviceInfo returnMe = result;
                result = null;
                return returnMe;
            }
            
            /// <summary>
            /// A DeviceInfo takes the typed path below; any other message type goes to the base
            /// class's generic merge.
            /// </summary>
            public override Builder MergeFrom(pb::IMessage other) {
                if (other is DeviceInfo) {
                    return MergeFrom((DeviceInfo) other);
                } else {
                    base.MergeFrom(other);
                    return this;
                }
            }
	    
            /// <summary>
            /// Fields set in other overwrite this builder's values, and fields unset in other are
            /// left alone. For example, if the builder has SerialNumber "A" and ProductType "P" and
            /// other has only SerialNumber "B", the result is SerialNumber "B" and ProductType "P".
            /// The default instance is skipped by reference because it has nothing set.
            /// </summary>
            public override Builder MergeFrom(DeviceInfo other) {
                if (other == global::GoldenFinger.Protocol.DeviceInfo.DefaultInstance) return this;
                if (other.HasDeviceClass) {
                    DeviceClass = other.DeviceClass;
                }
                if (other.HasProductType) {
                    ProductType = other.ProductType;
                }
                if (other.HasSerialNumber) {
                    SerialNumber = other.SerialNumber;
                }
                if (other.HasDeviceColor) {
                    DeviceColor = other.DeviceColor;
                }
                if (other.HasHardwareModel) {
                    HardwareModel = other.HardwareModel;
                }
                if (other.HasMarketingName) {
                    MarketingName = other.MarketingName;
                }
                // Unknown fields are combined with the ones already held rather than replacing
                // them.
                this.MergeUnknownFields(other.UnknownFields);
                return this;
            }
            
            public override Builder MergeFrom(pb::CodedInputStream input) {
                return MergeFrom(input, pb::ExtensionRegistry.Empty);
            }
            
            /// <summary>
            /// Reads tags until ReadTag returns 0 at end of input. Each known tag is the field
            /// number shifted left three bits plus wire type 2 for length-delimited strings, so
            /// field 1 becomes 10 and field 6 becomes 6*8+2 = 50. A repeated tag overwrites the
            /// earlier value, so the last occurrence wins.
            /// </summary>
            public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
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
                            // An end-group tag means this message was nested as a group and its
                            // end has been reached. Parsing stops here and leaves the rest of the
                            // stream to the caller.
                            if (pb::WireFormat.IsEndGroupTag(tag)) {
                                if (unknownFields != null) {
                                    this.UnknownFields = unknownFields.Build();
                                }
                                return this;
                            }
                            // The unknown-field builder is created only when first needed and is
                            // seeded from the existing unknown fields, so fields from earlier
                            // merges are kept alongside new ones.
                            if (unknownFields == null) {
                                unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
                            }
                            // Unrecognized tags are stored rather than dropped, so they survive a
                            // later WriteTo. This includes a known field number arriving with
                            // another wire type, such as tag 8 for field 1 as a varint.
                            ParseUnknownField(input, unknownFields, extensionRegistry, tag);
                            break;
                        }
                        case 10: {
                            DeviceClass = input.ReadString();
                            break;
                        }
                        case 18: {
                            ProductType = input.ReadString();
                            break;
                        }
                        case 26: {
                            SerialNumber = input.ReadString();
                            break;
                        }
                        case 34: {
                            DeviceColor = input.ReadString();
                            break;
                        }
                        case 42: {
                            HardwareModel = input.ReadString();
                            break;
                        }
                        case 50: {
                            MarketingName = input.ReadString();
							break;
						}
                    }
                }
                
                
                // Reached when input ends normally; the unknown fields collected so far are
                // committed onto the message.
                if (unknownFields != null) {
                    this.UnknownFields = unknownFields.Build();
                }
                return this;
            }
            
            
            /// <summary>
            /// Builder getters read straight from the message being built, so they need a builder
            /// whose result hasn't been detached by BuildPartial.
            /// </summary>
            public bool HasDeviceClass {
                get { return result.HasDeviceClass; }
            }
            public string DeviceClass {
                get { return result.DeviceClass; }
                set { SetDeviceClass(value); }
            }
            /// <summary>
            /// Null is rejected with an exception. Any other string, including "", sets the
            /// has-flag.
            /// </summary>
            public Builder SetDeviceClass(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                result.hasDeviceClass = true;
                result.deviceClass_ = value;
                return this;
            }
            /// <summary>
            /// Clearing restores the "" default and the unset flag, so the field is no longer
            /// written and IsInitialized turns false.
            /// </summary>
            public Builder ClearDeviceClass() {
                result.hasDeviceClass = false;
                result.deviceClass_ = "";
                return this;
            }
            
            public bool HasProductType {
                get { return result.HasProductType; }
            }
            public string ProductType {
                get { return result.ProductType; }
                set { SetProductType(value); }
            }
            /// <summary>
            /// ProductType follows the same rule as DeviceClass: null throws, and any other value,
            /// even "", marks the field present.
            /// </summary>
            public Builder SetProductType(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                result.hasProductType = true;
                result.productType_ = value;
                return this;
            }
            public Builder ClearProductType() {
                result.hasProductType = false;
                result.productType_ = "";
                return this;
            }
            
            public bool HasSerialNumber {
                get { return result.HasSerialNumber; }
            }
            public string SerialNumber {
                get { return result.SerialNumber; }
                set { SetSerialNumber(value); }
            }
            /// <summary>
            /// Setting SerialNumber again simply overwrites the stored value. Like a repeated tag
            /// during parsing, the last assignment wins.
            /// </summary>
            public Builder SetSerialNumber(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                result.hasSerialNumber = true;
                result.serialNumber_ = value;
                return this;
            }
            public Builder ClearSerialNumber() {
                result.hasSerialNumber = false;
                result.serialNumber_ = "";
                return this;
            }
            
            public bool HasDeviceColor {
                get { return result.HasDeviceColor; }
            }
            public string DeviceColor {
                get { return result.DeviceColor; }
                set { SetDeviceColor(value); }
            }
            public Builder SetDeviceColor(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                result.hasDeviceColor = true;
                result.deviceColor_ = value;
                return this;
            }
            public Builder ClearDeviceColor() {
                result.hasDeviceColor = false;
                result.deviceColor_ = "";
                return this;
            }
            
            public bool HasHardwareModel {
                get { return result.HasHardwareModel; }
            }
            public string HardwareModel {
                get { return result.HardwareModel; }
                set { SetHardwareModel(value); }
            }
            public Builder SetHardwareModel(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                result.hasHardwareModel = true;
                result.hardwareModel_ = value;
                return this;
            }
            public Builder ClearHardwareModel() {
                result.hasHardwareModel = false;
                result.hardwareModel_ = "";
                return this;
            }
            
            public bool HasMarketingName {
                get { return result.HasMarketingName; }
            }
            public string MarketingName {
                get { return result.MarketingName; }
                set { SetMarketingName(value); }
            }
            /// <summary>
            /// MarketingName is the last of the six required fields. Once it and the other five are
            /// set, IsInitialized on the built message returns true.
            /// </summary>
            public Builder SetMarketingName(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                result.hasMarketingName = true;
                result.marketingName_ = value;
                return this;
            }
            /// <summary>
            /// After this call, a message built from this builder fails IsInitialized until
            /// MarketingName is set again.
            /// </summary>
            public Builder ClearMarketingName() {
                result.hasMarketingName = false;
                result.marketingName_ = "";
                return this;
            }
        }
    }
#endregion
    
    
}
