using AnyTrans_for_Cloud.Caches;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Resource.Localization.LocalizedResource;
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using AnyTrans_for_Cloud.Utilities;
using ProductCommon.Controller;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using System.Windows;

using Microsoft.Win32;
using SyncCloudLib.CloudSync.Classes;
using SyncCloudLib.CloudSync.Enums;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    public class UploadToCloudViewModel : ViewModelBase
    {
        private ObservableCollection<CloudDetailEntityModel> _targetCloudList;
        public ObservableCollection<CloudDetailEntityModel> TargetCloudList
        {
            get { return _targetCloudList; }
            set
            {
                _targetCloudList = value;
                base.OnPropertyChanged("TargetCloudList");
            }
        }

        private ICommand _uploadToCloudCommand;
        public ICommand UploadToCloudCommand
        {
            get
            {
                return new RelayCommand(p => OnUploadCommand());
            }
            set
            {
                _uploadToCloudCommand = value;
                base.OnPropertyChanged("UploadToCloudCommand");
            }
        }

        private List<CloudDetailEntityModel> _selectTargetList;

        public List<CloudDetailEntityModel> SelectTargetList
        {
            get { return _selectTargetList; }
            set { _selectTargetList = value; }
        }
	
        public UploadToCloudViewModel()
        {
            CreateSyncList();
        }

        private void CreateSyncList()
        {
            LeftMenuControlViewModel menuControlViewModel = ProgramCaches.getInstence().MenuControlVM;
            if (menuControlViewModel != null && menuControlViewModel.MyCloudList.Count > 0)
            {
                if(TargetCloudList==null)
                {
                    TargetCloudList = new ObservableCollection<CloudDetailEntityModel>();
                }
                else
                {
                    TargetCloudList.Clear();
                }
                CloudDetailControlViewModel viewModel = null;
                foreach (MenuCloudDataMode data in menuControlViewModel.MyCloudList)
                {
                    if (data.WebCloudBaseModel != null
                        && data.WebCloudBaseModel.Cloud != null
                        && data.CloudType != ToolHelper.Common.CloudEnum.Photos)
                    {
                        viewModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(data.WebCloudBaseModel.Cloud.CloudDriveId) as CloudDetailControlViewModel;
                        if (viewModel == null)
                        {
                            viewModel = new CloudDetailControlViewModel(data);
                            ProgramViewModelCaches.GetInstance().CacheViewModelData(data.WebCloudBaseModel.Cloud.CloudDriveId, viewModel);
                        }
                        CloudDetailEntityModel entity = viewModel.CloudParentNode;
                        if (entity != null)
                        {
                            entity.ResetCheckedState();
                            TargetCloudList.Add(entity);
                        }
                    }
                }
            }
        }

        private List<CloudDetailEntityModel> FindSyncList(List<CloudDetailEntityModel> modelList)
        {
            List<CloudDetailEntityModel> resultList = new List<CloudDetailEntityModel>();
            if (modelList != null)
            {
                foreach (CloudDetailEntityModel model in modelList)
                {
                    if (model.IsTargetChecked)
                    {
                        resultList.Add(model);
                    }
                    else
                    {
                        if (model.ChildFileList != null)
                        {
                            List<CloudDetailEntityModel> subModelList = model.ChildFileList.ToList();
                            foreach (CloudDetailEntityModel submodel in FindSyncList(subModelList))
                            {
                                resultList.Add(submodel);
                            }
                        }
                    }
                }
            }
            return resultList;
        }

        private void OnUploadCommand()
        {
            SelectTargetList = FindSyncList(this.TargetCloudList?.ToList());
            if (SelectTargetList == null || SelectTargetList.Count == 0)
            {
                return;
            }
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
    }
}
