/*
 * Model for one toolbar button: its type, a separator visibility, a localized label, and click and
 * single-click commands. The label is resolved from MenuNameKey when the key is set and again on
 * each language change. MenuName refuses empty values, so a lookup that yields null or empty keeps
 * the previous label.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;
using System.Windows;
using System.Windows.Input;


namespace AnyTrans_for_Cloud.Model
{
    public class ToolButtonModel : ViewModelBase
    {
        /// <summary>
        /// The separator starts hidden.
        /// </summary>
        private Visibility _lineVisibility = Visibility.Collapsed;

        public ToolButtonModel()
        {
            // Each language change re-reads the label from MenuNameKey through the shared
            // notifier. The subscription is made once per instance.
            RadioNotification.GetInstence().LanguageUpdatedEvent += delegate
            {
                MenuName = LanguageResManager.GetResourceValue(MenuNameKey);
            };
        }

        private ToolButtonEnum _buttonType;

        public ToolButtonEnum ButtonType
        {
            get { return _buttonType; }
            set { _buttonType = value; OnPropertyChanged("ButtonType"); }
        }

        public Visibility LineVisibility
        {
            get { return _lineVisibility; }
            set { _lineVisibility = value; OnPropertyChanged("LineVisibility"); }
        }


        private string _menuNameKey;

        public string MenuNameKey
        {
            get { return _menuNameKey; }
            set
            {
                _menuNameKey = value;
                // Resolved at once, so assigning the key is enough to show the label in the
                // current language.
                MenuName = LanguageResManager.GetResourceValue(MenuNameKey);
            }
        }

        private string _menuName;

        public string MenuName
        {
            get { return _menuName; }
            set
            {
                // A null or empty value is dropped with no notification. For example, a key whose
                // lookup returns "" leaves the old label in place.
                if (!string.IsNullOrEmpty(value))
                {
                    _menuName = value; OnPropertyChanged("MenuName");
                }
            }
        }

        private ICommand _clickCommand;

        public ICommand ClickCommand
        {
            get { return _clickCommand; }
            set { _clickCommand = value; OnPropertyChanged("ClickCommand"); }
        }

        private ICommand _singleClickCommand;
        public ICommand SingleClickCommand
        {
            get { return _singleClickCommand; }
            set { _singleClickCommand = value; OnPropertyChanged("SingleClickCommand"); }
        }
    }
}
