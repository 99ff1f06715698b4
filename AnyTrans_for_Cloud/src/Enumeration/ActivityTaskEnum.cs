/*
 * Lists activity task kinds, with Unkonwn as zero, the default value.
 */
namespace AnyTrans_for_Cloud.Enumeration
{
    public enum ActivityTaskEnum
    {
        Unkonwn,
        AddCloud,
        InviteFriends,
        VerifyEmail,
        InstallApp
    }
}
