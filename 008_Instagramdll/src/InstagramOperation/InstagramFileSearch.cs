using HttpLib;
using ToolHelper.SysLog;
using ToolHelper.Serializa;
using CloudObject;

namespace Instagramdll.InstagramOperation
{
    public sealed class InstagramFileSearch
    {
    }
}
