using System.Runtime.Serialization;
using System.Threading;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 提交反馈后服务器的应答
    /// </summary>
    [DataContract]
    public class FeedbackModel
    {
    }

    /// <summary>
    /// 上传的反馈附件
    /// </summary>
    [DataContract]
    public class Feedbackfile
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "url")]
        public string url { get; set; }
    }

    /// <summary>
    /// 待上传的反馈附件
    /// </summary>
    public class FBUploadModel
    {
        /// <summary>
        /// The token source is stored, not created here; the caller that made it decides when to
        /// cancel or dispose it.
        /// </summary>
        public FBUploadModel(string filePath, CancellationTokenSource cancelToken)
        {
            FilePath = filePath;
            CancelToken = cancelToken;
        }

        public string FilePath { get; set; }

        public CancellationTokenSource CancelToken { get; set; }
    }
}
