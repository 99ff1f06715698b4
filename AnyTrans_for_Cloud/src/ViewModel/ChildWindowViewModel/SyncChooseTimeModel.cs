/*
 * Holds one time value for a sync schedule picker. Setting TimeCount stores the number and writes
 * its two-digit text into TimeString, which raises the change notification.
 */
namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    public class SyncChooseTimeModel : ViewModelBase
    {
        private bool isEnabled = true;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private int timeCount;

        public int TimeCount
        {
            get { return timeCount; }
            set
            {
                timeCount = value;
                // The "00" format pads to two digits, so 5 becomes "05". TimeCount raises no
                // notification of its own, so views see a new count only through TimeString.
                TimeString = value.ToString("00");
            }
        }

        private string _timeString;

        public string TimeString
        {
            get { return _timeString; }
            set{
                _timeString = value;
                OnPropertyChanged("TimeString");
            }
        }
    }
}
