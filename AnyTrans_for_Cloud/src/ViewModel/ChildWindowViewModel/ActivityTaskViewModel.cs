using System.Collections.ObjectModel;
using AnyTrans_for_Cloud.Model.ActivityTask;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    /// <summary>
    /// The activity tasks window: the tasks it lists
    /// </summary>
    public class ActivityTaskViewModel : ViewModelBase
    {
        private ObservableCollection<ActivityTaskModel> _taskCollection = new ObservableCollection<ActivityTaskModel>();

        public ObservableCollection<ActivityTaskModel> TaskCollection
        {
            get { return _taskCollection; }
            // Replacing the collection raises a change. Adding items is reported by the collection
            // itself.
            set { _taskCollection = value; OnPropertyChanged("TaskCollection"); }
        }
    }
}
