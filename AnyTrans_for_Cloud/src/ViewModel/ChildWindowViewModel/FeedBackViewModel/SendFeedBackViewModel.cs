/*
 * Runs a feedback dialog in which the user enters a title and description, attaches up to five
 * files of at most 2 MB each, and submits them through CloudManager. The constructor subscribes to
 * CloudManager progress and finish events. It also starts a thread that builds a log zip and adds
 * it as an attachment. Each attachment is a FeedBackEntityModel held in both uploadList and the
 * bound UploadFileItemList, with its own task id and FBUploadModel. SubmitFeedBack validates the
 * text, then StartSubmitFile uploads unfinished items on a worker thread and collects the URLs
 * that the finish handler stored. It then calls FeedBackMethod. The shared isCancel flag lets
 * CancelSubmitLog stop that loop and silence the event handlers.
 */
using AnyTrans_for_Cloud;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow.FeedBackView;
using CloudManagerment.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using ToolHelper.SysLog;
using Application = System.Windows.Application;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.FeedBackViewModel
{
    /// <summary>
    /// uploadList and UploadFileItemList receive the same model instances in the same places, and
    /// CancelUploadFile removes from both. The size cap limitUploadSize is 2097152 bytes, which is
    /// 2 × 1024 × 1024. SendFeedBackView is not assigned here, and every use checks it for null
    /// before toggling the submit button.
    /// </summary>
    public class SendFeedBackViewModel : ViewModelBase
    {

        #region 属性
        /// <summary>
        /// 单个文件上传限制大小
        /// </summary>
        private long limitUploadSize = 2097152;//2M

        /// <summary>
        /// 结果view
        /// </summary>
        public SendFeedBackControl SendFeedBackView;

        /// <summary>
        /// 反馈文件上传list
        /// </summary>
        private List<FeedBackEntityModel> uploadList;

        /// <summary>
        /// 反馈问题上传成功后的文件urlList
        /// </summary>
        private List<string> uploadURLList = new List<string>();

        /// <summary>
        /// 是否反馈成功
        /// </summary>
        private bool isSubmitSuccess;

        /// <summary>
        /// 是否取消
        /// </summary>
        private bool isCancel;

        /// <summary>
        /// 是否在上传日志文件
        /// </summary>
        public bool isUploadLog;


        /// <summary>
        /// 反馈标题
        /// </summary>
        private string _submitTitleText = "";
        /// <summary>
        /// SubmitFeedBack rejects an empty title and a title longer than 200 characters. A
        /// whitespace-only title passes, because only null or empty is checked.
        /// </summary>
        public string SubmitTitleText
        {
            get { return _submitTitleText; }
            set { _submitTitleText = value; OnPropertyChanged("SubmitTitleText"); }
        }

        /// <summary>
        /// 反馈问题描述
        /// </summary>
        private string _submitTitleDecriptionText = "";
        /// <summary>
        /// SubmitFeedBack requires a non-empty description of between 10 and 40000 characters,
        /// inclusive.
        /// </summary>
        public string SubmitTitleDecriptionText
        {
            get { return _submitTitleDecriptionText; }
            set { _submitTitleDecriptionText = value; OnPropertyChanged("SubmitTitleDecriptionText"); }
        }

        /// <summary>
        /// 反馈成功panel信息
        /// </summary>
        private Visibility _successPanelVisual = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed and is set Visible only after FeedBackMethod returns a non-null result
        /// and no cancel has happened.
        /// </summary>
        public Visibility SuccessPanelVisual
        {
            get { return _successPanelVisual; }
            set { _successPanelVisual = value; OnPropertyChanged("SuccessPanelVisual"); }
        }

        /// <summary>
        /// 是否默认选中下载反馈问题单号复选框
        /// </summary>
        private bool _successChecked = false;
        public bool SuccessChecked
        {
            get { return _successChecked; }
            set { _successChecked = value; OnPropertyChanged("SuccessChecked"); }
        }

        /// <summary>
        /// 提交失败panel信息
        /// </summary>
        private Visibility _submitErrorVisual = Visibility.Hidden;
        /// <summary>
        /// Uses Hidden rather than Collapsed when no error is shown, so WPF keeps the space the tip
        /// occupies.
        /// </summary>
        public Visibility SubmitErrorVisual
        {
            get { return _submitErrorVisual; }
            set { _submitErrorVisual = value; OnPropertyChanged("SubmitErrorVisual"); }
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        private string _errorText = "";
        public string ErrorText
        {
            get { return _errorText; }
            set { _errorText = value; OnPropertyChanged("ErrorText"); }
        }

        /// <summary>
        /// 上传文件的list
        /// </summary>
        private ObservableCollection<FeedBackEntityModel> _uploadFileItemList = new ObservableCollection<FeedBackEntityModel>();
        /// <summary>
        /// Changed on the UI thread through the dispatcher or UI-thread commands, but read from the
        /// submit worker thread and the event handlers. The handlers search a ToList snapshot.
        /// </summary>
        public ObservableCollection<FeedBackEntityModel> UploadFileItemList
        {
            get { return _uploadFileItemList; }
            set { _uploadFileItemList = value; OnPropertyChanged("UploadFileItemList"); }
        }

        /// <summary>
        /// 反馈标题是否可用【点击提交后状态禁用】
        /// </summary>
        private bool _titleIsEnabled = true;
        public bool TitleIsEnabled
        {
            get { return _titleIsEnabled; }
            set { _titleIsEnabled = value; OnPropertyChanged("TitleIsEnabled"); }
        }

        /// <summary>
        /// 反馈内容是否可用【点击提交后状态禁用】
        /// </summary>
        private bool _contentIsEnabled = true;
        public bool ContentIsEnabled
        {
            get { return _contentIsEnabled; }
            set { _contentIsEnabled = value; OnPropertyChanged("ContentIsEnabled"); }
        }
        #endregion

        #region Command
        ICommand _uploadSendFileCommand;
        /// <summary>
        /// Each read builds a new RelayCommand that opens the file picker through
        /// UploadSendFeedBackFile.
        /// </summary>
        public ICommand UploadSendFileCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    this.UploadSendFeedBackFile();
                });
            }
            set
            {
                _uploadSendFileCommand = value;
            }
        }

        #endregion

        #region 构造方法
        public SendFeedBackViewModel()
        {
            ////注册反馈问题文件上传
            CloudManagerment.CloudManager.CloudProgress += this.CloudManager_UploadFeedBackProgress;
            // Both handlers match events by UploadFeedBackTaskId, so events for task ids not in
            // UploadFileItemList change nothing.
            CloudManagerment.CloudManager.CloudFinish += this.CloudManager_UploadFeedBackFinished;

            // Returns at once, and the log zip appears in the list later when its thread finishes.
            this.InitUploadList();
        }

        /// <summary>
        /// 初始化上传反馈需求
        /// </summary>
        private void InitUploadList()
        {

            ////把问题收集文件加入到list

            Thread Ziplogthread = new Thread(() =>
            {
                SendFeedBackManager feedBackManager = new SendFeedBackManager();

                // Zipping runs off the UI thread. A null or empty path means no log attachment is
                // added.
                string zipPath = feedBackManager.CreateZipPackage();

                if (!string.IsNullOrEmpty(zipPath))
                {

                    // uploadList may be created here on the worker thread or in
                    // UploadSendFeedBackFile on the UI thread, whichever runs first.
                    if (uploadList == null) { uploadList = new List<FeedBackEntityModel>(); }
                    // Stops without adding anything when the application is already gone.
                    if (Application.Current == null) { return; }
                    // The model is created and added on the dispatcher thread because
                    // UploadFileItemList is bound to the view. A zip over 2 MB makes
                    // CreateUploadModel return null and is silently dropped.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FeedBackEntityModel model = CreateUploadModel(zipPath);
                        if (model != null)
                        {
                            uploadList.Add(model);
                            this.UploadFileItemList.Add(model);
                        }
                    });
                }
            }
            )
            { Name = "ZipLogPackageThread" };
            Ziplogthread.Start();
        }

        #endregion



        #region 选则反馈文件【点击上传文件链接】

        /// <summary>
        /// 上传文件
        /// </summary>
        public void UploadSendFeedBackFile()
        {
            // Clears any earlier tip so that only errors from this selection are shown.
            this.ControlErrorTipVisualMethod(false, "");

            List<string> fileList = new List<string>();
            OpenFileDialog choiceFile = new OpenFileDialog();
            choiceFile.Multiselect = true;//可以多选
            if (choiceFile.ShowDialog() == DialogResult.OK)
            {
                fileList = choiceFile.FileNames.ToList();
            }
            else
            {
                // A cancelled dialog leaves both lists untouched.
                return;
            }
            if (fileList == null || fileList.Count() == 0)
            {
                LogMessager.WriteInfo("UploadSendFeedBackFile Choose Files Is Null.");
                return;
            }

            // With five items already listed, every file in the selection is refused. The log zip
            // counts toward the five.
            if (this.UploadFileItemList.Count >= 5)
            {
                this.ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_UploadWarnTips"));
                return;
            }
            else
            {
                //长度大于4显示最多上传报错提示
                if (fileList.Count > 4)
                {
                    // Only warns and does not return; the loop below still adds files until the
                    // list reaches five.
                    this.ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_UploadWarnTips"));
                }
            }

            if (uploadList == null)
            {
                uploadList = new List<FeedBackEntityModel>();
            }

            //开始上传
            foreach (string file in fileList)
            {
                // Missing or oversized files yield null and are skipped without counting toward
                // the cap.
                FeedBackEntityModel model = CreateUploadModel(file);
                if (model != null)
                {
                    uploadList.Add(model);
                    this.UploadFileItemList.Add(model);
                }
                //最多限制5个反馈文件
                if (this.UploadFileItemList.Count == 5)
                {
                    // The count is checked after each add. For example, with 2 items listed and 4
                    // chosen, three are added and the fourth is not.
                    break;
                }
            }

            //显示导致上传错误提示
            if (fileList.Count > uploadList.Count)
            {
                // Compares the number chosen with the whole uploadList, which includes earlier
                // items. For example, 3 chosen with 1 oversized and 2 already listed gives 3 > 4,
                // which is false, so no tip is shown.
                this.ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_UploadWarnTips"));
            }
        }

        /// <summary>
        /// Returns null when the file does not exist or exceeds limitUploadSize. A file of exactly
        /// 2097152 bytes is accepted.
        /// </summary>
        private FeedBackEntityModel CreateUploadModel(string filePath)
        {
            FeedBackEntityModel _transferData = null;

            if (System.IO.File.Exists(filePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);

                //超过2M
                if (fileInfo.Length > limitUploadSize)
                {
                    return null;
                }

                string fileName = ToolHelper.FileNameTools.FileNameTool.GetPathInFileName(filePath);


                _transferData = new FeedBackEntityModel();
                _transferData.UploadPath = filePath;
                // A fresh Guid is the key that the progress and finish handlers use to find this
                // model.
                _transferData.UploadFeedBackTaskId = Guid.NewGuid().ToString();
                _transferData.FileSize = fileInfo.Length;
                // FileName stays unset when the helper returns an empty name.
                if (!string.IsNullOrEmpty(fileName))
                {
                    _transferData.FileName = fileName;
                }

                //得到文件后缀
                string fileType = ToolHelper.FileNameTools.FileNameTool.GetFileExtension(fileName);
                // The extension comes from fileName, so it follows that name even when it is
                // empty.
                _transferData.FileType = ToolsHelperView.GetFileType(fileType);
                // The command captures this model, so cancelling removes exactly this item from
                // both lists.
                _transferData.CancelUploadCommand = new RelayCommand((para) =>
                {
                    this.CancelUploadFile(_transferData);
                });

                // Every accepted model leaves here with an FbModel, which the upload and cancel
                // calls depend on.
                this.CreateFBCloudModel(_transferData);
            }

            return _transferData;
        }

        /// <summary>
        /// 得到文件上传model
        /// </summary>
        /// <returns></returns>
        private void CreateFBCloudModel(FeedBackEntityModel uploadModel)
        {
            // Each file gets its own CancellationTokenSource inside its FBUploadModel, separate
            // from every other attachment.
            CancellationTokenSource cancellationToken = new CancellationTokenSource();


            FBUploadModel fbModel = new FBUploadModel(uploadModel.UploadPath, cancellationToken);
            uploadModel.FbModel = fbModel;
        }

        /// <summary>
        /// 开始上传反馈相关上传文件
        /// </summary>
        /// <param name="uploadList"></param>
        private void StartUploadFeedBack(List<FeedBackEntityModel> uploadList)
        {
            Thread uploadThread = new Thread(() =>
            {
                foreach (FeedBackEntityModel uploadModel in uploadList)
                {
                    // Files are sent one after another in list order under the "feedback"
                    // category, each with its own task id for event matching.
                    CloudManagerment.CloudManager.FeedBackUploadFile(uploadModel.FbModel, uploadModel.UploadFeedBackTaskId, "feedback");
                    
                }
            });
            uploadThread.Start();
            uploadThread.Name = "UploadFeedBack";
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        /// <param name="fileName"></param>
        private void CancelUploadFile(FeedBackEntityModel uploadModel)
        {
            // A model without an FbModel is still removed from the lists.
            if (uploadModel.FbModel != null)
            {
                CloudManagerment.CloudManager.CancelFB(uploadModel.FbModel);
            }
            // Removal runs on the dispatcher because UploadFileItemList is bound to the view.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (UploadFileItemList != null)
                {
                    UploadFileItemList.Remove(uploadModel);
                }

                if (uploadList != null)
                {
                    uploadList.Remove(uploadModel);
                }
                if (uploadList == null || uploadList.Count == 0)
                {
                    // Once no attachments remain, isUploadLog is cleared.
                    this.isUploadLog = false;
                }
            });
        }
        #endregion

        #region 提交反馈问题

        /// <summary>
        /// 提交结果
        /// </summary>
        public void SubmitFeedBack()
        {
            // Resets the cancel and upload flags from any earlier attempt before validating.
            this.isCancel = false;
            this.isUploadLog = false;
            this.ControlErrorTipVisualMethod(false, "");
            // The checks run in order: empty title, title over 200, empty description, description
            // under 10, then over 40000. Only the first failure is shown. For example, a
            // 9-character description gets SubmitDescriptErrorTip, which is also the key used for
            // text over 40000.
            if (string.IsNullOrEmpty(this.SubmitTitleText))
            {
                ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_SubmitNullErrorTip"));
                return;
            }

            if (this.SubmitTitleText.Length > 200)
            {
                ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_SubmitTitleErrorTip"));
                return;
            }
            if (string.IsNullOrEmpty(SubmitTitleDecriptionText))
            {
                ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_DescriptionNullErrorTip"));
                return;
            }
            else if (SubmitTitleDecriptionText.Length < 10)
            {
                ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_SubmitDescriptErrorTip"));
                return;
            }
            //限制40000
            else if (SubmitTitleDecriptionText.Length > 40000)
            {
                ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_SubmitDescriptErrorTip"));
                return;
            }
            //开始提交
            StartSubmitFile();
        }

        /// <summary>
        /// 取消提交日志操作(点击了取消按钮就执行此步骤)
        /// </summary>
        public void CancelSubmitLog()
        {
            // With a null or empty uploadList the method does nothing, and isCancel is left
            // unchanged.
            if (this.uploadList != null && this.uploadList.Count > 0)
            {
                // Setting isCancel first makes the submit loop stop at the next item, skips
                // FeedBackMethod if the worker has not reached it yet, and makes both event
                // handlers ignore later events.
                this.isCancel = true;
                try
                {
                    foreach (var uploadFileItem in uploadList)
                    {
                        // Only items that are still uploading are cancelled and reset. Completed
                        // items keep their FeedBackPath for a later submit.
                        if (uploadFileItem.FbModel != null && uploadFileItem.IsUploading)
                        {
                            CloudManagerment.CloudManager.CancelFB(uploadFileItem.FbModel);
                            uploadFileItem.IsUploadComplete = false;
                            uploadFileItem.IsUploading = false;
                            uploadFileItem.UploadProgress = 0;
                            uploadFileItem.FeedBackPath = "";
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception here is only logged, and the UI is still re-enabled below.
                    LogMessager.WriteInfo("Cancel submit log exception:" + ex.Message);
                }

                if (Application.Current == null) { return; }
                // The button and text fields are re-enabled on the UI thread so the user can edit
                // and submit again.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (this.SendFeedBackView != null)
                    {
                        this.SendFeedBackView.sumitBtn.IsEnabled = true;
                    }
                    this.isUploadLog = false;
                    this.TitleIsEnabled = true;
                    this.ContentIsEnabled = true;
                });
            }
        }

        /// <summary>
        /// 开始提交
        /// </summary>
        private void StartSubmitFile()
        {
            // Cleared so a result left from a previous submit cannot count as success.
            this.isSubmitSuccess = false;

            if (Application.Current == null) { return; }
            // Invoke is synchronous, so the inputs are disabled before the worker thread starts.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.SendFeedBackView != null)
                {
                    this.SendFeedBackView.sumitBtn.IsEnabled = false;
                }
                this.TitleIsEnabled = false;
                this.ContentIsEnabled = false;
            });


            Thread submitThread = new Thread(() =>
            {
                if (this.uploadList != null && this.uploadList.Count > 0)
                {
                    // Marks that attachment uploads are in progress. CancelSubmitLog and
                    // CancelUploadFile clear this flag.
                    this.isUploadLog = true;
                    for (int i = 0; i < uploadList.Count; i++)
                    {
                        // isCancel is checked before each item, so a cancel stops later files but
                        // not the call already running.
                        if (isCancel)
                        {
                            break;
                        }

                        //未上传的开始上传
                        if (!uploadList[i].IsUploadComplete)
                        {
                            uploadList[i].IsUploaded = true;
                            uploadList[i].IsUploading = true;

                            CloudManagerment.CloudManager.FeedBackUploadFile(uploadList[i].FbModel, uploadList[i].UploadFeedBackTaskId, "feedback");
                        }
                    }
                }
                //上传结果GUID
                uploadURLList.Clear();
                // The list is read right after the upload calls return, so it holds only paths the
                // finish handler has set by then. Items without a path are left out, and feedback
                // is still sent without them.
                for (int i = 0; i < this.UploadFileItemList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(UploadFileItemList[i].FeedBackPath))
                    {
                        uploadURLList.Add(UploadFileItemList[i].FeedBackPath);
                    }
                }

                // A cancel during the uploads means FeedBackMethod is never called.
                if (isCancel)
                {
                    return;
                }
                //开始反馈问题
                if (CloudManagerment.CloudManager.FeedBackMethod(this.SubmitTitleText, this.SubmitTitleDecriptionText, uploadURLList) != null)
                {
                    isSubmitSuccess = true;
                }

                if (!isCancel)
                {
                    if (Application.Current == null) { return; }
                    // The result is applied on the UI thread. On success the inputs stay disabled;
                    // on failure a generic tip is shown and the inputs are re-enabled for another
                    // try.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (isSubmitSuccess)
                        {
                            // Checked again because a cancel may arrive while FeedBackMethod is
                            // running or before the dispatcher runs this code.
                            if (!isCancel)
                            {
                                //反馈成功
                                this.SuccessChecked = true;
                                this.SuccessPanelVisual = Visibility.Visible;
                            }
                        }
                        else
                        {
                            this.ControlErrorTipVisualMethod(true, LanguageResManager.GetResourceValue("FeedBackControl_ErrorTip"));
                            if (this.SendFeedBackView != null)
                            {
                                this.SendFeedBackView.sumitBtn.IsEnabled = true;
                            }
                            this.TitleIsEnabled = true;
                            this.ContentIsEnabled = true;
                        }
                    });
                }
            });

            submitThread.Start();
            submitThread.Name = "SubmitFeedBack";
        }


        /// <summary>
        /// 控制文件页面错误提示显示还是隐藏
        /// </summary>
        /// <param name="isShowError"></param>
        /// <param name="errorText"></param>
        private void ControlErrorTipVisualMethod(bool isShowError,string errorText="")
        {
            // Showing an error sets both the visibility and the text. Hiding resets the text to
            // empty and uses Hidden, as in the initial state.
            if (isShowError)
            {
                this.SubmitErrorVisual = Visibility.Visible;
                this.ErrorText = errorText;
            }
            else
            {
                this.SubmitErrorVisual = Visibility.Hidden;
                this.ErrorText = "";
            }
        }
        #endregion

        #region 上传日志状态返回

        /// <summary>
        /// 返回上传反馈文件进度
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_UploadFeedBackProgress(CloudObject.EventHandler.ProgressEventhandler obj)
        {
            // Progress after a cancel is ignored, so reset items keep an UploadProgress of 0.
            if(isCancel)
            {
                return;
            }

            // The search runs over a ToList snapshot because this event can arrive while the bound
            // collection is being changed.
            FeedBackEntityModel model = UploadFileItemList.ToList().Find(t => t.UploadFeedBackTaskId == obj.TaskId);

            if (model != null)
            {
                // Rounded to two decimals; for example, 45.678 becomes 45.68.
                model.UploadProgress = Math.Round((double)obj.Progress, 2);
            }
        }

        /// <summary>
        /// The finish event ends uploading for the matching item. A non-null FileItem marks success
        /// and stores file_url as the FeedBackPath that StartSubmitFile collects.
        /// </summary>
        private void CloudManager_UploadFeedBackFinished(CloudObject.EventHandler.FinishEventhandler obj)
        {
            if (this.isCancel)
            {
                return;
            }
            try
            {

                FeedBackEntityModel model = UploadFileItemList.ToList().Find(t => t.UploadFeedBackTaskId == obj.TaskId);

                if (model != null)
                {
                    model.IsUploading = false;
                    if (obj.FileItem != null)
                    {
                        model.IsUploadComplete = true;
                        model.FeedBackPath = obj.FileItem.file_url;
                    }
                    else
                    {
                        // Without a FileItem the item stays incomplete, so the next
                        // StartSubmitFile uploads it again.
                        model.IsUploadComplete = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with their stack trace and not rethrown into CloudManager.
                LogMessager.WriteInfo(string.Format("CloudManager_UploadCloudFinish method,Message:{0},Stack:{1}", e.Message, e.StackTrace));
            }
        }
        #endregion
    }
}
