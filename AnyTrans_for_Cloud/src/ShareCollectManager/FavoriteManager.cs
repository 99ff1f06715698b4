/*
 * Adds cloud files to favorites in the background and reports progress in a top tip. AddFavorite
 * builds a list from its argument and shows the tip. Then, on a thread-pool thread, it skips
 * entries whose FileId is already in the shared FavoriteViewModel's current list. It calls
 * CloudManager for each remaining entry, adds each returned file to the view model and marks the
 * entity collected. It ends by showing success or an error, sending an analytics event and
 * clearing the list it worked on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using CloudUtilityViewModel = AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using CloudManagerment;
using GoogleTracing;
using System.Windows.Threading;
using ToolHelper.Common;
using ToolHelper;
using CloudModernUI.Controls;
using System.Windows.Controls;
using CloudObject;

namespace AnyTrans_for_Cloud.ShareCollectManager
{
    public class FavoriteManager
    {
        /// <summary>
        /// Single shared instance, created on the first call to GetInstance.
        /// </summary>
        private static FavoriteManager favoriteInstance;

        public FavoriteManager GetInstance()
        {
            if (favoriteInstance == null)
            {
                favoriteInstance = new FavoriteManager();
            }
            return favoriteInstance;
        }

        /// <summary>
        /// Accepts either a List&lt;CloudDetailEntityModel&gt; or one CloudDetailEntityModel; any
        /// other argument leaves addList null. The method returns as soon as the work is queued,
        /// before any file is added.
        /// </summary>
        public static void AddFavorite<T>(T addObject)
        {            
            List<CloudDetailEntityModel> addList = null;
            if (addObject is List<CloudDetailEntityModel>)
            {
                // The caller's own list is used, not a copy, so the Clear at the end also empties
                // the list the caller passed in.
                addList = addObject as List<CloudDetailEntityModel>; 
            }
            else if (addObject is CloudDetailEntityModel)
            {
                addList = new List<CloudDetailEntityModel>();
                addList.Add(addObject as CloudDetailEntityModel);
            }
            int totalCount = addList.Count();
            int operateCount = 0;
            // totalCount is the requested count, including entries later skipped as already
            // present. It is the denominator of the progress text.
            FlyOutTipsModel flyModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.Favorite,totalCount,"");  
            flyModel.TopTipsBorderVisual(true, false);
            ThreadPool.QueueUserWorkItem(callbackup =>
            {
                List<CloudDetailEntityModel> NoAddList = null;
                FavoriteViewModel favoriteViewModel = ProgramCaches.getInstence().FavoriteVM;
                // With no current favorites every entry is tried. Otherwise an entry is kept only
                // if no favorite has the same FileId. For example, 3 requested with 1 already
                // starred leaves 2 to add.
                if (favoriteViewModel.CloudCurrentDetailList != null && favoriteViewModel.CloudCurrentDetailList.Count > 0)
                {
                    NoAddList = new List<CloudDetailEntityModel>();
                    foreach (CloudDetailEntityModel entity in addList)
                    {
                        if (favoriteViewModel.CloudCurrentDetailList.FirstOrDefault(f => f.FileId == entity.FileId) == null)
                        {
                            NoAddList.Add(entity);
                        }
                    }
                }
                else
                {
                    NoAddList = addList;
                }
                if (NoAddList != null && NoAddList.Count > 0)
                {
                    string ErrorString = "";
                    for(int i =0;i < NoAddList.Count;i++)
                    {
                        CloudDetailEntityModel entity = NoAddList[i];
                        string errorDes = "";
                        FileInformation favoriteFile = null;
                        // Google Drive calls pass the entity's ParentID; all other services pass
                        // null.
                        if (entity.CloudType == CloudEnum.GoogleDrive)
                        {
                            favoriteFile = CloudManager.AddFavoriteFile(entity.CloudIdentifyId, entity.FileId, entity.IsFolder, out errorDes,entity.ParentID);
                        }
                        else
                        {
                            favoriteFile = CloudManager.AddFavoriteFile(entity.CloudIdentifyId, entity.FileId, entity.IsFolder, out errorDes, null);                           
                        }
                        // A null result counts as a failure, and only the last failure's text is
                        // kept in ErrorString.
                        if (favoriteFile != null)
                        {
                            operateCount++;
                            entity.IsCollected = true;
                            // The progress text uses the requested total, so in the example above
                            // one success shows 1 of 3.
                            flyModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_CollectFileProgressTips"), operateCount, totalCount);                            
                            favoriteViewModel.AddToFavoriteList(favoriteFile,entity.CloudIdentifyId);
                        }
                        else
                        {
                            ErrorString = errorDes;
                        }
                    }

                    // Any single success counts as success for the tip, even if other entries
                    // failed. The analytics label gets the attempted count and the success count,
                    // for example 2 and 1.
                    if (operateCount > 0)
                    {
                        flyModel.UpdateTopTipsModel(true);
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Action, EventAction.Starred, string.Format(LableParameters.StarredSuccessLable, NoAddList.Count(), operateCount), null, false);
                    }
                    else
                    {
                        flyModel.UpdateTopTipsError(ErrorString);
                        string errorString = "";
                        if (!string.IsNullOrEmpty(ErrorString))
                        {
                            // When the cloud call gave no error text, a generic unknown-error
                            // message goes to analytics instead.
                            errorString = string.Format("Starred {0}/{1},Error: {2}", operateCount, NoAddList.Count(), ErrorString); 
                        }
                        else
                        {
                            errorString = string.Format("Starred {0}/{1},Error: an unknown errors in the starred", operateCount, NoAddList.Count());
                        }
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Action, EventAction.Starred, string.Format(LableParameters.FailedLable, "-1", errorString), null, false);
                    }
                }else if(addList.Count > 1)
                {
                    // Reached when every requested entry was already a favorite. The plural
                    // message is used when more than one file was requested, and the singular one
                    // otherwise.
                    flyModel.UpdateTopTipsError(LanguageResManager.GetResourceValue("FailedMessage_FavoriteFaileds"));
                }
                else
                {
                    flyModel.UpdateTopTipsError(LanguageResManager.GetResourceValue("FailedMessage_FavoriteFailed"));
                }
                // Hides the tip border after any of the three outcomes, once its message has been
                // set.
                flyModel.TopTipsBorderVisual(false, false);
                if(addList != null)
                {
                    addList.Clear();
                    addList = null;
                }
                return;
            });
        }

    }
}
