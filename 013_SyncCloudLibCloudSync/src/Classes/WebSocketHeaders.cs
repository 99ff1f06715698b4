using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WebSocketSharp;

namespace SyncCloudLib.CloudSync.Classes
{
    /// <summary>
    /// WebSocketSharp-netstandard没有自定义握手头, ProcessClient添加的头保存在这里, 不会发送
    /// </summary>
    public static class WebSocketHeaders
    {
        private static readonly ConditionalWeakTable<WebSocket, Dictionary<string, string>> _headers = new ConditionalWeakTable<WebSocket, Dictionary<string, string>>();

        extension(WebSocket socket)
        {
            public Dictionary<string, string> AddHeaders => _headers.GetOrCreateValue(socket);
        }
    }
}
