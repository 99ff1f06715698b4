using AnyTrans_for_Cloud.ViewModel;
using ToolHelper.SysLog;
namespace AnyTrans_for_Cloud.Model.CloudDetail
{
    /// <summary>
    /// Model for Preparing file progress
    /// </summary>
    public class PrepareCloudDetailModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty rather than null, and changes raise no notification, unlike the totals
        /// below.
        /// </summary>
        private string _transferGUID = "";

        public string TransferGUID
        {
            get { return _transferGUID; }
            set { _transferGUID = value; }
        }

        private int _prepareTotalItems;
        /// <summary>
        /// Count of total preparing items
        /// </summary>
        public int PrepareTotalItems
        {
            get { return _prepareTotalItems; }
            set
            {
                _prepareTotalItems = value;
                OnPropertyChanged("PrepareTotalItems");
            }
        }

        /// <summary>
        /// Held as long so totals above int.MaxValue (2,147,483,647) still fit.
        /// </summary>
        private long _prepareTotalSize;
        /// <summary>
        /// Total size of to be prepared final items.
        /// </summary>
        public long PrepareTotalSize
        {
            get { return _prepareTotalSize; }
            set
            {
                _prepareTotalSize = value;
                OnPropertyChanged("PrepareTotalSize");
            }
        }
    }
}
