/*
 * A callback signature that takes a sender object and a RawKeyEventArgs instance.
 */
namespace AnyTrans_for_Cloud.Utilities.KeyBoard
{
    public delegate void RawKeyEventHandler(object sender, RawKeyEventArgs args);
}
