namespace Boxdll.BoxModel
{
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  /// <summary>
  /// 用于表上传响应的结果
  /// </summary>
  [DataContract]
  public class UploadSuccess
  {
    [DataMember]
    public List<EntriesItem> entries { get; set; }
    [DataMember]
    public int total_count { get; set; }
  }
}
