using System.ComponentModel;

namespace AnyTrans_for_Cloud.ViewModel
{
    /// <summary>
    /// Base of the program's view models: raises PropertyChanged for bindings.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isSelected;

        /// <summary>
        /// Whether the item is selected in its list
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // Raised on every set, even when the value is unchanged.
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// Tells the bindings that a property changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so a subscriber leaving between the check and the call
            // cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
