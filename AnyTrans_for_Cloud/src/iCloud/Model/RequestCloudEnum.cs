/*
 * Request targets numbered upward in declaration order, from Contact at 0 to Unknown at 12.
 */
namespace AnyTrans_for_Cloud.iCloud.Model
{
    public enum RequestCloudEnum
    {
        Contact = 0,

        Note,

        HighNote,

        HighPhoto,

        Photo,

        StartupReminder,

        CompletedReminder,

        Calendar,

        iCloudDriver,

        iCloudBackup,

        Account,

        Docws,

        Unknown
    }
}
