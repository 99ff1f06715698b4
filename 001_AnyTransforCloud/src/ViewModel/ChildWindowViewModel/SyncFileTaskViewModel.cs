namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    public class SyncFileTaskViewModel : ViewModelBase
    {
    }
}
