using System;

namespace Progress.ClrBridge
{
    /// <summary>The bridge's API object, created with the IClrToPro the ABL runtime registers.</summary>
    public class ClrApi
    {
        private static IClrToPro _clrToPro;

        public ClrApi(IClrToPro clrToPro)
        {
            _clrToPro = clrToPro;
        }

        public static IClrToPro GetGuiOnlyClrToPro()
        {
            if (_clrToPro == null)
                throw new UninitializedException();
            return _clrToPro;
        }
    }
}
