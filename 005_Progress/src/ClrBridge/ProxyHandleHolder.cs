using System;

namespace Progress.ClrBridge
{
    /// <summary>
    /// Holds a .NET object for the ABL runtime under its opaque id: strongly while
    /// the runtime uses it, then weakly until it is collected.
    /// </summary>
    public class ProxyHandleHolder : ICollectable
    {
        private readonly WeakReference _target;
        private readonly ulong _opaqueId;

        public ProxyHandleHolder(object target, ulong opaqueId)
        {
            _target = new WeakReference(target);
            StrongReference = target;
            _opaqueId = opaqueId;
        }

        public object StrongReference { get; set; }

        public ulong OpaqueId
        {
            get { return _opaqueId; }
        }

        public bool IsAlive
        {
            get { return _target.IsAlive; }
        }
    }
}
