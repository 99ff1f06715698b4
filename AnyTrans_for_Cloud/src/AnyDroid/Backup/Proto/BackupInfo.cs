/*
 * Holds a protocol buffer message with seven fields (three strings, one byte string and three
 * 32-bit integers), each paired with a presence flag. The nested Builder fills one private message
 * instance through setters, merges or wire parsing, then hands that instance over once through
 * BuildPartial. Every ParseFrom overload creates a builder, merges input into it and finishes with
 * BuildParsed. WriteTo and SerializedSize emit only fields whose flag is set, followed by any
 * unknown fields kept from parsing, and the size is cached on first use.
 */
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace AnyDroid.Backup.Proto {
	#region Messages
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
	public sealed partial class BackupInfo : pb::GeneratedMessage<BackupInfo, BackupInfo.Builder> {
		/// <summary>
		/// Built from an empty builder, so every presence flag is false and IsInitialized reports
		/// false. Builder.MergeFrom compares against this exact reference to skip merging it.
		/// </summary>
		private static readonly BackupInfo defaultInstance = new Builder().BuildPartial();
		
		/// <summary>
		/// Field defaults are "" for strings, ByteString.Empty for bytes and 0 for integers; a
		/// getter returns these while the matching has-flag is false.
		/// </summary>
		private string name_ = "";
		
		private string firmware_ = "";
		
		private string buildEx_ = "";
		
		private int usually21_;
		
		private pb::ByteString idk_ = pb::ByteString.Empty;
		
		private int usually22_;
		
		private int usually1_;

		/// <summary>
		/// -1 means the size has not been computed yet; once set it is never reset, so the cached
		/// size stays correct only if the message is not changed after the first size query.
		/// </summary>
		private int memoizedSerializedSize = -1;
		
		public static BackupInfo DefaultInstance {
			get { return defaultInstance; }
		}
		
		public override BackupInfo DefaultInstanceForType {
			get { return DefaultInstance; }
		}
		
		protected override BackupInfo ThisMessage {
			get { return this; }
		}
		
		public static pbd::MessageDescriptor Descriptor {
			get { return global::AnyDroid.Backup.Proto.Protocol.internal__static_BackupInfo__Descriptor; }
		}
		
		protected override pb::FieldAccess.FieldAccessorTable<BackupInfo, Builder> InternalFieldAccessors {
			get { return global::AnyDroid.Backup.Proto.Protocol.internal__static_BackupInfo__FieldAccessorTable; }
		}
		
		public const int NameFieldNumber = 1;
		/// <summary>
		/// Presence is tracked apart from the value, so an explicitly set "" still counts as
		/// present and is written, while an unset Name is skipped.
		/// </summary>
		private bool hasName;
		
		public bool HasName {
			get { return hasName; }
		}

		public string Name {
			get { return name_; }
		}
		
		public const int FirmwareFieldNumber = 2;
		private bool hasFirmware;
		
		public bool HasFirmware {
			get { return hasFirmware; }
		}

		public string Firmware {
			get { return firmware_; }
		}
		
		public const int BuildExFieldNumber = 3;
		private bool hasBuildEx;
		
		public bool HasBuildEx {
			get { return hasBuildEx; }
		}

		public string BuildEx {
			get { return buildEx_; }
		}
		
		public const int Usually21FieldNumber = 4;
		private bool hasUsually21;
		
		public bool HasUsually21 {
			get { return hasUsually21; }
		}

		public int Usually21 {
			get { return usually21_; }
		}
		
		public const int IdkFieldNumber = 5;
		private bool hasIdk;
		
		public bool HasIdk {
			get { return hasIdk; }
		}

		public pb::ByteString Idk {
			get { return idk_; }
		}
		
		public const int Usually22FieldNumber = 6;
		private bool hasUsually22;
		
		public bool HasUsually22 {
			get { return hasUsually22; }
		}

		public int Usually22 {
			get { return usually22_; }
		}
		
		public const int Usually1FieldNumber = 7;
		private bool hasUsually1;
		
		public bool HasUsually1 {
			get { return hasUsually1; }
		}

		public int Usually1 {
			get { return usually1_; }
		}
		
		/// <summary>
		/// All seven fields must have been set; clearing or never setting any one of them makes the
		/// message count as not initialized.
		/// </summary>
		public override bool IsInitialized {
			get {
				if (!hasName) return false;
				if (!hasFirmware) return false;
				if (!hasBuildEx) return false;
				if (!hasUsually21) return false;
				if (!hasIdk) return false;
				if (!hasUsually22) return false;
				if (!hasUsually1) return false;
				return true;
			}
		}
		
		public override void WriteTo(pb::CodedOutputStream output) {
			// Reading SerializedSize here fills the size cache before any bytes are written.
			int size = SerializedSize;
			if (HasName) {
				output.WriteString(1, Name);
			}
			if (HasFirmware) {
				output.WriteString(2, Firmware);
			}
			if (HasBuildEx) {
				output.WriteString(3, BuildEx);
			}
			if (HasUsually21) {
				output.WriteInt32(4, Usually21);
			}
			if (HasIdk) {
				output.WriteBytes(5, Idk);
			}
			if (HasUsually22) {
				output.WriteInt32(6, Usually22);
			}
			if (HasUsually1) {
				output.WriteInt32(7, Usually1);
			}
			// Unknown fields go last, so data read under unrecognised tags survives a
			// parse-then-write round trip.
			UnknownFields.WriteTo(output);
		}
		
		/// <summary>
		/// Each present field adds its tag size plus payload size. For example, Usually21 = 5 adds
		/// ComputeInt32Size(4, 5) = 1 tag byte + 1 varint byte = 2, while a negative int32 is
		/// encoded as a 10-byte varint and adds 11.
		/// </summary>
		public override int SerializedSize {
			get {
				int size = memoizedSerializedSize;
				if (size != -1) return size;
				
				size = 0;
				if (HasName) {
					size += pb::CodedOutputStream.ComputeStringSize(1, Name);
				}
				if (HasFirmware) {
					size += pb::CodedOutputStream.ComputeStringSize(2, Firmware);
				}
				if (HasBuildEx) {
					size += pb::CodedOutputStream.ComputeStringSize(3, BuildEx);
				}
				if (HasUsually21) {
					size += pb::CodedOutputStream.ComputeInt32Size(4, Usually21);
				}
				if (HasIdk) {
					size += pb::CodedOutputStream.ComputeBytesSize(5, Idk);
				}
				if (HasUsually22) {
					size += pb::CodedOutputStream.ComputeInt32Size(6, Usually22);
				}
				if (HasUsually1) {
					size += pb::CodedOutputStream.ComputeInt32Size(7, Usually1);
				}
				size += UnknownFields.SerializedSize;
				memoizedSerializedSize = size;
				return size;
			}
		}
		
		/// <summary>
		/// Each overload uses a fresh builder, so nothing carries over between calls; the extension
		/// registry, where given, is passed on to the merge unchanged.
		/// </summary>
		public static BackupInfo ParseFrom(pb::ByteString data) {
			return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
		}

		public static BackupInfo ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
			return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
		}
		
		public static BackupInfo ParseFrom(byte[] data) {
			return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
		}

		public static BackupInfo ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
			return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
		}
		
		public static BackupInfo ParseFrom(global::System.IO.Stream input) {
			return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
		}

		public static BackupInfo ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
			return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
		}

		/// <summary>
		/// Delimited input starts with a varint length, and only that many bytes are read as the
		/// message, so several messages can be read one after another from one stream.
		/// </summary>
		public static BackupInfo ParseDelimitedFrom(global::System.IO.Stream input) {
			return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
		}
		
		public static BackupInfo ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
			return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
		}
		
		public static BackupInfo ParseFrom(pb::CodedInputStream input) {
			return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
		}
		
		public static BackupInfo ParseFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
			return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
		}
		
		public static Builder CreateBuilder() { return new Builder(); }
		public override Builder ToBuilder() { return CreateBuilder(this); }
		public override Builder CreateBuilderForType() { return new Builder(); }
		/// <summary>
		/// Copies only the prototype's set fields and its unknown fields into the new builder's own
		/// message, so later builder changes do not alter the prototype's flags or values.
		/// </summary>
		public static Builder CreateBuilder(BackupInfo prototype) {
			return (Builder) new Builder().MergeFrom(prototype);
		}
		
		/// <summary>
		/// Reading Protocol.Descriptor forces that class's static initialization before Descriptor
		/// or InternalFieldAccessors are used; the comparison result itself is discarded.
		/// </summary>
		static BackupInfo() {
			object.ReferenceEquals(global::AnyDroid.Backup.Proto.Protocol.Descriptor, null);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
		public sealed partial class Builder : pb::GeneratedBuilder<BackupInfo, Builder> {
			/// <summary>
			/// The one message under construction; it becomes null after BuildPartial, which marks
			/// the builder as spent.
			/// </summary>
			private BackupInfo result = new BackupInfo();
			
			protected override Builder ThisBuilder {
				get { return this; }
			}
			
			protected override BackupInfo MessageBeingBuilt {
				get { return result; }
			}
			
			/// <summary>
			/// Swapping in a new message also makes a spent builder usable again after a build.
			/// </summary>
			public override Builder Clear() {
				result = new BackupInfo();
				return this;
			}
			
			public override Builder Clone() {
				return new Builder().MergeFrom(result);
			}
			
			public override pbd::MessageDescriptor DescriptorForType {
				get { return global::AnyDroid.Backup.Proto.BackupInfo.Descriptor; }
			}
			
			public override BackupInfo DefaultInstanceForType {
				get { return global::AnyDroid.Backup.Proto.BackupInfo.DefaultInstance; }
			}
			
			/// <summary>
			/// Ownership of result passes to the caller without any IsInitialized check; a second
			/// call throws, and the builder must be cleared before it is reused.
			/// </summary>
			public override BackupInfo BuildPartial() {
				if (result == null) {
					throw new global::System.InvalidOperationException("build() has already been called on this Builder");
				}
				BackupInfo returnMe = result;
				result = null;
				return returnMe;
			}
			
			/// <summary>
			/// Messages of this type take the typed field-by-field path; any other message is left
			/// to the base class's merge.
			/// </summary>
			public override Builder MergeFrom(pb::IMessage other) {
				if (other is BackupInfo) {
					return MergeFrom((BackupInfo) other);
				} else {
					base.MergeFrom(other);
					return this;
				}
			}
			
			public override Builder MergeFrom(BackupInfo other) {
				// Merging the default instance is a no-op; it is detected by reference, not by
				// comparing fields.
				if (other == global::AnyDroid.Backup.Proto.BackupInfo.DefaultInstance) return this;
				// Only fields present in other overwrite this builder's values; fields absent from
				// other keep whatever the builder already holds.
				if (other.HasName) {
					Name = other.Name;
				}
				if (other.HasFirmware) {
					Firmware = other.Firmware;
				}
				if (other.HasBuildEx) {
					BuildEx = other.BuildEx;
				}
				if (other.HasUsually21) {
					Usually21 = other.Usually21;
				}
				if (other.HasIdk) {
					Idk = other.Idk;
				}
				if (other.HasUsually22) {
					Usually22 = other.Usually22;
				}
				if (other.HasUsually1) {
					Usually1 = other.Usually1;
				}
				// Unknown fields are combined with existing ones rather than replacing them.
				this.MergeUnknownFields(other.UnknownFields);
				return this;
			}

			public override Builder MergeFrom(pb::CodedInputStream input) {
				return MergeFrom(input, pb::ExtensionRegistry.Empty);
			}
			
			/// <summary>
			/// Tags are read until ReadTag returns 0 at end of input, or until an end-group tag,
			/// which returns early and leaves the rest of the stream unread. A field that appears
			/// more than once keeps its last value, because each setter overwrites.
			/// </summary>
			public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
				pb::UnknownFieldSet.Builder unknownFields = null;
				uint tag;
				while ((tag = input.ReadTag()) != 0) {
					switch (tag) {
						// Any tag not listed below, including a known field number arriving with a
						// different wire type, is kept as an unknown field. The unknown-field set
						// is created lazily, seeded from the builder's current unknown fields.
						default: {
							if (pb::WireFormat.IsEndGroupTag(tag)) {
								if (unknownFields != null) {
									this.UnknownFields = unknownFields.Build();
								}
								return this;
							}
							if (unknownFields == null) {
								unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
							}
							ParseUnknownField(input, unknownFields, extensionRegistry, tag);
							break;
						}
						// Each case value is (field number << 3) | wire type: Name is field 1 with
						// wire type 2 (length-delimited), giving 10, and Usually21 is field 4 with
						// wire type 0 (varint), giving 32.
						case 10: {
							Name = input.ReadString();
							break;
						}
						case 18: {
							Firmware = input.ReadString();
							break;
						}
						case 26: {
							BuildEx = input.ReadString();
							break;
						}
						case 32: {
							Usually21 = input.ReadInt32();
							break;
						}
						case 42: {
							Idk = input.ReadBytes();
							break;
						}
						case 48: {
							Usually22 = input.ReadInt32();
							break;
						}
						case 56: {
							Usually1 = input.ReadInt32();
							break;
						}
					}
				}
				
				// UnknownFields is reassigned only when at least one unknown tag was seen during
				// this merge.
				if (unknownFields != null) {
					this.UnknownFields = unknownFields.Build();
				}
				return this;
			}
			
			
			public bool HasName {
				get { return result.hasName; }
			}
			public string Name {
				get { return result.Name; }
				set { SetName(value); }
			}
			/// <summary>
			/// A null value throws before anything changes; the flag and value are then set
			/// together, so an empty string is still marked present.
			/// </summary>
			public Builder SetName(string value) {
				pb::ThrowHelper.ThrowIfNull(value, "value");
				result.hasName = true;
				result.name_ = value;
				return this;
			}
			/// <summary>
			/// Clearing restores the default and drops the flag, so WriteTo omits the field and
			/// IsInitialized becomes false.
			/// </summary>
			public Builder ClearName() {
				result.hasName = false;
				result.name_ = "";
				return this;
			}
			
			public bool HasFirmware {
				get { return result.hasFirmware; }
			}
			public string Firmware {
				get { return result.Firmware; }
				set { SetFirmware(value); }
			}
			public Builder SetFirmware(string value) {
				pb::ThrowHelper.ThrowIfNull(value, "value");
				result.hasFirmware = true;
				result.firmware_ = value;
				return this;
			}
			public Builder ClearFirmware() {
				result.hasFirmware = false;
				result.firmware_ = "";
				return this;
			}
			
			public bool HasBuildEx {
				get { return result.hasBuildEx; }
			}
			public string BuildEx {
				get { return result.BuildEx; }
				set { SetBuildEx(value); }
			}
			public Builder SetBuildEx(string value) {
				pb::ThrowHelper.ThrowIfNull(value, "value");
				result.hasBuildEx = true;
				result.buildEx_ = value;
				return this;
			}
			public Builder ClearBuildEx() {
				result.hasBuildEx = false;
				result.buildEx_ = "";
				return this;
			}
			
			public bool HasUsually21 {
				get { return result.hasUsually21; }
			}
			public int Usually21 {
				get { return result.Usually21; }
				set { SetUsually21(value); }
			}
			/// <summary>
			/// Integer setters have no null check, and setting 0 still marks the field present, so
			/// it is written (2 bytes for field 4).
			/// </summary>
			public Builder SetUsually21(int value) {
				result.hasUsually21 = true;
				result.usually21_ = value;
				return this;
			}
			public Builder ClearUsually21() {
				result.hasUsually21 = false;
				result.usually21_ = 0;
				return this;
			}
			
			public bool HasIdk {
				get { return result.hasIdk; }
			}
			public pb::ByteString Idk {
				get { return result.Idk; }
				set { SetIdk(value); }
			}
			/// <summary>
			/// Null is rejected; ByteString.Empty is accepted and counts as present, costing the
			/// tag byte plus a zero length byte on the wire.
			/// </summary>
			public Builder SetIdk(pb::ByteString value) {
				pb::ThrowHelper.ThrowIfNull(value, "value");
				result.hasIdk = true;
				result.idk_ = value;
				return this;
			}
			/// <summary>
			/// Resetting to ByteString.Empty keeps Idk non-null for readers after a clear.
			/// </summary>
			public Builder ClearIdk() {
				result.hasIdk = false;
				result.idk_ = pb::ByteString.Empty;
				return this;
			}
			
			public bool HasUsually22 {
				get { return result.hasUsually22; }
			}
			public int Usually22 {
				get { return result.Usually22; }
				set { SetUsually22(value); }
			}
			public Builder SetUsually22(int value) {
				result.hasUsually22 = true;
				result.usually22_ = value;
				return this;
			}
			public Builder ClearUsually22() {
				result.hasUsually22 = false;
				result.usually22_ = 0;
				return this;
			}
			
			public bool HasUsually1 {
				get { return result.hasUsually1; }
			}
			public int Usually1 {
				get { return result.Usually1; }
				set { SetUsually1(value); }
			}
			/// <summary>
			/// Same pattern as the other integer setters: any value, including negative ones, sets
			/// the flag for field 7.
			/// </summary>
			public Builder SetUsually1(int value) {
				result.hasUsually1 = true;
				result.usually1_ = value;
				return this;
			}
			public Builder ClearUsually1() {
				result.hasUsually1 = false;
				result.usually1_ = 0;
				return this;
			}
		}
	}
	
	#endregion
	
}
