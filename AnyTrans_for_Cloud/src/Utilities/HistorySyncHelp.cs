using System.Threading;
using CloudManagerment;
using ToolHelper.DataBase;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 把传输完成的项目记入账户服务器上的历史; 服务器没有收下的记入本地历史
    /// </summary>
    public class HistorySyncHelp
    {
        private static readonly HistorySyncHelp _instence = new HistorySyncHelp();

        public static HistorySyncHelp GetInstence()
        {
            return _instence;
        }

        public void AddHistoryToWeb(OperationHistory history)
        {
            if (history == null)
            {
                return;
            }
            // The server call runs off the calling thread, and the caller gets no result.
            ThreadPool.QueueUserWorkItem(state =>
            {
                var item = CloudManager.AddUserHistory(history);
                // Null means the server did not take the item, so it is kept in the local database
                // instead.
                if (item == null)
                {
                    LogMessager.WriteInfo("Add history to web failed:" + history.name);
                    UserHistoryDB.getInstence().InsertUserHistory(history);
                }
                else
                {
                    ShowInHistory(item);
                }
            });
        }

        /// <summary>
        /// 历史页面加入服务器收下的项目 (单独的方法: 线程里的代码不提到 WPF 的类型, 没有 WPF 时本地记录照样运行)
        /// </summary>
        private static void ShowInHistory(CloudManagerment.Model.DataItem item)
        {
            // Nothing is shown when the history page model does not exist.
            ProgramCaches.getInstence().HistoryVM?.AddDataItemToHistoryList(item);
        }
    }
}
