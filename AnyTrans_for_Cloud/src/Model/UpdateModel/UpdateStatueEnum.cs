/*
 * Update outcomes; Success is zero, so a default value reads as Success.
 */
namespace AnyTrans_for_Cloud.Model.UpdateModel
{
    public enum UpdateStatueEnum
    {
        Success,
        Failed,
       NoNetwork,
       ServerRespondError,
       NetworkNotAllowAccess,
       BadRequest
    }
}
