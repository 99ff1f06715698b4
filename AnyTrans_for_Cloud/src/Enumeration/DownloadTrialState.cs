/*
 * Four trial download states, with NotBeginning as zero, the default value.
 */
namespace AnyTrans_for_Cloud.Enumeration
{
    public enum DownloadTrialState
    {
        NotBeginning,
        InTrial,
        TrialEnd,
        None
    }
}
