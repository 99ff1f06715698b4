namespace ToolHelper.Common
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileTypeEnum
    {
        /// <summary>
        /// Stored as integers in TransferHistory.file_type; append new members only so saved rows
        /// keep their meaning.
        /// </summary>
        UnKnow,
        Other,
        Folder,
        folder,
        FOLDER,
        File_Folder,
        Menu_History,
        Image,
        Video,
        Audio,
        Record,
        WORD,
        DOCX,
        XLS
    }
}
