/*
 * Carries out cloud-drive operations for one account by building a request helper for each call,
 * passing it Cloud.CloudToken and reading the HttpResponse: success needs ResponseCode "OK" (where
 * checked) and a parsed result of zero. Most failures raise the Exception event or a callback with
 * IsError set, and return null, false or an empty string rather than throw. Transfers go through
 * two dictionaries per direction, a waiting set of unstarted tasks and a running set of token
 * sources, all guarded by lock(this). Start, UploadFolder and DownLoadFolder queue a task and call
 * StartTask, which moves one task to running while fewer than MAXTASK run. Finish, Cancel and
 * Pause remove the running entry and call StartTask again, so each freed slot pulls in one waiting
 * task.
 */
using Clouder;
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using HttpLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ToolHelper.Serializa;
using System.Collections.Concurrent;
using PClouddll.PCloudModel;
using PClouddll.PCloudOperation;
using ToolHelper.SysLog;
using System.Threading.Tasks.Schedulers;

namespace PClouddll
{
    /// <summary>
    /// Each instance keeps its own waiting and running dictionaries, so the MAXTASK limit applies
    /// per manager object, not across managers.
    /// </summary>
    public sealed class PCloudManager : Cloudbase
    {
        #region Properties

        /// <summary>
        /// Goes out as the first argument of nearly every event payload raised here, so a handler
        /// can tell which account an event came from.
        /// </summary>
        public override string CloudId { get; set; }

        #endregion Properties

        #region --Overridden Properties--

        /// <summary>
        ///     Cloud Information
        /// </summary>
        public override CloudInfo Cloud { get; set; }

        /// <summary>
        ///     Gets the driver information associated with user
        /// </summary>
        public override DriverInformation DriverInfo { get; set; }

        /// <summary>
        ///     Error event callback
        /// </summary>
        public override event Action<ExceptionEventHandler> Exception;

        /// <summary>
        ///     Upload and Download progress
        /// </summary>
        public override event Action<ProgressEventhandler> Progress;

        /// <summary>
        ///     OnStart and OnFinished fuck
        /// </summary>
        public override event Action<FinishEventhandler> FinishEvent;

        /// <summary>
        ///     Search List
        /// </summary>
        public override event Action<SearchEventHandler> SearchCallback;
        /// <summary>
        /// Raised once per file handed to DeleteList, from a worker thread, after delStatus is set;
        /// raised once with null when DeleteList gets a null or empty list.
        /// </summary>
        public override event Action<FileInformation> DeletelistCallback;

        private void OnProgress(ProgressEventhandler obj)
        {
            // Copying the delegate to a local first means a handler that unsubscribes on another
            // thread between the null check and the call cannot cause a null reference; the other
            // raisers below use the same pattern.
            var temp = Progress;
            temp?.Invoke(obj);
        }

        private void OnException(ExceptionEventHandler obj)
        {
            var temp = Exception;
            temp?.Invoke(obj);
        }

        private void OnFinish(FinishEventhandler obj)
        {
            var temp = FinishEvent;
            temp?.Invoke(obj);
        }

        /// <summary>
        /// Search and SearchText report only through here, on success and on every failure path;
        /// neither returns its hits directly.
        /// </summary>
        private void OnSearchCallBack(SearchEventHandler obj)
        {
            var temp = SearchCallback;
            temp?.Invoke(obj);
        }
        private void OnDeletelistCallback(FileInformation obj)
        {
            var temp = DeletelistCallback;
            temp?.Invoke(obj);
        }

        /// <summary>
        ///     Search the file interface
        /// </summary>
        public override void Search(SearchCloudDrive searchCloud)
        {
            // Lists the direct children of one folder rather than matching names: SearchText is
            // sent to SearchFile as the folder id, and every child in the reply is reported as a
            // hit.
            var searchFileLists = new List<FileInformation>();
            var cloudFileSearch = new PCloudFileSearch();
            // No paging is done here, so the flag is forced to false before any callback reads it.
            searchCloud.IsNextPage = false;
            try
            {
                // The false flag matches the other listing calls; SearchInfo passes true and reads
                // only the folder's own metadata.
                HttpResponse res = cloudFileSearch.SearchFile(Cloud.CloudToken, searchCloud.SearchText, false);


                if (res != null)
                {

                    // The transport status is checked first; the body's own result field is
                    // checked next, and only the text "0" counts as success.
                    if (res.ResponseCode == "OK")
                    {
                        var fileLists = SerializerHelper.DeserializeObject<PCloudSearchModel>(res.ResponseBody);
                        // The null-conditional sends a body that parses to null into the error
                        // branch instead of throwing.
                        if (fileLists?.result == "0")
                        {

                            // A null contents list throws here and ends in the catch block, which
                            // reports an error; an empty list skips the loop and reports an empty
                            // result.
                            if (fileLists != null && fileLists.metadata.contents.Count > 0)
                            {
                                foreach (var item in fileLists.metadata.contents)
                                {
                                    FileInformation fileInfo = new FileInformation();
                                    fileInfo.FileName = item.name;
                                    fileInfo.ParentId = item.parentfolderid;
                                    fileInfo.FileSize = item.size;
                                    fileInfo.CreatedDateTime = item.created;
                                    fileInfo.LastModifiedDateTime = item.modified;

                                    // isfolder arrives as text; Convert.ToBoolean accepts "True"
                                    // or "False" in any case, returns false for null, and throws
                                    // FormatException for other text such as "1", which lands in
                                    // the catch.
                                    var isfolder = Convert.ToBoolean(item.isfolder);
                                    if (isfolder)
                                    {
                                        fileInfo.IsFolder = true;
                                        // Folders and files carry their id in different fields, so
                                        // FileId takes folderid or fileid depending on the flag.
                                        fileInfo.FileId = item.folderid;
                                        
                                    }
                                    else
                                    {
                                        fileInfo.IsFolder = false;
                                        fileInfo.FileId = item.fileid;
                                    }
                                    searchFileLists.Add(fileInfo);
                                }
                            }
                            if(searchFileLists!=null)
                            {
                                // The list goes out even when empty, so a caller sees zero hits
                                // with IsError unset, which separates nothing found from a
                                // failure.
                                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, searchFileLists, searchCloud.SearchFolder));

                            }
                            else
                            {
                                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder));
                            }
                            
                        }
                        else
                        {

                            // A non-zero result raises both the Exception event, with the HTTP
                            // code and raw body, and an error search callback, so both kinds of
                            // listener hear of it.
                            OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                            OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
                        }

                    }
                    else
                    {
                        // A non-OK status here, and a null response below, raise only the error
                        // callback; no Exception event is raised for them.
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
                    }
                    
                }
                else
                {
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
                }

            }
            catch (System.Exception e)
            {
                // Only the stack trace is logged, not the message; the search still ends with
                // exactly one callback, marked as an error.
                LogMessager.WriteInfo("Pcloud search error : "+e.StackTrace);

                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
            }
        }


        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            // Returns the children of folderId directly instead of raising SearchCallback, or null
            // on any failure. Unlike Search it does not check ResponseCode, so any body with
            // result "0" is accepted.
            var searchFileLists = new List<FileInformation>();
            var cloudFileSearch = new PCloudFileSearch();
            try
            {
                HttpResponse res = cloudFileSearch.SearchFile(Cloud.CloudToken, folderId, false);
                if (res != null)
                {

                    var fileLists = SerializerHelper.DeserializeObject<PCloudSearchModel>(res.ResponseBody);
                    // fileLists is read before its null check, so a body that parses to null
                    // throws here, is caught and ends in a null return.
                    if (fileLists.result == "0")
                    {

                        // A null contents list returns null; an empty one returns an empty list.
                        if (fileLists != null && fileLists.metadata.contents != null)
                        {
                            foreach (var item in fileLists.metadata.contents)
                            {
                                FileInformation fileInfo = new FileInformation();
                                fileInfo.FileName = item.name;
                                fileInfo.ParentId = item.parentfolderid.ToString();
                                fileInfo.FileSize = item.size;
                                fileInfo.CreatedDateTime = item.created;
                                fileInfo.LastModifiedDateTime = item.modified;

                                var isfolder = Convert.ToBoolean(item.isfolder);
                                if (isfolder)
                                {
                                    fileInfo.IsFolder = true;
                                    fileInfo.FileId = item.folderid;
                                }
                                else
                                {
                                    fileInfo.IsFolder = false;
                                    fileInfo.FileId = item.fileid;
                                }
                                searchFileLists.Add(fileInfo);
                            }
                            if (searchFileLists != null)
                            {
                                return searchFileLists;
                            }

                        }

                    }
                    else
                    {
                        // A non-zero result raises the Exception event and then falls through to
                        // return null.
                        OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                    }
                }

            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("pcloud Search file exception : "+e.StackTrace);
            }
            // Reached on a null response, a null contents list, a non-zero result or any
            // exception.
            return null;
        }

        public override FileInformation SearchInfo(string folderId)
        {
            // Fetches the metadata of folderId itself and returns a FileInformation whose only
            // filled field is ParentId; every other field keeps its default. Failures return null
            // without raising the Exception event.
            var cloudFileSearch = new PCloudFileSearch();
            // This call sits outside the try, so an exception thrown by it reaches the caller;
            // only parse errors are logged and turned into null.
            var searchResult = cloudFileSearch.SearchFile(Cloud.CloudToken, folderId, true);
            if (searchResult != null)
            {
                try
                {
                    if (searchResult.ResponseCode == "OK")
                    {
                        var fileLists = SerializerHelper.DeserializeObject<PCloudSearchModel>(searchResult.ResponseBody);
                        if (fileLists.result == "0")
                        {
                            return new FileInformation
                            {
                                ParentId = fileLists.metadata.parentfolderid
                            };
                        }
                    }
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("Pcloud get folderInfo exception : "+e.StackTrace);
                }

            }

            return null;
        }

        public override void SearchText(SearchCloudDrive searchCloud)
        {



            // Searches the whole drive by name: lists the root, keeps every item whose name
            // contains SearchText ignoring case, descends into each subfolder through
            // SearchTextTraverse, and raises one SearchCallback with all hits at the end.
            var searchFileLists = new List<FileInformation>();
            var cloudFileSearch = new PCloudFileSearch();
            searchCloud.IsNextPage = false;
            try
            {


                // Listing always starts at "root"; searchCloud.SearchFolder goes to the callback
                // but does not narrow the search.
                HttpResponse res = cloudFileSearch.SearchFile(Cloud.CloudToken, "root", false);

                if (res != null && res.ResponseCode == "OK")
                {

                    var fileLists = SerializerHelper.DeserializeObject<PCloudSearchModel>(res.ResponseBody);
                    if (fileLists?.result == "0")
                    {
                        var unSearchFolderLists = new List<ContentsItem>();
                        if (fileLists != null && fileLists.metadata.contents.Count > 0)
                        {
                            foreach (var item in fileLists.metadata.contents)
                            {

                                // Items lacking a name or an isfolder value are skipped entirely,
                                // so they are neither matched nor descended into.
                                if (!string.IsNullOrEmpty(item.name) && !string.IsNullOrEmpty(item.isfolder))
                                {

                                    var isfolder = Convert.ToBoolean(item.isfolder);
                                    if (isfolder)
                                    {
                                        // Folders are collected before the name test, so a
                                        // folder's contents are searched whether or not its own
                                        // name matches.
                                        unSearchFolderLists.Add(item);
                                    }

                                    // A plain substring test on lower-cased text: SearchText "rep"
                                    // matches both "Report.pdf" and "Q1 REPORT", because both
                                    // sides go through ToLower with the current culture.
                                    if (item.name.ToLower().Contains(searchCloud.SearchText.ToLower()))
                                    {
                                        FileInformation fileInfo = new FileInformation();
                                        fileInfo.FileName = item.name;
                                        fileInfo.ParentId = item.parentfolderid;
                                        fileInfo.FileSize = item.size;
                                        fileInfo.CreatedDateTime = item.created;
                                        fileInfo.LastModifiedDateTime = item.modified;
                                        fileInfo.IsFolder = isfolder;
                                        if (isfolder)
                                        {

                                            fileInfo.FileId = item.folderid;
                                        }
                                        else
                                        {
                                            fileInfo.FileId = item.fileid;
                                        }
                                        searchFileLists.Add(fileInfo);

                                    }

                                }
                            }

                        }

                        // Subfolders are visited only after the root loop ends, and each call adds
                        // to the same searchFileLists, so root hits come first, then each
                        // subfolder's hits depth-first.
                        if (unSearchFolderLists.Count > 0)
                        {
                            foreach (var item in unSearchFolderLists)
                            {

                                SearchTextTraverse(item.folderid, searchCloud, searchFileLists);
                            }
                            unSearchFolderLists.Clear();
                        }
                        unSearchFolderLists = null;

                        // Every SearchText callback, error or not, passes true as the fifth
                        // argument, which Search never does.
                        searchCloud.IsNextPage = false;
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, searchFileLists, searchCloud.SearchFolder, true) );
                    }
                    else
                    {
                        // Here res is non-null with ResponseCode "OK" but result is not "0", so
                        // the Exception event carries "OK" as its code together with the raw body.
                        OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                    }
                }
                else
                {
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                }
            }
            catch (System.Exception e)
            {
                LogMessager.WriteInfo("Pcloud search error : "+e.StackTrace);
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder,true) { IsError = true });
            }

        }
        private void SearchTextTraverse(string folderId, SearchCloudDrive searchCloud, List<FileInformation> searchFileLists)
        {


            // Recursive step of SearchText: lists folderId, appends name matches to the shared
            // list and recurses into each subfolder. Each level of nesting adds one stack frame,
            // and every folder visited costs one request.
            var cloudFileSearch = new PCloudFileSearch();
            try
            {
                HttpResponse res = cloudFileSearch.SearchFile(Cloud.CloudToken, folderId, false);

                if (res != null && res.ResponseCode == "OK")
                {

                    var fileLists = SerializerHelper.DeserializeObject<PCloudSearchModel>(res.ResponseBody);
                    // A failed or non-zero reply adds no hits and raises nothing, so that branch
                    // just contributes nothing while its siblings still run.
                    if (fileLists?.result == "0")
                    {
                        var unSearchFolderLists = new List<ContentsItem>();
                        if (fileLists != null && fileLists.metadata.contents.Count > 0)
                        {
                            foreach (var item in fileLists.metadata.contents)
                            {

                                if (!string.IsNullOrEmpty(item.name) && !string.IsNullOrEmpty(item.isfolder))
                                {

                                    var isfolder = Convert.ToBoolean(item.isfolder);
                                    if (isfolder)
                                    {
                                        unSearchFolderLists.Add(item);
                                    }

                                    if (item.name.ToLower().Contains(searchCloud.SearchText.ToLower()))
                                    {
                                        FileInformation fileInfo = new FileInformation();
                                        fileInfo.FileName = item.name;
                                        fileInfo.ParentId = item.parentfolderid;
                                        fileInfo.FileSize = item.size;
                                        fileInfo.CreatedDateTime = item.created;
                                        fileInfo.LastModifiedDateTime = item.modified;
                                        fileInfo.IsFolder = isfolder;
                                        if (isfolder)
                                        {

                                            fileInfo.FileId = item.folderid;
                                        }
                                        else
                                        {
                                            fileInfo.FileId = item.fileid;
                                        }
                                        searchFileLists.Add(fileInfo);

                                    }

                                }
                            }
                            // Here subfolders are descended only inside the non-empty contents
                            // block, so a folder with an empty listing recurses no further.
                            if (unSearchFolderLists.Count > 0)
                            {
                                foreach (var itemfolderId in unSearchFolderLists)
                                {

                                    SearchTextTraverse(itemfolderId.folderid, searchCloud, searchFileLists);
                                }
                                unSearchFolderLists.Clear();
                            }
                            unSearchFolderLists = null;


                        }




                    }





                }

            }
            catch (Exception e)
            {
                // An exception in one folder ends only that call; the caller's loop goes on with
                // the next sibling folder.
                LogMessager.WriteInfo("pcloud SearchText files exception : "+e.StackTrace);
            }

        }




        /// <summary>
        ///     Thumbnail of the file interface
        /// </summary>
        public override byte[] GetThumbnails(string fileId, string Suffix, ThumbnailSize thumbnailSize)
        {
            // Both start at zero; a ThumbnailSize outside the three cases leaves the box at 0 by
            // 0, and that box is still sent.
            int width = 0;
            int height = 0;
            // Each size gives a square box: width and height take the same ThumbnaiSizeWH value.
            switch (thumbnailSize)
            {
                case ThumbnailSize.Small:
                    width = ThumbnaiSizeWH.Small;
                    height = ThumbnaiSizeWH.Small;
                    break;

                case ThumbnailSize.Medium:
                    width = ThumbnaiSizeWH.Medium;
                    height = ThumbnaiSizeWH.Medium;
                    break;

                case ThumbnailSize.Large:
                    width = ThumbnaiSizeWH.Large;
                    height = ThumbnaiSizeWH.Large;
                    break;
            }
            var getThumbnail = new PcloudGetThumbnail();

            // This call sits outside the try, so an exception from it reaches the caller; the
            // image comes back as raw bytes, not a parsed body.
            HttpResponse res = getThumbnail.GetThumbnails(Cloud.CloudToken, fileId, Suffix, width, height);

            if (res != null)
            {
                try
                {
                    if (res.ResponseCode == "OK")
                    {
                        
                        // ResponseByte is returned as is on "OK"; nothing here checks that it
                        // holds image data.
                        return res.ResponseByte;
                    }

                    // Any other code raises the Exception event and falls through to return null.
                    OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("Pcloud thumbnail exception : "+e.StackTrace);

                }
            }

            return null;
        }
        #region --CLOUD Operation Function--

        public override string CreateFolder(string fileInfo, string foldername)
        {
            // fileInfo is passed to the request as the folder id under which foldername is
            // created. Returns the new folder's id, or an empty string on any failure, which is
            // the only failure signal returned.
            var creFile = new PCloudCreateFile();
            HttpResponse res = creFile.CreateFolder(Cloud.CloudToken, fileInfo, foldername);
            if (res != null)
            {
                if (res.ResponseCode == "OK")
                {
                    try
                    {
                        var cloudTaskInfo = SerializerHelper.DeserializeObject<CreatedFolder>(res.ResponseBody);
                        // CreatedFolder.result is compared as a number here, unlike the text "0"
                        // in the search methods; zero means success.
                        if (cloudTaskInfo.result == 0)
                        {
                            return cloudTaskInfo.metadata.folderid;
                        }
                        else
                        {
                            // The Exception event gets the service's result code as text instead
                            // of the HTTP code, because the HTTP call itself returned "OK".
                            OnException(new ExceptionEventHandler(CloudId.ToString(), "",cloudTaskInfo.result.ToString(), res.ResponseBody));
                        }
                    }
                    catch (Exception e)
                    {
                        // A body that fails to parse, or lacks metadata, reports the HTTP code,
                        // here always "OK", with the raw body.
                        OnException(new ExceptionEventHandler(CloudId.ToString(), "", res.ResponseCode, res.ResponseBody));

                        LogMessager.WriteInfo("Pcloud created exception error : "+e.StackTrace);
                        return "";
                    }


                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", res.ResponseCode, res.ResponseBody));
                }

            }
            return "";
        }
        public override bool DivDelete(string fileId, bool isFolder)
        {
            // Deletes one item by id, with isFolder passed to the request, and returns true only
            // for "OK" with result 0. The parse is not inside a try, so a malformed body throws to
            // the caller; inside DoTask that exception becomes a "False" delStatus.
            var cloudFileDelete = new PCloudFileDelete();
            HttpResponse res = cloudFileDelete.DeleteFileOrFolder(Cloud.CloudToken, fileId, isFolder);
            if (res != null)
            {

                if (res.ResponseCode == "OK")
                {
                    // The delete reply is parsed with the same CreatedFolder type as folder
                    // creation; only its result is read.
                    var cloudTaskInfo = SerializerHelper.DeserializeObject<CreatedFolder>(res.ResponseBody);
                    if (cloudTaskInfo.result == 0)
                    {
                        return true;
                    }
                    else
                    {
                        OnException(new ExceptionEventHandler(CloudId.ToString(), "", cloudTaskInfo.result.ToString(), res.ResponseBody));
                    }


                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", res.ResponseCode, res.ResponseBody));
                }

            }
            return false;


        }
        public override void DeleteList(List<FileInformation> fileList,Action<string> RefreshcloudToken)
        {
            // A null or empty list still produces exactly one DeletelistCallback, with null, so
            // the caller gets an answer either way.
            if (fileList != null && fileList.Count>0)
            {

                // A new scheduler per call lets at most five deletes from this list run at once;
                // separate DeleteList calls each get their own limit of five.
                var LCOS = new LimitedConcurrencyLevelTaskScheduler(5);
                foreach (var file in fileList)
                {

                    // RefreshcloudToken runs on the calling thread with CloudId before each delete
                    // is queued, so earlier deletes may already be running when it is called
                    // again. DeleteList returns once all deletes are queued; outcomes arrive only
                    // through DeletelistCallback.
                    RefreshcloudToken(CloudId);
                    DoTask(file, LCOS);

                }
            }
            else
            {
                OnDeletelistCallback(null);
            }
           
        }
        
        public void DoTask(FileInformation file, TaskScheduler scheduler)
        {
            // delStatus becomes "True" or "False" through bool.ToString before the callback, so a
            // listener gets one callback per file whichever way the delete went.
            var task=Task.Factory.StartNew(obj =>
            {
               var res= DivDelete(file.FileId, file.IsFolder);
               file.delStatus = res.ToString();
               OnDeletelistCallback(file);
            }, file, CancellationToken.None, TaskCreationOptions.None, scheduler);

            // Acts only when the delete task faulted or was cancelled, setting "False" and raising
            // the callback for that file. If DivDelete threw, the callback inside the task was
            // never reached, so this one is the only one for that file.
            task.ContinueWith((t, obj) =>
            {
                if (t.Status != TaskStatus.RanToCompletion)
                {
                    file.delStatus = false.ToString();
                    OnDeletelistCallback(file);
                }
            }, file);
        }

        public override bool Delete(string fileInfo)
        {
            // Sends no request and always returns false; DivDelete is the method here that sends a
            // delete.
            return false;
        }

        public override string MoveFile(FileInformation source, string des)
        {

            // Passes source and des to the move request and returns metadata.id from the reply, or
            // an empty string on failure. ResponseCode is not checked: a reply is judged only by
            // its parsed result, and one that cannot be parsed lands in the catch, which reports
            // the HTTP code.
            var cloudFileMove = new PCloudFileMove();


            HttpResponse res = cloudFileMove.MovingFile(Cloud.CloudToken,source,des);
            if(res!=null)
            {

                
                try
                {


                    CreatedFolder taskResult = SerializerHelper.DeserializeObject<CreatedFolder>(res.ResponseBody);

                    if (taskResult.result == 0)
                    {
                        return taskResult.metadata.id;
                    }
                    else
                    {
                        OnException(new ExceptionEventHandler(CloudId.ToString(), "", taskResult.result.ToString(), res.ResponseBody));
                    }
                }
                catch (Exception e)
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", res.ResponseCode, res.ResponseBody));
                    LogMessager.WriteInfo("Pcloud move exception error : "+e.StackTrace);
                }
                
            }
            return "";
        }
        public override string DivCopy(string src, string des, string name,bool isFolder)
        {

            // Only an "OK" reply is parsed, and the parse is outside a try, so a malformed body
            // throws to the caller; a non-OK reply returns an empty string without raising the
            // Exception event.
            var cloudFileMove = new PcloudFileCopy();
            HttpResponse res = cloudFileMove.CopyFile(Cloud.CloudToken, src, des,isFolder);
            if (res != null)
            {
                if (res.ResponseCode == "OK")
                {
                    CreatedFolder taskResult = SerializerHelper.DeserializeObject<CreatedFolder>(res.ResponseBody);

                    if (taskResult.result == 0)
                    {

                        return taskResult.metadata.id;

                    }
                    else
                    {
                        OnException(new ExceptionEventHandler(CloudId.ToString(), "", taskResult.result.ToString(), res.ResponseBody));
                    }

                }
            }
            return "";

        }
        public override string CopyFile(string src, string des, string name)
        {
            // Callers get NotSupportedException; DivCopy is the copy here that sends a request.
            throw new NotSupportedException();
        }

        public override string ReNameFile(string fileInfo, string newName)
        {
            // Sends nothing and returns an empty string, the same value DivRename returns on
            // failure.
            return "";

        }

        public override string DivRename(string fileId, string newName, bool isFolder)
        {
            // Renames by id, with isFolder passed to the request, and returns metadata.id of the
            // renamed item or an empty string. Like MoveFile it skips the ResponseCode check and
            // judges the reply only by its parsed result.
            var cloudFileRename = new PCloudFileRename();

            HttpResponse res = cloudFileRename.ReNameFile(Cloud.CloudToken, fileId, newName, isFolder);
            if (res != null)
            {
                try
                {
                    CreatedFolder renameResult = SerializerHelper.DeserializeObject<CreatedFolder>(res.ResponseBody);

                    if (renameResult.result == 0)
                    {
                        return renameResult.metadata.id;
                    }
                    else
                    {
                        OnException(new ExceptionEventHandler(CloudId.ToString(), "", renameResult.result.ToString(), res.ResponseBody));
                    }
                }
                catch (Exception e)
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", res.ResponseCode, res.ResponseBody));
                    LogMessager.WriteInfo("Pcloud move exception error : " + e.StackTrace);
                }
            }
            return "";
        }

        /// <summary>
        ///    Get user information
        /// </summary>
        public override void GetUserInfo()
        {
            // Fills DriverInfo from the account reply: email becomes the display name, and quota
            // and usedquota the totals. Nothing is returned; callers read DriverInfo afterwards,
            // and on failure it keeps its previous value.
            var userInfo = new PCloudUserInfo();


            HttpResponse res = userInfo.GetUserInfo(Cloud.CloudToken);

            if (res != null)
            {
                if (res.ResponseCode == "OK")
                {
                    // No try surrounds this parse, so a malformed body throws to the caller.
                    UserInfoModel userInfoModel = SerializerHelper.DeserializeObject<UserInfoModel>(res.ResponseBody);

                    if (userInfoModel != null)
                    {
                        var driverInfo = new DriverInformation
                        {

                            userDisplayName = userInfoModel.email,
                            quotaTotal = userInfoModel.quota,
                            quotaUsed = userInfoModel.usedquota,
                        };
                        // DriverInfo is replaced, not merged, so any field not set above goes back
                        // to its default.
                        DriverInfo = driverInfo;

                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                }
            }


        }

        #endregion

        #region -- Transmission task fuck--
        /// <summary>
        /// Running uploads, from task id to the token source of a started task. Its Count, compared
        /// with MAXTASK, decides whether StartTask may start another.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> UploadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Uploads built but not yet started. Adding an id already present makes the caller return
        /// false, so one id cannot wait twice.
        /// </summary>
        public Dictionary<string, TaskModel> WaitUploadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Running downloads, kept the same way as UploadTask but counted separately against
        /// MAXTASK.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> DownloadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Downloads built but not yet started; StartTask takes entries from here for the download
        /// direction.
        /// </summary>
        public Dictionary<string, TaskModel> WaitDownloadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Limit per direction: up to 10 uploads and, separately, up to 10 downloads may run at
        /// once.
        /// </summary>
        readonly int MAXTASK = 10;

        #region --Upload or Download task operation--

        /// <summary>
        ///     Start uploading and downloading tasks
        /// </summary>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {

            // Builds an unstarted Task<Task<bool>> for the transfer, queues it under taskId, asks
            // StartTask to launch queued work, then blocks on .Result.Result. If all ten slots are
            // busy, the task stays queued and this call keeps blocking until a later StartTask
            // starts it or it is cancelled.
            bool result = false;
            // A null source returns false before any token or task is created.
            if (source == null )
            {
                return false;
            }
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            switch (operaType)
            {
                case OperaType.Upload:
                    PCloudFileUpload pcloudUpload = new PCloudFileUpload();
                    // These handlers are attached to this transfer object only; they route its
                    // progress and finish reports into the shared events and slot bookkeeping
                    // below.
                    pcloudUpload.ProgressEvent += new Action<double, long, double,string>(PcloudOnProgressEvent);
                    pcloudUpload.FinishedEvent += new Action<string, string, FileInformation, List<FileInformation>>(PcloudOnFinishedEvent);

                    // The outer task only starts the async transfer and hands back its Task<bool>.
                    // Passing ct to the constructor means a cancel before start moves the task to
                    // Canceled, so its body never runs and .Result throws AggregateException.
                    Task<Task<bool>> pcloudUploadtask = new Task<Task<bool>>(async () => { return await pcloudUpload.UpLoadFile(Cloud.CloudToken, source,target,taskId, ct); }, ct);

                    TaskModel uploadTask = new TaskModel()
                    {
                        cancellationTokenSource = cts,
                        task = pcloudUploadtask
                    };
                    // The check-and-add runs under the same lock as StartTask, Cancel, Pause and
                    // the finish handler, so of two callers with one taskId only the first queues
                    // it; the second gets false.
                    lock (this)
                    {
                        if (!WaitUploadTask.ContainsKey(taskId))
                        {
                            WaitUploadTask.Add(taskId, uploadTask);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // StartTask starts at most one queued task per call, and not necessarily this
                    // one; it takes the first entry the dictionary yields.
                    StartTask(operaType);


                    // The first Result waits for the outer task to run and return the inner task,
                    // the second for the transfer's bool; an exception in either surfaces as
                    // AggregateException.
                    result = pcloudUploadtask.Result.Result;
                    break;
                case OperaType.Download:

                    // Same queue-then-block flow as the upload branch, using the download object
                    // and the download dictionaries.
                    PCloudFileLoad pcloudDownload = new PCloudFileLoad();


                    pcloudDownload.PcloudProgressEvent += new Action<double, long,double,string>(PcloudOnProgressEvent);
                    pcloudDownload.PcloudFinishedEvent += new Action<string, string, FileInformation, List<FileInformation>>(PcloudOnFinishedEvent);

                    Task<Task<bool>> pcloudDowntask = new Task<Task<bool>>(async () => { return await pcloudDownload.DownloadFile(Cloud.CloudToken, source,target,taskId, ct); }, ct);

                    TaskModel downTask = new TaskModel()
                    {
                        cancellationTokenSource = cts,
                        task = pcloudDowntask
                    };
                    lock (this)
                    {
                        if (!WaitDownloadTask.ContainsKey(taskId))
                        {
                            WaitDownloadTask.Add(taskId, downTask);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    StartTask(operaType);

                    result = pcloudDowntask.Result.Result;

                    break;
            }

            return result;

        }

        public override bool UploadFolder(FileInformation uploaditem, List<FileInformation> uploadList,long totalSize,long loadsize, string taskId, CancellationTokenSource cts)
        {
            // Uploads a batch under one taskId with the caller's CancellationTokenSource, so the
            // caller can cancel it directly as well as through Cancel or Pause. totalSize and
            // loadsize go to UpLoadFilelists unchanged; the flow otherwise matches the upload
            // branch of Start, including the blocking wait.
            CancellationToken ct = cts.Token;
            PCloudFileUpload pcloudUpload = new PCloudFileUpload();
            pcloudUpload.ProgressEvent += new Action<double, long, double, string>(PcloudOnProgressEvent);
            pcloudUpload.FinishedEvent += new Action<string, string, FileInformation, List<FileInformation>>(PcloudOnFinishedEvent);

            Task<Task<bool>> pcloudUploadtask = new Task<Task<bool>>(async () => { return await pcloudUpload.UpLoadFilelists(Cloud.CloudToken,uploaditem, uploadList,totalSize,loadsize, taskId, ct); }, ct);

            TaskModel uploadTask = new TaskModel()
            {
                cancellationTokenSource = cts,
                task = pcloudUploadtask
            };
            lock (this)
            {
                if (!WaitUploadTask.ContainsKey(taskId))
                {
                    WaitUploadTask.Add(taskId, uploadTask);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Upload);


            return pcloudUploadtask.Result.Result;
        }

        public override bool DownLoadFolder(FileInformation downloaditem, List<FileInformation> downlist, long totalSize, long loadsize, string taskId, CancellationTokenSource cts)
        {
            
            // Download counterpart of UploadFolder: queues one task for the whole list under
            // taskId with the caller's token source, then blocks until DownloadFolder's bool is
            // ready.
            CancellationToken ct = cts.Token;
            PCloudFileLoad pcloudDownload = new PCloudFileLoad();
            pcloudDownload.PcloudProgressEvent += new Action<double, long, double, string>(PcloudOnProgressEvent);
            pcloudDownload.PcloudFinishedEvent += new Action<string, string, FileInformation, List<FileInformation>>(PcloudOnFinishedEvent);
            Task<Task<bool>> pcloudDowntask = new Task<Task<bool>>(async () => { return await pcloudDownload.DownloadFolder(Cloud.CloudToken, downloaditem, downlist,totalSize,loadsize, taskId, ct); }, ct);

            TaskModel downTask = new TaskModel()
            {
                cancellationTokenSource = cts,
                task = pcloudDowntask
            };
            lock (this)
            {
                if (!WaitDownloadTask.ContainsKey(taskId))
                {
                    WaitDownloadTask.Add(taskId, downTask);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Download);
            return pcloudDowntask.Result.Result;
        }
        #endregion

        #region --Start the task fuck--

        /// <summary>
        /// Promotes one waiting task to running for the given direction when fewer than MAXTASK are
        /// running. With 10 uploads running and 3 waiting, a finish drops running to 9, and this
        /// call starts one waiting task, giving 10 running and 2 waiting.
        /// </summary>
        private void StartTask(OperaType operaType)
        {
            switch (operaType)
            {
                case OperaType.Upload:
                    lock (this)
                    {
                        if (UploadTask.Count < MAXTASK && WaitUploadTask.Count > 0)
                        {
                           
                            try
                            {
                                // First() takes the first entry the dictionary enumerates;
                                // Dictionary gives no order guarantee, so the task started need
                                // not be the oldest.
                                var valueName = WaitUploadTask.First();
                                WaitUploadTask.Remove(valueName.Key);
                                // The entry leaves the waiting set before Start, so a Start that
                                // throws, for example on a task already cancelled, drops it from
                                // both sets; the catch only logs.
                                valueName.Value.task.Start();

                                if (!UploadTask.ContainsKey(valueName.Key))
                                {
                                    // The token source is kept under the same key so Cancel, Pause
                                    // and the finish handler can find and cancel the running
                                    // transfer.
                                    UploadTask.Add(valueName.Key, valueName.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception e)
                            {
                                LogMessager.WriteInfo("pcloud upload start task exception : " + e.StackTrace);
                            }

                        }
                    }

                    break;

                case OperaType.Download:
                    lock (this)
                    {
                        if (DownloadTask.Count < MAXTASK && WaitDownloadTask.Count > 0)
                        {
                          

                            try
                            {
                                var valueName = WaitDownloadTask.First();
                                WaitDownloadTask.Remove(valueName.Key);
                                // Same promotion as the upload case; a throwing Start likewise
                                // leaves the entry in neither download set.
                                valueName.Value.task.Start();

                                if (!DownloadTask.ContainsKey(valueName.Key))
                                {
                                    DownloadTask.Add(valueName.Key, valueName.Value.cancellationTokenSource);
                                }

                            }
                            catch (Exception e)
                            {
                                LogMessager.WriteInfo("Pcloud download start stask exception : " + e.StackTrace);
                            }

                        }
                    }

                    break;
            }

        }

        #endregion

        #region --Transmission status report fuck--

        /// <summary>
        /// Forwards a transfer's progress, total and speed with its task id, adding CloudId; it
        /// runs on whichever thread the transfer raises it on.
        /// </summary>
        private void PcloudOnProgressEvent(double progerss, long total,double speed, string taskId)
        {
            OnProgress(new ProgressEventhandler(CloudId, taskId, progerss, total, speed));
        }

        /// <summary>
        /// Runs when a transfer reports it finished, with operaType as the text "Download" or
        /// "Upload": it drops the task from the running set, cancels its token and calls StartTask
        /// to fill the slot. FinishEvent is raised last in every case, including any other
        /// operaType text, which skips the bookkeeping.
        /// </summary>
        private void PcloudOnFinishedEvent(string taskid, string operaType, FileInformation fileItem, List<FileInformation> uploadlist)
        {
            switch (operaType)
            {
                case "Download":
                    lock (this)
                    {
                        if (DownloadTask.Count > 0)
                        {
                            // lock is re-entrant for the same thread, so this inner lock on the
                            // same object is taken without blocking.
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))
                                {
                                    var cancel = DownloadTask[taskid];
                                    if (cancel != null)
                                    {
                                        DownloadTask.Remove(taskid);
                                        // Cancelling after removal only signals the finished
                                        // transfer's token; it does not undo work already done.
                                        cancel.Cancel();

                                    }
                                }
                            }


                        }
                    }
                    // Called outside the lock; StartTask takes the lock itself.
                    StartTask(OperaType.Download);
                    break;
                case "Upload":
                    lock (this)
                    {
                        if (UploadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (UploadTask.ContainsKey(taskid))
                                {
                                    var cancel = UploadTask[taskid];
                                    if (cancel != null)
                                    {
                                        UploadTask.Remove(taskid);
                                        cancel.Cancel();
                                    }
                                }
                            }

                        }
                    }
                    StartTask(OperaType.Upload);




                    break;


            }
            // fileItem and uploadlist pass through unchanged, so listeners see what the transfer
            // reported.
            OnFinish(new FinishEventhandler(CloudId.ToString(), taskid, fileItem, uploadlist));
        }
        #endregion
        #region --Cancel the task--

        /// <summary>
        /// Takes a task that still waits for a free slot off the queue and cancels it, so its Start returns
        /// </summary>
        private void CancelWaitingTask(string taskid)
        {
            lock (this)
            {
                // The id is looked up in both waiting sets, whatever direction the caller meant.
                if (WaitUploadTask.ContainsKey(taskid))
                {
                    // Cancelling before removal moves the unstarted task to Canceled, which
                    // releases the thread blocked on its Result.
                    WaitUploadTask[taskid].cancellationTokenSource.Cancel();
                    WaitUploadTask.Remove(taskid);
                }

                if (WaitDownloadTask.ContainsKey(taskid))
                {
                    WaitDownloadTask[taskid].cancellationTokenSource.Cancel();
                    WaitDownloadTask.Remove(taskid);
                }
            }
        }

        public override bool Cancel(string taskid, OperaType operaType)
        {

            #region --Remove Task--

            // Waiting entries are cleared first, so a task that never started cannot be picked by
            // the StartTask call below.
            CancelWaitingTask(taskid);

            #endregion

            switch (operaType)
            {
                case OperaType.Upload:

                    // Count is read before the lock is taken; the ContainsKey check inside the
                    // lock is the one that decides.
                    if (UploadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (UploadTask.ContainsKey(taskid))
                            {
                                var cancel = UploadTask[taskid];
                                if (cancel != null)
                                {
                                    UploadTask.Remove(taskid);
                                    cancel.Cancel();
                                }
                            }
                        }

                    }
                    // FinishEvent is raised with null file data whether or not the id was found,
                    // so listeners get a finish for every Cancel call.
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));

                    // Starts the next waiting upload in the slot this cancel may have freed.
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    if (DownloadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (WaitDownloadTask.ContainsKey(taskid))
                            {
                                WaitDownloadTask.Remove(taskid);
                            }
                            if (DownloadTask.ContainsKey(taskid))
                            {
                                var cancel = DownloadTask[taskid];
                                if (cancel != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    cancel.Cancel();
                                }
                            }
                        }

                    }

                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Download);
                    break;
            }
            // Returns true in every case, including an unknown taskId.
            return true;
        }

        #endregion

        #region --Pause the task--

        /// <summary>
        /// Pause runs the same steps as Cancel: it clears waiting entries, removes and cancels the
        /// running one, raises FinishEvent with null data and fills the slot. A listener cannot
        /// tell a pause from a cancel by FinishEvent alone.
        /// </summary>
        public override bool Pause(string taskid, OperaType operaType)
        {
            #region --Remove Task--

            CancelWaitingTask(taskid);
            #endregion
            switch (operaType)
            {
                case OperaType.Upload:

                    if (UploadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (UploadTask.ContainsKey(taskid))
                            {
                                var cancel = UploadTask[taskid];
                                if (cancel != null)
                                {
                                    UploadTask.Remove(taskid);
                                    cancel.Cancel();
                                }
                            }
                        }

                    }

                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    if (DownloadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (WaitDownloadTask.ContainsKey(taskid))
                            {
                                WaitDownloadTask.Remove(taskid);
                            }
                            if (DownloadTask.ContainsKey(taskid))
                            {
                                var cancel = DownloadTask[taskid];
                                if (cancel != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    cancel.Cancel();
                                }
                            }
                        }


                    }
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Download);
                    break;

            }
            // Returns true whether or not the id was waiting, running or unknown.
            return true;
        }

        #endregion

        #endregion

        #endregion

        #region --Sync--
        /// <summary>
        /// Sync between two clouds is not offered by this manager; callers get
        /// NotSupportedException.
        /// </summary>
        public override bool SyncCloud(string sourceCloud, string targetCloud, string sourceFile, string targetFile)
        {
            throw new NotSupportedException();
        }
        #endregion

    }
}
