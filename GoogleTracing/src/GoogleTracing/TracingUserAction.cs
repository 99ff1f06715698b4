using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ToolsHelper.GoogleTracing.Model;

namespace GoogleTracing {
    /// <summary>
    /// 向统计服务(Google Analytics Measurement Protocol)发送用户行为和异常
    /// </summary>
    public class TracingUserAction {

        #region 变量

        private static TracingUserAction _instence;
        private static readonly object _lock = new object( );
        private string _clientId;

        #endregion

        #region 属性

        /// <summary>
        /// 统计服务地址：主机取自配置 appSettings "AnalyticsServer"
        /// </summary>
        public string CollectUrl { get; set; } = ( ConfigurationManager.AppSettings[ "AnalyticsServer" ] ?? "" ).TrimEnd( '/' ) + "/collect";

        /// <summary>
        /// 统计账号Id
        /// </summary>
        public string TrackingId { get; set; } = string.Empty;

        /// <summary>
        /// 保存客户端Id的文件
        /// </summary>
        public string ClientIdFile { get; set; } = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "AnyTrans for Cloud", "ga.dat" );

        #endregion

        /// <summary>
        /// The lock is checked twice so that only one instance is created, even when it is first
        /// called from several threads.
        /// </summary>
        public static TracingUserAction getInstence( ) {
            if ( _instence == null ) {
                lock ( _lock ) {
                    if ( _instence == null ) {
                        _instence = new TracingUserAction( );
                    }
                }
            }
            return _instence;
        }

        #region public方法

        /// <summary>
        /// 发送用户行为
        /// </summary>
        public void CreateActionToAnayticsLibrary( CategoryEnum category,EventAction action,string lable,Dictionary<string, string> dimensions = null,bool interactive = true ) {
            CreateActionToAnayticsLibrary( category,action.ToString( ),lable,dimensions,interactive );
        }

        /// <summary>
        /// 发送用户行为
        /// </summary>
        public void CreateActionToAnayticsLibrary( CategoryEnum category,string action,string lable,Dictionary<string, string> dimensions = null,bool interactive = true ) {
            // In this protocol, ni=1 marks a non-interactive hit, so interactive=true sends "0".
            var data = new Dictionary<string, string> {
                { "t","event" },{ "ec",category.ToString( ) },{ "ea",action },{ "el",lable },{ "ni",interactive ? "0" : "1" }
            };
            // Dimensions are applied after the defaults, so a key such as "el" overwrites the
            // built-in value.
            if ( dimensions != null ) {
                foreach ( var item in dimensions ) {
                    data[ item.Key ] = item.Value;
                }
            }
            Send( data );
        }

        /// <summary>
        /// 发送异常
        /// </summary>
        public void CreateExceptionToAnayticsLibrary( ExceptionLevel level,string description ) {
            bool fatal = level == ExceptionLevel.Crash || level == ExceptionLevel.severity;
            Send( new Dictionary<string, string> {
                { "t","exception" },{ "exd",level + ": " + description },{ "exf",fatal ? "1" : "0" }
            } );
        }

        #endregion

        #region private方法

        /// <summary>
        /// 在后台发送, 失败不影响调用者
        /// </summary>
        private void Send( Dictionary<string, string> data ) {
            // This is queued so the caller never waits on the network. Any failure, including an
            // empty AnalyticsServer setting, is swallowed inside.
            ThreadPool.QueueUserWorkItem( state => {
                try {
                    var body = new StringBuilder( "v=1&tid=" + Uri.EscapeDataString( TrackingId ) + "&cid=" + Uri.EscapeDataString( GetClientId( ) ) );
                    foreach ( var item in data ) {
                        // Keys are appended unescaped and only values are escaped. A null value is
                        // sent as empty.
                        body.Append( "&" + item.Key + "=" + Uri.EscapeDataString( item.Value ?? string.Empty ) );
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes( body.ToString( ) );
                    var request = (HttpWebRequest)WebRequest.Create( CollectUrl );
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.UserAgent = new UserAgent( ).GetUserAgent( );
                    request.Timeout = 10000;
                    using ( Stream stream = request.GetRequestStream( ) ) {
                        stream.Write( bytes,0,bytes.Length );
                    }
                    // The response content is not read. Closing the response releases the
                    // connection.
                    request.GetResponse( ).Close( );
                } catch ( Exception ) {
                }
            } );
        }

        /// <summary>
        /// 客户端Id, 第一次使用时生成并保存
        /// </summary>
        private string GetClientId( ) {
            // The id is cached after the first call, so the file is read at most once while the
            // value stays set.
            if ( _clientId == null ) {
                var serialize = new BinarySerialize<string>( );
                try {
                    // The file is written only when it is absent, so the same id persists across
                    // runs. An existing file is never replaced.
                    if ( !File.Exists( ClientIdFile ) ) {
                        Directory.CreateDirectory( Path.GetDirectoryName( ClientIdFile ) );
                        serialize.Serialize( Guid.NewGuid( ).ToString( ),ClientIdFile );
                    }
                    _clientId = serialize.DeSerialize( ClientIdFile );
                } catch ( Exception ) {
                    // If the file cannot be created or read, a fresh id is used for this instance
                    // only and is not saved.
                    _clientId = Guid.NewGuid( ).ToString( );
                }
            }
            return _clientId;
        }

        #endregion
    }
}
