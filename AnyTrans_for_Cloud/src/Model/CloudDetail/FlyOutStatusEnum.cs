/*
 * Three fly-out states: Start, which is zero and the default, then Error and Complete.
 */
namespace AnyTrans_for_Cloud.Model.CloudDetail
{
    public enum FlyOutStatusEnum
    {
        Start,
        Error,
        Complete,
    }
}
