/*
 * Holds the display state of one activity task entry for binding: localized texts, visibilities,
 * sizes, a day count and the button command. Texts taken from language resources also have their
 * resource keys stored in the public key fields. The constructor subscribes to the language-change
 * notification. On each change, every key that is set is read again and the new text goes through
 * the notifying setters.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;
using ToolHelper.SysLog;
using System.Windows;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.Model.ActivityTask
{
    public class ActivityTaskModel : ViewModelBase
    {
        /// <summary>
        /// TaskImage, TaskType, DayValue and ButtonClick call no OnPropertyChanged, so values set
        /// after binding are not pushed to the view.
        /// </summary>
        private string taskImage;

        public string TaskImage
        {
            get { return taskImage; }
            set { taskImage = value; }
        }

        private string taskTitle;

        public string TaskTitle
        {
            get { return taskTitle; }
            set { taskTitle = value;OnPropertyChanged("TaskTitle"); }
        }

        private string taskTitleDescription;

        public string TaskTitleDescription
        {
            get { return taskTitleDescription; }
            set { taskTitleDescription = value; OnPropertyChanged("TaskTitleDescription"); }
        }

        private string taskDescription;

        public string TaskDescription
        {
            get { return taskDescription; }
            set { taskDescription = value; OnPropertyChanged("TaskDescription"); }
        }

        private string taskButtonText;

        public string TaskButtonText
        {
            get { return taskButtonText; }
            set { taskButtonText = value; OnPropertyChanged("TaskButtonText"); }
        }

        /// <summary>
        /// The completed marker starts hidden, as does the load-day element.
        /// </summary>
        private Visibility taskCompletedVisibility = Visibility.Collapsed;

        public Visibility TaskCompletedVisibility
        {
            get { return taskCompletedVisibility; }
            set { taskCompletedVisibility = value; OnPropertyChanged("TaskCompletedVisibility"); }
        }

        private string taskCompletedText;

        public string TaskCompletedText
        {
            get { return taskCompletedText; }
            set { taskCompletedText = value; OnPropertyChanged("TaskCompletedText"); }
        }

        private ActivityTaskEnum taskType;

        public ActivityTaskEnum TaskType
        {
            get { return taskType; }
            set { taskType = value; }
        }
        /// <summary>
        /// The default button width of 90 and item height of 61 apply until a caller sets other
        /// values.
        /// </summary>
        private double taskButtonWidth = 90;

        public double TaskButtonWidth
        {
            get { return taskButtonWidth; }
            set { taskButtonWidth = value; OnPropertyChanged("TaskButtonWidth"); }
        }
        private double itemHeight = 61;

        public double ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = value; OnPropertyChanged("ItemHeight"); }
        }

        public Visibility VisibilityLine
        {
            get
            {
                return visibilityLine;
            }
            set
            {
                visibilityLine = value;
                OnPropertyChanged("VisibilityLine");
            }
        }

        private Visibility _loadDayVisibility = Visibility.Collapsed;

        public Visibility LoadDayVisibility
        {
            get { return _loadDayVisibility; }
            set
            {
                _loadDayVisibility = value;
                OnPropertyChanged("LoadDayVisibility");
            }
        }

        private Visibility visibilityLine;

        private Visibility _daysVisibility;

        public Visibility DaysVisibility
        {
            get { return _daysVisibility; }
            set
            {
                _daysVisibility = value;
                OnPropertyChanged("DaysVisibility");
            }
        }

        private bool _loadActive;

        public bool LoadActive
        {
            get { return _loadActive; }
            set
            {
                _loadActive = value;
                OnPropertyChanged("LoadActive");
            }
        }
        /// <summary>
        /// Day count substituted into the ActivityProgress_Day1 description. Setting it doesn't
        /// refresh TaskDescription until the next language change.
        /// </summary>
        private int _dayValue;

        public int DayValue
        {
            get { return _dayValue; }
            set
            {
                _dayValue = value;
            }
        }
        private ICommand buttonClick;

        public ICommand ButtonClick
        {
            get { return buttonClick; }
            set { buttonClick = value; }
        }

        /// <summary>
        /// Subscribes to the shared language notifier, which then holds a reference to this model
        /// for as long as the subscription stays.
        /// </summary>
        public ActivityTaskModel()
        {
            RadioNotification.GetInstence().LanguageUpdatedEvent += new RadioNotification.LanguageUpdatedHandler(ActivityTaskModel_LanguageUpdatedEvent);
        }

        /// <summary>
        /// Resource keys set by callers. A null or empty key leaves its text untouched when the
        /// language changes.
        /// </summary>
        public string taskTitleKey;
        public string taskDescriptionKey;
        public string taskButtonTextKey;
        public string taskCompletedTextKey;
        void ActivityTaskModel_LanguageUpdatedEvent()
        {
            if (!string.IsNullOrEmpty(taskTitleKey))
            {
                TaskTitle = LanguageResManager.GetResourceValue(taskTitleKey);
            }
            if (!string.IsNullOrEmpty(taskDescriptionKey))
            {
                // Only this key's text is passed through string.Format, with DayValue as its
                // argument. For DayValue 3, the localized text gets 3 in its first placeholder.
                if (taskDescriptionKey == "ActivityProgress_Day1")
                {
                    TaskDescription = string.Format(LanguageResManager.GetResourceValue(taskDescriptionKey), this.DayValue);
                }
                else
                {
                    TaskDescription = LanguageResManager.GetResourceValue(taskDescriptionKey);
                }
            }
            if (!string.IsNullOrEmpty(taskButtonTextKey))
            {
                TaskButtonText = LanguageResManager.GetResourceValue(taskButtonTextKey);
            }

            if (!string.IsNullOrEmpty(taskCompletedTextKey))
            {
                TaskCompletedText = LanguageResManager.GetResourceValue(taskCompletedTextKey);
            }
        }
    }
}
