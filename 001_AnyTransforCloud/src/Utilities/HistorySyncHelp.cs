using System.Threading;
using CloudManagerment;
using ToolHelper.DataBase;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 把传输完成的项目记入账户服务器上的历史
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
            ThreadPool.QueueUserWorkItem(state =>
            {
                if (CloudManager.AddUserHistory(history) == null)
                {
                    LogMessager.WriteInfo("Add history to web failed:" + history.name);
                }
            });
        }
    }
}
