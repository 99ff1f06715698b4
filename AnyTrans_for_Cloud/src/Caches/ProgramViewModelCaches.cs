using System.Collections.Generic;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;

namespace AnyTrans_for_Cloud.Caches
{
    /// <summary>
    /// 按网盘 ID 缓存已打开的网盘浏览视图模型
    /// </summary>
    public class ProgramViewModelCaches
    {
        /// <summary>
        /// One instance per process. Every access to viewModels goes through its lock.
        /// </summary>
        private static readonly ProgramViewModelCaches _instance = new ProgramViewModelCaches();
        private readonly Dictionary<string, DetailBaseViewModel> viewModels = new Dictionary<string, DetailBaseViewModel>();

        public static ProgramViewModelCaches GetInstance()
        {
            return _instance;
        }

        public DetailBaseViewModel GetCacheViewModelData(string cloudId)
        {
            lock (viewModels)
            {
                DetailBaseViewModel viewModel;
                // A null id returns null instead of reaching TryGetValue, which throws on a null
                // key.
                return cloudId != null && viewModels.TryGetValue(cloudId, out viewModel) ? viewModel : null;
            }
        }

        /// <summary>
        /// Null or empty ids are ignored. An existing entry is replaced without disposing the view
        /// model it held.
        /// </summary>
        public void CacheViewModelData(string cloudId, DetailBaseViewModel viewModel)
        {
            if (string.IsNullOrEmpty(cloudId))
            {
                return;
            }
            lock (viewModels)
            {
                viewModels[cloudId] = viewModel;
            }
        }

        public void RemoveCache(string cloudId)
        {
            if (string.IsNullOrEmpty(cloudId))
            {
                return;
            }
            DetailBaseViewModel viewModel;
            lock (viewModels)
            {
                if (!viewModels.TryGetValue(cloudId, out viewModel))
                {
                    return;
                }
                viewModels.Remove(cloudId);
            }
            // Dispose runs after the lock is released, so cleanup never holds it. A stored null is
            // removed with nothing to dispose.
            viewModel?.Dispose();
        }
    }
}
