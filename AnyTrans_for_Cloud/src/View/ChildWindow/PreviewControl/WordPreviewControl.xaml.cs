/*
 * Shows Word and Excel files as XPS in the control's document viewer, doing the work on a named
 * worker thread so the caller returns at once. LoadWordFile(path, type) picks a loader by file
 * type. Each loader builds an XPS path next to the source file and either opens an XPS already
 * there or, for Word only, has ConvertWordToXps produce one through COM automation. It then hands
 * the fixed document sequence to the viewer through the application dispatcher. Callers learn the
 * outcome only through LoadWordFinishEvent, raised with true or false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Threading;
using System.Runtime.InteropServices;
using ToolHelper.SysLog;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.View.ChildWindow.PreviewControl
{
    /// <summary>
    /// WordPreviewControl.xaml 的交互逻辑
    /// </summary>
    public partial class WordPreviewControl : UserControl
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public WordPreviewControl()
        {
            InitializeComponent();
        }
        #endregion

        #region  LoadWordFinishEvent事件，通知Word是否成功加载
        /// <summary>
        /// Subscribers get true once the viewer holds the document. A missing source file is
        /// reported on the caller's thread; every other outcome is raised on the worker thread, so
        /// handlers that touch UI must marshal to the UI thread themselves.
        /// </summary>
        public event LoadWordFinishHandler LoadWordFinishEvent;
        public delegate void LoadWordFinishHandler(bool isSuccess);
        private void OnLoadWordFinishEvent(bool isSuccess)
        {
            // With no subscribers the delegate is null, and invoking it would throw
            // NullReferenceException.
            if (this.LoadWordFinishEvent != null)
            {
                this.LoadWordFinishEvent(isSuccess);
            }
        }
        #endregion

        #region 用户控件加载事件
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region 显示word
        /// <summary>
        /// 显示word
        /// </summary>
        /// <param name="filePath"></param>
        public void LoadWordFile(string filePath, FileTypeEnum fileTypeEnum)
        {
            // WORD and DOCX share the Word loader and XLS uses the Excel loader. Any other type
            // returns without raising LoadWordFinishEvent, so a caller waiting on that event hears
            // nothing.
            switch (fileTypeEnum)
            {
                case FileTypeEnum.WORD:
                case FileTypeEnum.DOCX:
                    LoadWordFile(filePath);
                    break;
                case FileTypeEnum.XLS:
                    LoadExcelFile(filePath);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 获取excel xps
        /// </summary>
        /// <param name="excelPath"></param>
        private void LoadExcelFile(string excelPath)
        {
            // A missing file fails at once on the calling thread, before any worker thread is
            // started.
            if (!File.Exists(excelPath))
            {
                OnLoadWordFinishEvent(false);
                return;
            }

            Thread convertWordThread = new Thread(new ThreadStart(() =>
            {
                string xpsFileFolder = Path.GetDirectoryName(excelPath);
                string xpsFileName = Path.GetFileName(excelPath);
                // The XPS path appends .xps to the full source file name, so C:\docs\report.xls
                // becomes C:\docs\report.xls.xps.
                string xpsFilePath = Path.Combine(xpsFileFolder, xpsFileName + ".xps");
                XpsDocument xpsDocument = null;
                // An existing XPS is opened only when TryDeleteFile returns false. No conversion
                // runs on this path, so a true result leaves xpsDocument null and the load is
                // reported as failed.
                if (!CommonTools.TryDeleteFile(xpsFilePath))
                {
                    try
                    {
                        xpsDocument = new XpsDocument(xpsFilePath, FileAccess.Read);
                    }
                    catch (Exception ex)
                    {
                        xpsDocument = null;
                        LogMessager.WriteInfo("Load word document exception:" + ex.Message);
                    }
                }

                if (null == xpsDocument)
                {
                    OnLoadWordFinishEvent(false);
                    return;
                }

                // Without a current Application there is no dispatcher to reach the viewer
                // through, so the load is reported as failed instead.
                if (null == Application.Current)
                {
                    OnLoadWordFinishEvent(false);
                    return;
                }

                // Invoke runs synchronously on the application's UI thread, which owns
                // documentviewWord. Setting Document straight from this worker thread would throw,
                // and success is signalled only after the assignment has finished.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    documentviewWord.Document = xpsDocument.GetFixedDocumentSequence();
                }));

                OnLoadWordFinishEvent(true);

            }));

            // The name identifies the worker in debuggers. IsBackground is left at its default of
            // false, so this thread keeps the process alive until the load finishes.
            convertWordThread.Name = "ConvertWordThread";
            convertWordThread.Start();
        }

        /// <summary>
        /// 加载word文档
        /// </summary>
        /// <param name="wordPath"></param>
        /// <returns></returns>
        private void LoadWordFile(string wordPath)
        {
            if (!File.Exists(wordPath))
            {
                OnLoadWordFinishEvent(false);
                return;
            }

            Thread convertWordThread = new Thread(new ThreadStart(() =>
            {
                string xpsFileFolder = Path.GetDirectoryName(wordPath);
                string xpsFileName = Path.GetFileName(wordPath);
                string xpsFilePath = Path.Combine(xpsFileFolder, xpsFileName + ".xps");
                XpsDocument xpsDocument = null;
                // Here the TryDeleteFile result chooses the source. True leads to a fresh
                // conversion into xpsFilePath; false reopens whatever XPS already sits at that
                // path, and any error while opening it is logged and becomes a failure.
                if (CommonTools.TryDeleteFile(xpsFilePath))
                {
                    xpsDocument = ConvertWordToXps(wordPath, xpsFilePath);
                }
                else
                {
                    try
                    {
                        xpsDocument = new XpsDocument(xpsFilePath, FileAccess.Read);
                    }
                    catch (Exception ex)
                    {
                        xpsDocument = null;
                        LogMessager.WriteInfo("Load word document exception:" + ex.Message);
                    }
                }

                // Both a failed conversion and a failed open arrive here as null.
                if (null == xpsDocument)
                {
                    OnLoadWordFinishEvent(false);
                    return;
                }

                if (null == Application.Current)
                {
                    OnLoadWordFinishEvent(false);
                    return;
                }

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    documentviewWord.Document = xpsDocument.GetFixedDocumentSequence();
                }));

                OnLoadWordFinishEvent(true);

            }));

            convertWordThread.Name = "ConvertWordThread";
            convertWordThread.Start();
        }

        /// <summary>
        /// word文档转化成xps文档
        /// </summary>
        /// <param name="wordFilename">word文档全路径名</param>
        /// <param name="xpsFilename">新xps文档名</param>
        /// <returns>若失败则返回null</returns>
        private XpsDocument ConvertWordToXps(string wordFilename, string xpsFilename)
        {
            // Drives Word through COM in a fixed order: open the source, save the active document
            // as XPS, close the documents, then open the written XPS read-only. Any exception
            // along the way is logged and turns into a null result.
            XpsDocument xpsDocument = null;
            //新建WORD应用
            Microsoft.Office.Interop.Word.Application wordApp = null;

            try
            {
                // Creates a COM object from the fixed CLSID and casts it to the Word Application
                // interface; if creation or the cast fails, control goes to the catch.
                wordApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
                Microsoft.Office.Interop.Word.Documents documents = wordApp.Documents;
                //打开已存在的WORD文档
                object fileName = wordFilename;
                // Missing.Value leaves every optional Open parameter at its default, because the
                // interop signature requires each one to be passed by ref.
                object isConfirmConversion = System.Reflection.Missing.Value;
                object readOnly = System.Reflection.Missing.Value;
                object isAddTorecentfiles = System.Reflection.Missing.Value;
                object passwordDocument = System.Reflection.Missing.Value;
                object passwordTemplate = System.Reflection.Missing.Value;
                object revert = System.Reflection.Missing.Value;
                object writePasswordDocument = System.Reflection.Missing.Value;
                object writePasswordTemplate = System.Reflection.Missing.Value;
                object format = System.Reflection.Missing.Value;
                object encoding = System.Reflection.Missing.Value;
                object visible = System.Reflection.Missing.Value;
                object openAndRepair = System.Reflection.Missing.Value;
                object documentDirection = System.Reflection.Missing.Value;
                object noEncodingDialog = System.Reflection.Missing.Value;
                object xmlTransform = System.Reflection.Missing.Value;

                documents.Open(ref fileName, ref isConfirmConversion, ref readOnly, ref isAddTorecentfiles,
                            ref passwordDocument, ref passwordTemplate, ref revert, ref writePasswordDocument,
                            ref writePasswordTemplate, ref format, ref encoding, ref visible, ref openAndRepair,
                            ref documentDirection, ref noEncodingDialog, ref xmlTransform);

                //word应用不可见
                wordApp.Application.Visible = false;

                // Together with Visible = false, this keeps the automation window out of the
                // user's way while the conversion runs.
                wordApp.WindowState = Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMinimize;

                // The return value of Open is not kept, so the newly opened document is picked up
                // as ActiveDocument.
                Microsoft.Office.Interop.Word.Document docs = wordApp.ActiveDocument;
                //把word文档另存为xps格式
                object newFilename = xpsFilename;
                object nExportFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;

                // wdFormatXPS makes SaveAs write the XPS to xpsFilename, and Type.Missing leaves
                // the remaining save options at their defaults.
                docs.SaveAs(ref newFilename,
                 ref nExportFormat,
                  Type.Missing,
                   Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing,
            Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing,
             Type.Missing);

                object missing = System.Type.Missing;

                // Closes the open documents with default options before the XPS is read back.
                documents.Close(ref missing, ref missing, ref missing);

                // The file is opened read-only, matching how the loaders open an existing XPS.
                xpsDocument = new XpsDocument(xpsFilename, FileAccess.Read);
                return xpsDocument;
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("Error occurs, The error message is  " + e.ToString());
                return null;
            }
            finally
            {
                // Quitting sits in finally so the instance created above is asked to exit after
                // both success and failure, discarding any unsaved changes.
                if (wordApp != null)
                {
                    ((Microsoft.Office.Interop.Word._Application)wordApp).Quit(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges, Type.Missing, Type.Missing);
                }
            }
        }
        #endregion
    }
}
