/*
 * Declares ShareManager with no members, so it holds no state and offers no operations; no code in
 * this file refers to the imported namespaces.
 */
using AnyTrans_for_Cloud.Model.CloudModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using CloudModernUI.Controls;
using CloudModernUI.Resources.Languages;
using CloudObject;
using GoogleTracing;
using ToolHelper;
using ToolHelper.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CloudManagerment;
using AnyTrans_for_Cloud.Utilities;
namespace AnyTrans_for_Cloud.ShareCollectManager
{
    public class ShareManager
    {
    }
}
