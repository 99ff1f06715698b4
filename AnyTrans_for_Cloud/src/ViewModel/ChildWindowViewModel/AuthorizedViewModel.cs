using System.Windows.Input;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    /// <summary>
    /// The window shown while a cloud waits for its authorization in the browser
    /// </summary>
    public class AuthorizedViewModel : ViewModelBase
    {
        private readonly CloudDataMode _cloudData;
        private readonly AddControlViewModel _addControlViewModel;

        /// <summary>
        /// Creating this view model opens the authorization at once; addControlViewModel must not
        /// be null.
        /// </summary>
        public AuthorizedViewModel(CloudDataMode cloudData, AddControlViewModel addControlViewModel)
        {
            _cloudData = cloudData;
            _addControlViewModel = addControlViewModel;
            // The command retries the authorization for the same cloud.
            UnAuthorizedCommand = new RelayCommand(p => OnUnAuthorizedCommandMethod());
            // The window opens with the authorization started in the browser
            OnUnAuthorizedCommandMethod();
        }

        public ICommand UnAuthorizedCommand { get; private set; }

        /// <summary>
        /// Opens the cloud's authorization in the browser (again)
        /// </summary>
        public void OnUnAuthorizedCommandMethod()
        {
            _addControlViewModel.ReOpenCloudAuthorized(_cloudData);
        }
    }
}
