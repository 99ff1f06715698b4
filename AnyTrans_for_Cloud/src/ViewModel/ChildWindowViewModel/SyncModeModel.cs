/*
 * Describes one sync mode option for binding in a child window. It carries display text, images,
 * colors and visibility flags, the sync settings as library enums, a grid position, nested day
 * options, and a command for fetching traffic. Only some setters raise OnPropertyChanged. The
 * enum, date, list, grid and brush properties raise none, so views bound to them do not update
 * when those values change after binding. Set those properties before the item is shown.
 */
using System;
using System.Collections.Generic;

using SyncCloudLib.CloudSync.Enums;
using AnyTrans_for_Cloud.Enumeration;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AnyTrans_for_Cloud.Utilities;


namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    public class SyncModeModel :ViewModelBase
    {
        private string _image;
        public string Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _tips;
        public string Tips
        {
            get { return _tips; }
            set
            {
                _tips = value;
                OnPropertyChanged("Tips");
            }
        }

        /// <summary>
        /// Starts as Collapsed, so anything bound to it stays hidden until a caller sets it to
        /// Visible.
        /// </summary>
        private Visibility syncProVisibility = Visibility.Collapsed;
        public Visibility SyncProVisibility
        {
            get { return syncProVisibility; }
            set
            {
                syncProVisibility = value;
                OnPropertyChanged("SyncProVisibility");
            }
        }

        /// <summary>
        /// SyncMode through SyncFrequency store the chosen sync settings without notifying. A view
        /// reads them when it binds and ignores later changes.
        /// </summary>
        private ETSMode _syncMode;
        public ETSMode SyncMode
        {
            get { return _syncMode; }
            set { _syncMode = value; }
        }

        private ETSType _syncType;

        public ETSType SyncType
        {
            get { return _syncType; }
            set { _syncType = value; }
        }

        private ETSScope _syncScop;

        public ETSScope SyncScop
        {
            get { return _syncScop; }
            set { _syncScop = value; }
        }

        private ETSConflict _syncConflict;

        public ETSConflict SyncConflict
        {
            get { return _syncConflict; }
            set { _syncConflict = value; }
        }

        /// <summary>
        /// Until it is assigned, this stays at default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime _firstTime;

        public DateTime FirstTime
        {
            get { return _firstTime; }
            set { _firstTime = value; }
        }

        private ETSChannel _syncPass;

        public ETSChannel SyncPass
        {
            get { return _syncPass; }
            set { _syncPass = value; }
        }

        private ETSFrequency _syncFrequency;

        public ETSFrequency SyncFrequency
        {
            get { return _syncFrequency; }
            set { _syncFrequency = value; }
        }

        /// <summary>
        /// Starts as an empty list, not null, so callers can add to it or enumerate it without a
        /// null check. The setter can replace it with any list, including null.
        /// </summary>
        private List<SyncModeModel> _syncDayList = new List<SyncModeModel>();
        public List<SyncModeModel> SyncDayList
        {
            get { return _syncDayList; }
            set { _syncDayList = value; }
        }

        private SyncDayEnum _syncDayType;
        public SyncDayEnum SyncDayType
        {
            get { return _syncDayType; }
            set { _syncDayType = value; }
        }

        private string _timeTitle;

        public string TimeTitle
        {
            get { return _timeTitle; }
            set
            {
                _timeTitle = value;
                OnPropertyChanged("TimeTitle");
            }
        }

        private int _row;

        /// <summary>
        /// Row and Column give a grid position and raise no notification, so set them before the
        /// item is laid out.
        /// </summary>
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        private int _column;

        public int Column
        {
            get { return _column; }
            set { _column = value; }
        }
	

        private string  selectedImage;

        public string SelectedImage
        {
            get { return selectedImage; }
            set {
                selectedImage = value;
                OnPropertyChanged("SelectedImage");
            }
        }

        private Brush selectedBrush;

        /// <summary>
        /// Unlike SelectedImage, this setter does not notify. A brush assigned after binding is not
        /// pushed to the view.
        /// </summary>
        public Brush SelectedBrush
        {
            get { return selectedBrush; }
            set
            {
                selectedBrush = value;
            }
        }

        private string effectColor;

        public string EffectColor
        {
            get { return effectColor; }
            set { 
                effectColor = value;
                 OnPropertyChanged("EffectColor");
            }
        }

        /// <summary>
        /// Starts as true, so the bound control is enabled until a caller turns it off.
        /// </summary>
        private bool isRBEnabled=true;

        public bool IsRBEnabled
        {
            get { return isRBEnabled; }
            set { 
                isRBEnabled = value;
                OnPropertyChanged("IsRBEnabled");
            }
        }

        /// <summary>
        /// Starts as false, so a bound control is in its non-empty state until a caller sets this
        /// to true.
        /// </summary>
        private bool isTrafficEmpty;

        public bool IsTrafficEmpty
        {
            get { return isTrafficEmpty; }
            set { 
                isTrafficEmpty = value;
                OnPropertyChanged("IsTrafficEmpty");
            }
        }

        private ICommand getTrafficCommand;

        /// <summary>
        /// Has no default value. It stays null until assigned, and a control bound to a null
        /// command has no action.
        /// </summary>
        public ICommand GetTrafficCommand
        {
            get { return getTrafficCommand; }
            set {
                getTrafficCommand = value;
                OnPropertyChanged("GetTrafficCommand");
            }
        }

    }
}
