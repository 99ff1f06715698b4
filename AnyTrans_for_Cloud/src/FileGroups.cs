/*
 * A protocol buffer message holding three repeated sub-message lists (file group data, file
 * errors, file chunk errors) and an optional unsigned verbosity level, together with the Builder
 * that assembles it. Data comes in through the static ParseFrom overloads or the Builder's
 * setters. The Builder fills a private FileGroups instance, and BuildPartial freezes its lists and
 * hands that instance over. SerializedSize caches the encoded length, and WriteTo emits fields in
 * field-number order followed by any unknown fields kept from parsing. The static constructor
 * builds the shared empty DefaultInstance, which MergeFrom treats as a no-op source.
 */
using pb = global::Google.ProtocolBuffers;
using scg = global::System.Collections.Generic;

public sealed class FileGroups : Google.ProtocolBuffers.GeneratedMessage<FileGroups,FileGroups.Builder> {
    /// <summary>
    /// Shared empty message built once in the static constructor: all three lists are empty and
    /// HasVerbosityLevel is false.
    /// </summary>
    private static readonly FileGroups defaultInstance;
    /// <summary>
    /// PopsicleList stays mutable until MakeReadOnly is called in BuildPartial; until then the
    /// Builder writes straight into these fields of its result.
    /// </summary>
    private Google.ProtocolBuffers.Collections.PopsicleList<FileChecksumStorageHostChunkLists> fileGroupsData_ = new Google.ProtocolBuffers.Collections.PopsicleList<FileChecksumStorageHostChunkLists>();
    private Google.ProtocolBuffers.Collections.PopsicleList<FileError> fileError_ = new Google.ProtocolBuffers.Collections.PopsicleList<FileError>();
    private Google.ProtocolBuffers.Collections.PopsicleList<FileChunkError> fileChunkError_ = new Google.ProtocolBuffers.Collections.PopsicleList<FileChunkError>();
    
    /// <summary>
    /// Field numbers combine with the wire type into the tags the parser matches, as (field
    /// &lt;&lt; 3) | type: fields 1 to 3 are length-delimited (type 2), giving 10, 18 and 26; field
    /// 4 is a varint (type 0), giving 32.
    /// </summary>
    public const int FileGroupsDataFieldNumber = 1;
    
    public const int FileErrorFieldNumber = 2;
    
    public const int FileChunkErrorFieldNumber = 3;
    
    public const int VerbosityLevelFieldNumber = 4;
    /// <summary>
    /// Separates "unset" from an explicit 0; field 4 is counted and written only while this is
    /// true.
    /// </summary>
    private bool hasVerbosityLevel;
    private uint verbosityLevel_;
    /// <summary>
    /// A value of -1 means the size is not computed yet; nothing in this class resets it, so the
    /// first computed value is reused for the life of the instance.
    /// </summary>
    private int memoizedSerializedSize = -1;
    
    public static FileGroups DefaultInstance {
        get { return defaultInstance; }
    }
    
    public override FileGroups DefaultInstanceForType {
        get { return defaultInstance; }
    }
    
    protected override FileGroups ThisMessage {
        get { return this; }
    }
    
    public static Google.ProtocolBuffers.Descriptors.MessageDescriptor Descriptor {
        get { return global::Protocol.internal__static_FileGroups__Descriptor; }
    }
    
    protected override Google.ProtocolBuffers.FieldAccess.FieldAccessorTable<FileGroups, FileGroups.Builder> InternalFieldAccessors {
        get { return global::Protocol.internal__static_FileGroups__FieldAccessorTable; }
    }
    
    /// <summary>
    /// Returns the stored list itself, not a copy; on a built message it has been frozen by
    /// MakeReadOnly.
    /// </summary>
    public System.Collections.Generic.IList<FileChecksumStorageHostChunkLists> FileGroupsDataList {
        get { return fileGroupsData_; }
    }
    public int FileGroupsDataCount {
        get { return fileGroupsData_.Count; }
    }
    /// <summary>
    /// Plain list indexing, so an index outside 0..Count-1 throws.
    /// </summary>
    public FileChecksumStorageHostChunkLists GetFileGroupsData(int index) {
        return fileGroupsData_[index];
    }
    
    public System.Collections.Generic.IList<FileError> FileErrorList {
        get { return fileError_; }
    }
    public int FileErrorCount {
        get { return fileError_.Count; }
    }
    public FileError GetFileError(int index) {
        return fileError_[index];
    }
    
    public System.Collections.Generic.IList<FileChunkError> FileChunkErrorList {
        get { return fileChunkError_; }
    }
    public int FileChunkErrorCount {
        get { return fileChunkError_.Count; }
    }
    public FileChunkError GetFileChunkError(int index) {
        return fileChunkError_[index];
    }
    
    public bool HasVerbosityLevel {
        get { return hasVerbosityLevel; }
    }
    [global::System.CLSCompliant(false)]
    public uint VerbosityLevel {
        get { return verbosityLevel_; }
    }
    
    /// <summary>
    /// True only if every element in all three lists reports itself initialized; with all lists
    /// empty it is true, because the verbosity level is optional and never checked.
    /// </summary>
    public override bool IsInitialized {
        get {
            foreach (FileChecksumStorageHostChunkLists element in FileGroupsDataList) {
                if (!element.IsInitialized) return false;
            }
            foreach (FileError element in FileErrorList) {
                if (!element.IsInitialized) return false;
            }
            foreach (FileChunkError element in FileChunkErrorList) {
                if (!element.IsInitialized) return false;
            }
            return true;
        }
    }
    
    /// <summary>
    /// Reads SerializedSize first so this message's size, and through ComputeMessageSize each
    /// nested message's size, is computed and cached before any length prefix is written.
    /// </summary>
    public override void WriteTo(Google.ProtocolBuffers.CodedOutputStream output) {
        int size = SerializedSize;
        // Output order is field 1 entries, then field 2, then field 3, each in list order, then
        // field 4 if set, and unknown fields last.
        foreach (FileChecksumStorageHostChunkLists element in FileGroupsDataList) {
            output.WriteMessage(1, element);
        }
        foreach (FileError element in FileErrorList) {
            output.WriteMessage(2, element);
        }
        foreach (FileChunkError element in FileChunkErrorList) {
            output.WriteMessage(3, element);
        }
        if (hasVerbosityLevel) {
            output.WriteUInt32(4, VerbosityLevel);
        }
        UnknownFields.WriteTo(output);
    }
    
    /// <summary>
    /// Each list entry costs a tag, a length varint and the element body; for example, a 5-byte
    /// FileError adds 1 + 1 + 5 = 7 bytes. A verbosity level of 300 adds 1 tag byte plus a 2-byte
    /// varint, so 3 bytes.
    /// </summary>
    public override int SerializedSize {
        get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            foreach (FileChecksumStorageHostChunkLists element in FileGroupsDataList) {
                size += Google.ProtocolBuffers.CodedOutputStream.ComputeMessageSize(1, element);
            }
            foreach (FileError element in FileErrorList) {
                size += Google.ProtocolBuffers.CodedOutputStream.ComputeMessageSize(2, element);
            }
            foreach (FileChunkError element in FileChunkErrorList) {
                size += Google.ProtocolBuffers.CodedOutputStream.ComputeMessageSize(3, element);
            }
            if (hasVerbosityLevel) {
                size += Google.ProtocolBuffers.CodedOutputStream.ComputeUInt32Size(4, VerbosityLevel);
            }
            size += UnknownFields.SerializedSize;
            memoizedSerializedSize = size;
            return size;
        }
    }
    
    /// <summary>
    /// Every ParseFrom overload takes the same path: a fresh Builder, a merge of the input, then
    /// BuildParsed to produce the message.
    /// </summary>
    public static FileGroups ParseFrom(Google.ProtocolBuffers.ByteString data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    
    public static FileGroups ParseFrom(Google.ProtocolBuffers.ByteString data, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    
    public static FileGroups ParseFrom(byte[] data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    
    public static FileGroups ParseFrom(byte[] data, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    
    public static FileGroups ParseFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    
    public static FileGroups ParseFrom(global::System.IO.Stream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    
    /// <summary>
    /// The delimited form first reads a varint length and then only that many bytes, so several
    /// messages can be read one after another from one stream.
    /// </summary>
    public static FileGroups ParseDelimitedFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    
    public static FileGroups ParseDelimitedFrom(global::System.IO.Stream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    
    public static FileGroups ParseFrom(Google.ProtocolBuffers.CodedInputStream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    
    public static FileGroups ParseFrom(Google.ProtocolBuffers.CodedInputStream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    /// <summary>
    /// The new builder starts from a merge of this message, so later edits go into the builder's
    /// own lists and leave this instance unchanged.
    /// </summary>
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    
    public static Builder CreateBuilder(FileGroups prototype) {
        return new Builder().MergeFrom(prototype);
    }
    
    /// <summary>
    /// The message is built with BuildPartial, so its lists are frozen like any built message's.
    /// </summary>
    static FileGroups() {
        defaultInstance = new Builder().BuildPartial();
        // The result is discarded. Reading Protocol.Descriptor forces that class's static setup,
        // which provides the descriptor and accessor table returned by Descriptor and
        // InternalFieldAccessors.
        object.ReferenceEquals(global::Protocol.Descriptor, null);
    }
    
    public sealed class Builder : Google.ProtocolBuffers.GeneratedBuilder<FileGroups, Builder> {
        /// <summary>
        /// The message under construction. BuildPartial sets it to null, and Clear installs a new
        /// one.
        /// </summary>
        private FileGroups result = new FileGroups();
        
        public Builder() {}
        
        protected override Builder ThisBuilder {
            get { return this; }
        }
        protected override FileGroups MessageBeingBuilt {
            get { return result; }
        }
        
        /// <summary>
        /// Replaces result instead of emptying it, so a message already handed out by BuildPartial
        /// is not touched; this also makes the builder usable again after a build.
        /// </summary>
        public override Builder Clear() {
            result = new FileGroups();
            return this;
        }
        
        /// <summary>
        /// The copy is made by merging result into a fresh builder, so the two builders then hold
        /// separate lists.
        /// </summary>
        public override Builder Clone() {
            return new Builder().MergeFrom(result);
        }
        
        public override Google.ProtocolBuffers.Descriptors.MessageDescriptor DescriptorForType {
            get { return global::FileGroups.Descriptor; }
        }
        
        public override FileGroups DefaultInstanceForType {
            get { return global::FileGroups.DefaultInstance; }
        }
        
        /// <summary>
        /// No IsInitialized check happens here. The lists are frozen, the instance is returned, and
        /// result becomes null, so a second call throws InvalidOperationException until Clear is
        /// called.
        /// </summary>
        public override FileGroups BuildPartial() {
            if (result == null) {
                throw new global::System.InvalidOperationException("build() has already been called on this Builder");
            }
            result.fileGroupsData_.MakeReadOnly();
            result.fileError_.MakeReadOnly();
            result.fileChunkError_.MakeReadOnly();
            FileGroups returnMe = result;
            result = null;
            return returnMe;
        }
        
        /// <summary>
        /// A FileGroups goes to the typed merge below; any other message type is handed to the base
        /// class merge.
        /// </summary>
        public override Builder MergeFrom(Google.ProtocolBuffers.IMessage other) {
            if (other is FileGroups) {
                return MergeFrom((FileGroups) other);
            } else {
                base.MergeFrom(other);
                return this;
            }
        }
        
        /// <summary>
        /// The reference check against DefaultInstance skips an empty merge. Repeated fields are
        /// appended, not replaced: merging 3 file errors into a builder holding 2 leaves 5. The
        /// verbosity level is overwritten only when other has it set, and unknown fields are merged
        /// in as well.
        /// </summary>
        public override Builder MergeFrom(FileGroups other) {
            if (other == global::FileGroups.DefaultInstance) return this;
            if (other.fileGroupsData_.Count != 0) {
                base.AddRange(other.fileGroupsData_, result.fileGroupsData_);
            }
            if (other.fileError_.Count != 0) {
                base.AddRange(other.fileError_, result.fileError_);
            }
            if (other.fileChunkError_.Count != 0) {
                base.AddRange(other.fileChunkError_, result.fileChunkError_);
            }
            if (other.HasVerbosityLevel) {
                VerbosityLevel = other.VerbosityLevel;
            }
            this.MergeUnknownFields(other.UnknownFields);
            return this;
        }
        
        /// <summary>
        /// Uses the empty extension registry when none is given.
        /// </summary>
        public override Builder MergeFrom(Google.ProtocolBuffers.CodedInputStream input) {
            return MergeFrom(input, Google.ProtocolBuffers.ExtensionRegistry.Empty);
        }
        
        /// <summary>
        /// Reads tags until the input ends (tag 0) or an end-group tag closes an enclosing group.
        /// Unknown tags are kept in a builder that is created lazily from the existing unknown
        /// fields. That builder is stored back into UnknownFields only when the loop exits.
        /// </summary>
        public override Builder MergeFrom(Google.ProtocolBuffers.CodedInputStream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
            Google.ProtocolBuffers.UnknownFieldSet.Builder unknownFields = null;
            while (true) {
                uint tag = input.ReadTag();
                switch (tag) {
                    case 0: {
                        if (unknownFields != null) {
                            this.UnknownFields = unknownFields.Build();
                        }
                        return this;
                    }
                    default: {
                        if (Google.ProtocolBuffers.WireFormat.IsEndGroupTag(tag)) {
                            if (unknownFields != null) {
                                this.UnknownFields = unknownFields.Build();
                            }
                            return this;
                        }
                        // Created only on the first unknown tag, so inputs holding only known
                        // fields never allocate it.
                        if (unknownFields == null) {
                            unknownFields = Google.ProtocolBuffers.UnknownFieldSet.CreateBuilder(this.UnknownFields);
                        }
                        ParseUnknownField(input, unknownFields, extensionRegistry, tag);
                        break;
                    }
                    // Tag 10 is field 1 with wire type 2. The sub-message is finished with
                    // BuildPartial, so elements are not checked for initialization while parsing.
                    case 10: {
                        global::FileChecksumStorageHostChunkLists.Builder subBuilder = global::FileChecksumStorageHostChunkLists.CreateBuilder();
                        input.ReadMessage(subBuilder, extensionRegistry);
                        AddFileGroupsData(subBuilder.BuildPartial());
                        break;
                    }
                    case 18: {
                        global::FileError.Builder subBuilder = global::FileError.CreateBuilder();
                        input.ReadMessage(subBuilder, extensionRegistry);
                        AddFileError(subBuilder.BuildPartial());
                        break;
                    }
                    case 26: {
                        global::FileChunkError.Builder subBuilder = global::FileChunkError.CreateBuilder();
                        input.ReadMessage(subBuilder, extensionRegistry);
                        AddFileChunkError(subBuilder.BuildPartial());
                        break;
                    }
                    // Tag 32 is field 4 as a varint; if the field appears more than once, the last
                    // value read wins.
                    case 32: {
                        VerbosityLevel = input.ReadUInt32();
                        break;
                    }
                }
            }
        }
        
        
        #region fileGroups
        /// <summary>
        /// Exposes the live list inside result, so edits through it land directly in the message
        /// being built.
        /// </summary>
        public Google.ProtocolBuffers.Collections.IPopsicleList<global::FileChecksumStorageHostChunkLists> FileGroupsDataList {
            get { return result.fileGroupsData_; }
        }
        public int FileGroupsDataCount {
            get { return result.FileGroupsDataCount; }
        }
        public global::FileChecksumStorageHostChunkLists GetFileGroupsData(int index) {
            return result.GetFileGroupsData(index);
        }
        /// <summary>
        /// Replaces an existing entry only; the index must already be below FileGroupsDataCount, so
        /// this cannot append.
        /// </summary>
        public Builder SetFileGroupsData(int index, global::FileChecksumStorageHostChunkLists value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.fileGroupsData_[index] = value;
          return this;
        }
        /// <summary>
        /// Calls Build, not BuildPartial, on the given sub-builder, which finishes that sub-builder
        /// before storing the message.
        /// </summary>
        public Builder SetFileGroupsData(int index, global::FileChecksumStorageHostChunkLists.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.fileGroupsData_[index] = builderForValue.Build();
          return this;
        }
        public Builder AddFileGroupsData(global::FileChecksumStorageHostChunkLists value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            result.fileGroupsData_.Add(value);
            return this;
        }
        public Builder AddFileGroupsData(global::FileChecksumStorageHostChunkLists.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            result.fileGroupsData_.Add(builderForValue.Build());
            return this;
        }
        /// <summary>
        /// Appends the values in enumeration order after any existing entries.
        /// </summary>
        public Builder AddRangeFileGroupsData(scg::IEnumerable<global::FileChecksumStorageHostChunkLists> values) {
            base.AddRange(values, result.fileGroupsData_);
            return this;
        }
        /// <summary>
        /// Empties the list in place; the other fields are untouched.
        /// </summary>
        public Builder ClearFileGroupsData() {
            result.fileGroupsData_.Clear();
            return this;
        }
        #endregion
        
        #region fileError
        public Google.ProtocolBuffers.Collections.IPopsicleList<global::FileError> FileErrorList {
            get { return result.fileError_; }
        }
        public int FileErrorCount {
            get { return result.FileErrorCount; }
        }
        public global::FileError GetFileError(int index) {
            return result.GetFileError(index);
        }
        /// <summary>
        /// Same rule as SetFileGroupsData: only an existing index can be replaced.
        /// </summary>
        public Builder SetFileError(int index, global::FileError value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.fileError_[index] = value;
          return this;
        }
        public Builder SetFileError(int index, global::FileError.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.fileError_[index] = builderForValue.Build();
          return this;
        }
        /// <summary>
        /// Adds to the end, so entries keep insertion order on the wire under field 2.
        /// </summary>
        public Builder AddFileError(global::FileError value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            result.fileError_.Add(value);
            return this;
        }
        public Builder AddFileError(global::FileError.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            result.fileError_.Add(builderForValue.Build());
            return this;
        }
        /// <summary>
        /// Appends after existing file errors and does not replace them.
        /// </summary>
        public Builder AddRangeFileError(scg::IEnumerable<global::FileError> values) {
            base.AddRange(values, result.fileError_);
            return this;
        }
        public Builder ClearFileError() {
            result.fileError_.Clear();
            return this;
        }
        #endregion
        
        #region fileChunkError
        public Google.ProtocolBuffers.Collections.IPopsicleList<global::FileChunkError> FileChunkErrorList {
            get { return result.fileChunkError_; }
        }
        public int FileChunkErrorCount {
            get { return result.FileChunkErrorCount; }
        }
        public global::FileChunkError GetFileChunkError(int index) {
            return result.GetFileChunkError(index);
        }
        /// <summary>
        /// Replaces an existing chunk error; the index must be below FileChunkErrorCount.
        /// </summary>
        public Builder SetFileChunkError(int index, global::FileChunkError value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.fileChunkError_[index] = value;
          return this;
        }
        public Builder SetFileChunkError(int index, global::FileChunkError.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.fileChunkError_[index] = builderForValue.Build();
          return this;
        }
        /// <summary>
        /// Adds to the end; WriteTo emits chunk errors under field 3 in this order.
        /// </summary>
        public Builder AddFileChunkError(global::FileChunkError value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            result.fileChunkError_.Add(value);
            return this;
        }
        public Builder AddFileChunkError(global::FileChunkError.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            result.fileChunkError_.Add(builderForValue.Build());
            return this;
        }
        /// <summary>
        /// Appends after existing chunk errors, keeping their order.
        /// </summary>
        public Builder AddRangeFileChunkError(scg::IEnumerable<global::FileChunkError> values) {
            base.AddRange(values, result.fileChunkError_);
            return this;
        }
        public Builder ClearFileChunkError() {
            result.fileChunkError_.Clear();
            return this;
        }
        #endregion
        
        #region verbosityLevel
        /// <summary>
        /// Reflects the flag on result, so it becomes true after any SetVerbosityLevel call,
        /// including one with 0.
        /// </summary>
        public bool HasVerbosityLevel {
            get { return result.HasVerbosityLevel; }
        }
        [global::System.CLSCompliant(false)]
        public uint VerbosityLevel {
            get { return result.VerbosityLevel; }
            // The setter goes through SetVerbosityLevel so the has-flag is raised together with
            // the value.
            set { SetVerbosityLevel(value); }
        }
        [global::System.CLSCompliant(false)]
        public Builder SetVerbosityLevel(uint value) {
            // Raising the flag means even 0 is serialized: tag 32 plus a one-byte varint 0 gives 2
            // bytes.
            result.hasVerbosityLevel = true;
            result.verbosityLevel_ = value;
            return this;
        }
        /// <summary>
        /// Resets both the flag and the value, so field 4 is left out of SerializedSize and
        /// WriteTo.
        /// </summary>
        public Builder ClearVerbosityLevel() {
            result.hasVerbosityLevel = false;
            result.verbosityLevel_ = 0;
            return this;
        }
        #endregion
        
    }
}
