using System;

namespace Progress.ClrBridge
{
    /// <summary>
    /// The callbacks from .NET into the ABL runtime. The runtime implements
    /// this interface and hands it to the bridge.
    /// </summary>
    public interface IClrToPro
    {
        /* called by the event receivers DelegateFactory emits */
        void HandleUIEvent(object sender, EventArgs e, ulong handle, string method, int methodId, int rncoddIdx);
        void SubscriptionFinalized(ulong handle);

        /* hybrid classes (HybridTypeManager) */
        object NewHybrid(string name);
        object GetField(ulong opaqueId, int index, int dtype, int depth);

        /* resources (Progress.Util.ResourceManager) */
        string FindOnPropath(string fileName);

        /* socket, async-response and debugger messages (ProWindow) */
        void HandleSocketEvent(int msg, long queueElemAddr);
    }
}
