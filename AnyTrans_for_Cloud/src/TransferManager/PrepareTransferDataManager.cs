/*
 * Keeps one shared list of items prepared for upload and shows or hides a border from that list's
 * size. getInstence creates the instance on first use and hooks the collection's change event, so
 * the list and PrepareBorderVisual stay in step without callers setting visibility themselves.
 */
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Model.Enum;
using AnyTrans_for_Cloud.Model.Setting;
using AnyTrans_for_Cloud.Utils.Client;
using AnyTrans_for_Cloud.Utils.Common;
using AnyTrans_for_Cloud.Utils.FileHelp;
using AnyTrans_for_Cloud.Utils.Log;
using AnyTrans_for_Cloud.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace AnyTrans_for_Cloud.TransferManager
{
    public class PrepareTransferDataManager : ViewModelBase
    {
        /// <summary>
        /// Holds the single instance handed out by getInstence; it stays null until the first call.
        /// </summary>
        private static PrepareTransferDataManager _instence;

        public static PrepareTransferDataManager getInstence()
        {
            if (_instence == null)
            {
                _instence = new PrepareTransferDataManager();
                // Subscribes once, at creation, so repeated getInstence calls never attach
                // duplicate handlers.
                _instence.PrepareUploadDataList.CollectionChanged += _instence.OnPrepareCollectionChange;
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        private Visibility _prepareBorderVisual = Visibility.Collapsed;

        public Visibility PrepareBorderVisual
        {
            get { return _prepareBorderVisual; }
            set
            {
                _prepareBorderVisual = value; OnPropertyChanged("PrepareBorderVisual");
            }
        }

        private ObservableCollection<PrepareCloudDetailModel> _prepareUploadDataList = new ObservableCollection<PrepareCloudDetailModel>();

        public ObservableCollection<PrepareCloudDetailModel> PrepareUploadDataList
        {
            get { return _prepareUploadDataList; }
            set { _prepareUploadDataList = value; OnPropertyChanged("PrepareUploadDataList"); }
        }

        /// <summary>
        /// Only Add and Remove actions change visibility; Clear raises Reset, Replace and Move
        /// raise their own actions, and all of these leave the border as it was.
        /// </summary>
        private void OnPrepareCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (PrepareUploadDataList.Count > 0)
                {
                    PrepareBorderVisual = Visibility.Visible;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Collapses only after the last item goes, e.g. removing one of two items leaves
                // Count at 1 and the border visible.
                if (PrepareUploadDataList.Count <= 0)
                {
                    PrepareBorderVisual = Visibility.Collapsed;
                }
            }

        }
    }
}
