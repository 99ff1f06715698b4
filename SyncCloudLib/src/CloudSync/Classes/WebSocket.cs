using System.Collections.Generic;

namespace SyncCloudLib.CloudSync.Classes
{
    /// <summary>
    /// WebSocketSharp-netstandard没有自定义握手头, ProcessClient添加的头保存在AddHeaders, 不会发送
    /// </summary>
    public class WebSocket : WebSocketSharp.WebSocket
    {
        /// <summary>
        /// Only the server URL is taken here; no connection opens until Connect is called.
        /// </summary>
        public WebSocket(string url) : base(url)
        {
        }

        /// <summary>
        /// Get-only and created once, so callers add entries but cannot replace the dictionary.
        /// </summary>
        public Dictionary<string, string> AddHeaders { get; } = new Dictionary<string, string>();
    }
}
