/*
 * Describes one sync task for the task list. It holds the task's id and name, source and target
 * ids and paths, and its type, mode, scope, conflict rule, frequency and channel as sync library
 * enums. It also has three optional timestamps and a notice flag. Only TaskName raises a change
 * notification, so a bound view refreshes on a rename. Changes to any other field reach the view
 * only when it reads the item again.
 */
using AnyTrans_for_Cloud.ViewModel;
using SyncCloudLib.CloudSync.Enums;
using System;

namespace AnyTrans_for_Cloud.Model.Sync
{
    public class TaskItemModel:ViewModelBase
    {

        string _taskID;
        public string TaskID 
        {
            get { return _taskID; }
            set { _taskID = value; } 
        }

        string _taskName;
        public string TaskName 
        {
            get { return _taskName; }
            set { _taskName = value; this.OnPropertyChanged("TaskName"); }
        }

        /// <summary>
        /// Source and target are each given as an id and as a path; this class does not check that
        /// an id and its path refer to the same place.
        /// </summary>
        string _taskSourceID;
        public string TaskSourceID 
        {
            get { return _taskSourceID; }
            set { _taskSourceID = value; } 
        }

        string _taskTargetID;
        public string TaskTargetID 
        {
            get { return _taskTargetID; }
            set { _taskTargetID = value; } 
        }

        string _taskSourcePath;
        public string TaskSourcePath 
        {
            get { return _taskSourcePath; }
            set { _taskSourcePath = value; } 
        }

        string _taskTargetPath;
        public string TaskTargetPath 
        {
            get { return _taskTargetPath; }
            set { _taskTargetPath = value; } 
        }

        /// <summary>
        /// Sync settings are stored as the library's enum values with no validation, so any
        /// combination of type, mode, scope, conflict and frequency is accepted.
        /// </summary>
        ETSType _taskType;
        public ETSType TaskType 
        {
            get { return _taskType; }
            set { _taskType = value; } 
        }

        ETSMode _taskModel;
        public ETSMode TaskModel 
        {
            get { return _taskModel; }
            set { _taskModel = value; } 
        }

        ETSScope _taskScope;
        public ETSScope TaskScope 
        {
            get { return _taskScope; }
            set { _taskScope = value; } 
        }

        ETSConflict _taskConflict;
        public ETSConflict TaskConflict 
        {
            get { return _taskConflict; }
            set { _taskConflict = value; } 
        }

        ETSFrequency _taskFrequency;
        public ETSFrequency TaskFrequency 
        {
            get { return _taskFrequency; }
            set { _taskFrequency = value; } 
        }

        /// <summary>
        /// A null time means none is set. TaskNextExcuteTime is not computed here from
        /// TaskExcuteTime or TaskFrequency, so the caller supplies it.
        /// </summary>
        DateTime? _taskExcuteTime;
        public DateTime? TaskExcuteTime 
        {
            get { return _taskExcuteTime; }
            set { _taskExcuteTime = value; }
        }

        DateTime? _taskCreateTime;
        public DateTime? TaskCreateTime 
        {
            get { return _taskCreateTime; }
            set { _taskCreateTime = value; }
        }

        DateTime? _taskNextExcuteTime;
        public DateTime? TaskNextExcuteTime 
        {
            get { return _taskNextExcuteTime; }
            set { _taskNextExcuteTime = value;}
        }


        ETSChannel _channel;
        public ETSChannel Channel 
        {
            get { return _channel; }
            set { _channel = value; }
        }

        /// <summary>
        /// Plain flag with no change notification, like every property here except TaskName.
        /// </summary>
        private bool isNotice;
        public bool IsNotice
        {
            get { return isNotice; }
            set { isNotice = value; }
        }
    }
}
