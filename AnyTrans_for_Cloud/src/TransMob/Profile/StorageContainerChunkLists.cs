/*
 * Holds a protocol-buffer message with two repeated sub-message fields, StorageContainerChunkList
 * entries (field 1) and FileError entries (field 2), plus an optional unsigned VerbosityLevel
 * (field 3), and converts it to and from the wire format. The message exposes no setters; changes
 * go through the nested Builder, which edits a private result object and hands it over in
 * BuildPartial, freezing both lists and detaching itself. The static ParseFrom methods run a new
 * Builder through MergeFrom, whose tag loop routes each field to the Add or Set methods. The
 * serialized size is computed once and cached. WriteTo emits fields in number order, followed by
 * any unknown fields kept from parsing.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;

namespace TransMob.Profile
{
    public sealed class StorageContainerChunkLists  : Google.ProtocolBuffers.GeneratedMessage<global::TransMob.Profile.StorageContainerChunkLists, global::TransMob.Profile.StorageContainerChunkLists.Builder> {
      /// <summary>
      /// Shared empty message built once by the static constructor; MergeFrom compares against this
      /// reference to skip merging an empty source.
      /// </summary>
      private static readonly global::TransMob.Profile.StorageContainerChunkLists defaultInstance;

      /// <summary>
      /// Field numbers on the wire; a tag combines number and wire type as (number &lt;&lt; 3) |
      /// type, which gives the 10, 18 and 24 matched in the Builder's parse loop.
      /// </summary>
      public const int StorageContainerChunkListFieldNumber = 1;
      public const int FileErrorFieldNumber = 2;
      public const int VerbosityLevelFieldNumber = 3;
      /// <summary>
      /// Separate flag so an explicit 0 can be told apart from an unset value; only a set flag
      /// makes WriteTo and SerializedSize include field 3.
      /// </summary>
      private bool hasVerbosityLevel;
      private uint verbosityLevel_;

      public static global::TransMob.Profile.StorageContainerChunkLists DefaultInstance {
        get { return defaultInstance; }
      }

      public override global::TransMob.Profile.StorageContainerChunkLists DefaultInstanceForType {
        get { return defaultInstance; }
      }

      protected override global::TransMob.Profile.StorageContainerChunkLists ThisMessage {
        get { return this; }
      }

      public static pbd::MessageDescriptor Descriptor {
        get { return global::TransMob.Profile.Protocol.internal__static_StorageContainerChunkLists__Descriptor; }
      }

      protected override pb::FieldAccess.FieldAccessorTable<global::TransMob.Profile.StorageContainerChunkLists, global::TransMob.Profile.StorageContainerChunkLists.Builder> InternalFieldAccessors {
        get { return global::TransMob.Profile.Protocol.internal__static_StorageContainerChunkLists__FieldAccessorTable; }
      }

      /// <summary>
      /// Repeated field 1; the Builder appends into this list directly, and BuildPartial makes it
      /// read-only before the message is handed out.
      /// </summary>
      private pbc::PopsicleList<global::TransMob.Profile.StorageContainerChunkList> storageContainerChunkList_ = new pbc::PopsicleList<global::TransMob.Profile.StorageContainerChunkList>();
      public scg::IList<global::TransMob.Profile.StorageContainerChunkList> StorageContainerChunkListList {
        get { return storageContainerChunkList_; }
      }
      public int StorageContainerChunkListCount {
        get { return storageContainerChunkList_.Count; }
      }
      public global::TransMob.Profile.StorageContainerChunkList GetStorageContainerChunkList(int index) {
        return storageContainerChunkList_[index];
      }

      /// <summary>
      /// Repeated field 2, filled and frozen the same way as the chunk-list field.
      /// </summary>
      private pbc::PopsicleList<global::TransMob.Profile.FileError> fileError_ = new pbc::PopsicleList<global::TransMob.Profile.FileError>();
      public scg::IList<global::TransMob.Profile.FileError> FileErrorList {
        get { return fileError_; }
      }
      public int FileErrorCount {
        get { return fileError_.Count; }
      }
      public global::TransMob.Profile.FileError GetFileError(int index) {
        return fileError_[index];
      }

      public bool HasVerbosityLevel {
        get { return hasVerbosityLevel; }
      }
      /// <summary>
      /// Returns 0 when unset; check HasVerbosityLevel to tell that apart from a stored 0.
      /// </summary>
      [global::System.CLSCompliant(false)]
      public uint VerbosityLevel {
        get { return verbosityLevel_; }
      }

      /// <summary>
      /// Verbosity is optional, so only the nested messages are checked; with both lists empty the
      /// result is true, and the first element that is not initialized ends the check with false.
      /// </summary>
      public override bool IsInitialized {
        get {
          foreach (global::TransMob.Profile.StorageContainerChunkList element in StorageContainerChunkListList) {
            if (!element.IsInitialized) return false;
          }
          foreach (global::TransMob.Profile.FileError element in FileErrorList) {
            if (!element.IsInitialized) return false;
          }
          return true;
        }
      }

      public override void WriteTo(pb::CodedOutputStream output) {
        // Reading SerializedSize here fills memoizedSerializedSize, so a later size query on this
        // message returns the cached value.
        int size = SerializedSize;
        // Fields go out in ascending field-number order, one length-delimited record per list
        // element, then the optional field, then any unknown fields kept from parsing.
        foreach (global::TransMob.Profile.StorageContainerChunkList element in StorageContainerChunkListList) {
          output.WriteMessage(1, element);
        }
        foreach (global::TransMob.Profile.FileError element in FileErrorList) {
          output.WriteMessage(2, element);
        }
        if (HasVerbosityLevel) {
          output.WriteUInt32(3, VerbosityLevel);
        }
        UnknownFields.WriteTo(output);
      }

      /// <summary>
      /// -1 marks the size as not yet computed; a real size is never negative, so the marker cannot
      /// collide with it. The cache relies on the message not changing once BuildPartial has handed
      /// it over and detached the Builder.
      /// </summary>
      private int memoizedSerializedSize = -1;
      public override int SerializedSize {
        get {
          int size = memoizedSerializedSize;
          if (size != -1) return size;

          size = 0;
          foreach (global::TransMob.Profile.StorageContainerChunkList element in StorageContainerChunkListList) {
            size += pb::CodedOutputStream.ComputeMessageSize(1, element);
          }
          foreach (global::TransMob.Profile.FileError element in FileErrorList) {
            size += pb::CodedOutputStream.ComputeMessageSize(2, element);
          }
          // With VerbosityLevel set to 0 this still adds 2 bytes: one for tag 24 and one for the
          // varint 0; set to 300 it adds 3, since 300 needs two varint bytes.
          if (HasVerbosityLevel) {
            size += pb::CodedOutputStream.ComputeUInt32Size(3, VerbosityLevel);
          }
          size += UnknownFields.SerializedSize;
          memoizedSerializedSize = size;
          return size;
        }
      }

      /// <summary>
      /// Each ParseFrom overload merges the input into a fresh Builder and finishes with
      /// BuildParsed; the overloads differ only in input source and whether an ExtensionRegistry is
      /// passed through.
      /// </summary>
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(pb::ByteString data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(byte[] data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
      }
      /// <summary>
      /// Delimited variants first read a varint length prefix and then parse only that many bytes,
      /// so several messages can follow each other in one stream.
      /// </summary>
      public static global::TransMob.Profile.StorageContainerChunkLists ParseDelimitedFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(pb::CodedInputStream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
      }
      public static global::TransMob.Profile.StorageContainerChunkLists ParseFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
      }
      public static Builder CreateBuilder() { return new Builder(); }
      /// <summary>
      /// ToBuilder starts a new Builder filled by merging this message, leaving this instance
      /// untouched.
      /// </summary>
      public override Builder ToBuilder() { return CreateBuilder(this); }
      public override Builder CreateBuilderForType() { return new Builder(); }
      public static Builder CreateBuilder(global::TransMob.Profile.StorageContainerChunkLists prototype) {
        return (Builder) new Builder().MergeFrom(prototype);
      }

      /// <summary>
      /// Builds the empty default instance, then reads Protocol.Descriptor so the Protocol type is
      /// initialized before Descriptor or InternalFieldAccessors are needed; the comparison result
      /// itself is discarded.
      /// </summary>
      static StorageContainerChunkLists() {
        defaultInstance = new Builder().BuildPartial();
        object.ReferenceEquals(global::TransMob.Profile.Protocol.Descriptor, null);
      }

      /// <summary>
      /// Collects field values in a private result message and hands that object over on
      /// BuildPartial; one Builder yields one message unless Clear is called to start another.
      /// </summary>
      public sealed class Builder : pb::GeneratedBuilder<global::TransMob.Profile.StorageContainerChunkLists, Builder> {
        protected override Builder ThisBuilder {
          get { return this; }
        }

        public Builder() {
          result = new global::TransMob.Profile.StorageContainerChunkLists();
        }

        private global::TransMob.Profile.StorageContainerChunkLists result;

        protected override global::TransMob.Profile.StorageContainerChunkLists MessageBeingBuilt {
          get { return result; }
        }

        /// <summary>
        /// Replaces rather than empties result, so a message already returned by BuildPartial keeps
        /// its contents and the Builder becomes usable again.
        /// </summary>
        public override Builder Clear() {
          result = new global::TransMob.Profile.StorageContainerChunkLists();
          return this;
        }

        /// <summary>
        /// Copies the current state by merging result into a new Builder; the lists are refilled by
        /// appending, and the verbosity value carries over only if set.
        /// </summary>
        public override Builder Clone() {
          return new Builder().MergeFrom(result);
        }

        public override pbd::MessageDescriptor DescriptorForType {
          get { return global::TransMob.Profile.StorageContainerChunkLists.Descriptor; }
        }

        public override global::TransMob.Profile.StorageContainerChunkLists DefaultInstanceForType {
          get { return global::TransMob.Profile.StorageContainerChunkLists.DefaultInstance; }
        }

        /// <summary>
        /// result is set to null after the handoff, so a second call reaches the exception above.
        /// Both lists are frozen first so the returned message can no longer be changed through
        /// them.
        /// </summary>
        public override global::TransMob.Profile.StorageContainerChunkLists BuildPartial() {
          if (result == null) {
            throw new global::System.InvalidOperationException("build() has already been called on this Builder");
          }
          result.storageContainerChunkList_.MakeReadOnly();
          result.fileError_.MakeReadOnly();
          global::TransMob.Profile.StorageContainerChunkLists returnMe = result;
          result = null;
          return returnMe;
        }

        /// <summary>
        /// Messages of this exact type take the field-by-field path below; any other message goes
        /// to the base implementation.
        /// </summary>
        public override Builder MergeFrom(pb::IMessage other) {
          if (other is global::TransMob.Profile.StorageContainerChunkLists) {
            return MergeFrom((global::TransMob.Profile.StorageContainerChunkLists) other);
          } else {
            base.MergeFrom(other);
            return this;
          }
        }

        public override Builder MergeFrom(global::TransMob.Profile.StorageContainerChunkLists other) {
          // Only the shared default instance is skipped by reference; other empty messages go
          // through the steps below and change nothing. Repeated fields are appended, not
          // replaced: merging a message with 2 chunk lists into a builder holding 3 leaves 5.
          if (other == global::TransMob.Profile.StorageContainerChunkLists.DefaultInstance) return this;
          if (other.storageContainerChunkList_.Count != 0) {
            base.AddRange(other.storageContainerChunkList_, result.storageContainerChunkList_);
          }
          if (other.fileError_.Count != 0) {
            base.AddRange(other.fileError_, result.fileError_);
          }
          // The optional field is overwritten only when the source has it set, so an unset value
          // in other never clears a value already here.
          if (other.HasVerbosityLevel) {
            VerbosityLevel = other.VerbosityLevel;
          }
          this.MergeUnknownFields(other.UnknownFields);
          return this;
        }

        public override Builder MergeFrom(pb::CodedInputStream input) {
          return MergeFrom(input, pb::ExtensionRegistry.Empty);
        }

        /// <summary>
        /// Reads tags until tag 0 (end of input) or an end-group tag, which ends an enclosing
        /// group; each recognized field is added or set, and anything else is kept as an unknown
        /// field.
        /// </summary>
        public override Builder MergeFrom(pb::CodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          // Created only on the first unknown tag and seeded with the existing UnknownFields, so
          // input with only known tags leaves UnknownFields as it was.
          pb::UnknownFieldSet.Builder unknownFields = null;
          while (true) {
            uint tag = input.ReadTag();
            switch(tag) {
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
                if (unknownFields == null) {
                  unknownFields = pb::UnknownFieldSet.CreateBuilder(this.UnknownFields);
                }
                ParseUnknownField(input, unknownFields, extensionRegistry, tag);
                break;
              }
              // Tag 10 is field 1 with wire type 2 (length-delimited). The sub-message is finished
              // with BuildPartial and added without an initialization check in this method;
              // IsInitialized on the outer message walks each element.
              case 10: {
                global::TransMob.Profile.StorageContainerChunkList.Builder subBuilder = global::TransMob.Profile.StorageContainerChunkList.CreateBuilder();
                input.ReadMessage(subBuilder, extensionRegistry);
                AddStorageContainerChunkList(subBuilder.BuildPartial());
                break;
              }
              // Tag 18 is field 2, length-delimited, parsed the same way into a FileError.
              case 18: {
                global::TransMob.Profile.FileError.Builder subBuilder = global::TransMob.Profile.FileError.CreateBuilder();
                input.ReadMessage(subBuilder, extensionRegistry);
                AddFileError(subBuilder.BuildPartial());
                break;
              }
              // Tag 24 is field 3 as a varint; if the input holds it more than once, each
              // occurrence overwrites the previous one, so the last value wins.
              case 24: {
                VerbosityLevel = input.ReadUInt32();
                break;
              }
            }
          }
        }


        /// <summary>
        /// Returns the live list inside result, so changes through it land directly in the message
        /// being built until BuildPartial freezes it.
        /// </summary>
        public pbc::IPopsicleList<global::TransMob.Profile.StorageContainerChunkList> StorageContainerChunkListList {
          get { return result.storageContainerChunkList_; }
        }
        public int StorageContainerChunkListCount {
          get { return result.StorageContainerChunkListCount; }
        }
        public global::TransMob.Profile.StorageContainerChunkList GetStorageContainerChunkList(int index) {
          return result.GetStorageContainerChunkList(index);
        }
        /// <summary>
        /// Replaces the element at index, which must already exist; null is rejected before the
        /// list is touched.
        /// </summary>
        public Builder SetStorageContainerChunkList(int index, global::TransMob.Profile.StorageContainerChunkList value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.storageContainerChunkList_[index] = value;
          return this;
        }
        /// <summary>
        /// Stores the message produced by calling Build on builderForValue at this moment, after
        /// rejecting a null builder.
        /// </summary>
        public Builder SetStorageContainerChunkList(int index, global::TransMob.Profile.StorageContainerChunkList.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.storageContainerChunkList_[index] = builderForValue.Build();
          return this;
        }
        public Builder AddStorageContainerChunkList(global::TransMob.Profile.StorageContainerChunkList value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.storageContainerChunkList_.Add(value);
          return this;
        }
        public Builder AddStorageContainerChunkList(global::TransMob.Profile.StorageContainerChunkList.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.storageContainerChunkList_.Add(builderForValue.Build());
          return this;
        }
        /// <summary>
        /// Appends every element of values through the base helper, after any elements already
        /// present.
        /// </summary>
        public Builder AddRangeStorageContainerChunkList(scg::IEnumerable<global::TransMob.Profile.StorageContainerChunkList> values) {
          base.AddRange(values, result.storageContainerChunkList_);
          return this;
        }
        /// <summary>
        /// Empties the list in place; the count becomes 0 and the other fields are left as they
        /// are.
        /// </summary>
        public Builder ClearStorageContainerChunkList() {
          result.storageContainerChunkList_.Clear();
          return this;
        }

        /// <summary>
        /// Live FileError list of result, with the same rules as StorageContainerChunkListList.
        /// </summary>
        public pbc::IPopsicleList<global::TransMob.Profile.FileError> FileErrorList {
          get { return result.fileError_; }
        }
        public int FileErrorCount {
          get { return result.FileErrorCount; }
        }
        public global::TransMob.Profile.FileError GetFileError(int index) {
          return result.GetFileError(index);
        }
        public Builder SetFileError(int index, global::TransMob.Profile.FileError value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.fileError_[index] = value;
          return this;
        }
        public Builder SetFileError(int index, global::TransMob.Profile.FileError.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.fileError_[index] = builderForValue.Build();
          return this;
        }
        public Builder AddFileError(global::TransMob.Profile.FileError value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          result.fileError_.Add(value);
          return this;
        }
        public Builder AddFileError(global::TransMob.Profile.FileError.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          result.fileError_.Add(builderForValue.Build());
          return this;
        }
        /// <summary>
        /// Appends every element of values after the existing FileError entries.
        /// </summary>
        public Builder AddRangeFileError(scg::IEnumerable<global::TransMob.Profile.FileError> values) {
          base.AddRange(values, result.fileError_);
          return this;
        }
        public Builder ClearFileError() {
          result.fileError_.Clear();
          return this;
        }

        /// <summary>
        /// Reports the flag kept in result, not whether the value is nonzero.
        /// </summary>
        public bool HasVerbosityLevel {
          get { return result.HasVerbosityLevel; }
        }
        [global::System.CLSCompliant(false)]
        public uint VerbosityLevel {
          get { return result.VerbosityLevel; }
          set { SetVerbosityLevel(value); }
        }
        [global::System.CLSCompliant(false)]
        public Builder SetVerbosityLevel(uint value) {
          result.hasVerbosityLevel = true;
          result.verbosityLevel_ = value;
          return this;
        }
        /// <summary>
        /// Restores the unset state: flag false and value 0, so field 3 is left out of WriteTo and
        /// SerializedSize.
        /// </summary>
        public Builder ClearVerbosityLevel() {
          result.hasVerbosityLevel = false;
          result.verbosityLevel_ = 0;
          return this;
        }
      }
    }
}
