namespace AnyTrans_for_Cloud.ViewModel.RightSlideViewModel
{
    public class SyncViewModel : ViewModelBase
    {
    }
}
