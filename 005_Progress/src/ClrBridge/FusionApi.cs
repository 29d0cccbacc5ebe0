using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Progress.ClrBridge
{
    #region GAC API

    /// <summary>
    /// P/Invoke entry points into fusion.dll, used to enumerate the GAC.
    /// </summary>
    internal class GacNative
    {
      internal const string FUSION = "fusion.dll";
      
      [DllImport(FUSION, CharSet=CharSet.Auto)]
      internal static extern int CreateAssemblyEnum(out IAssemblyEnum ppEnum, IntPtr pAppCtx, IAssemblyName pName, AsmCacheFlags dwFlags, IntPtr pvReserved);
      
      [DllImport(FUSION, CharSet=CharSet.Auto)]
      internal static extern int CreateAssemblyNameObject(out IAssemblyName ppAssemblyNameObj, [MarshalAs(UnmanagedType.LPWStr)] string szAssemblyName, CreateAsmNameObjectFlags flags, IntPtr pvReserved);
    }	
    #endregion
    #region -- public class FusionApi --


    /// <summary>
    /// Wrapper for GAC API.  Allows the application to enumerate the assemblies installed in the GAC.
    /// </summary>
    public class FusionApi : IEnumerable<string>
    {

      #region -- IEnumerable<string> Members --

      /// <summary>
      /// Returns an instance of GacEnumerator which can be used to enumerate the assemblies in the GAC.
      /// </summary>
      public IEnumerator<string> GetEnumerator()
        {
            return new GacEnumerator();
        }

        #endregion
        #region -- IEnumerable Members --

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
		
        #endregion

        #region -- public class GacEnumerator : IEnumerator<string> --

        /// <summary>
        /// The enumerator class.
        /// </summary>
        public class GacEnumerator : IEnumerator<string>
        {

          private readonly IAssemblyEnum _enumerator;
          private string _current;

          /// <summary>
          /// The constructor.
          /// Instantiates the IAssemblyEnum native interface that does the enumeration
          /// </summary>
          public GacEnumerator()
          {
            // A null name applies no filter, so every assembly in the GAC is enumerated. A
            // negative HRESULT is rethrown as an exception.
            int hwnd = GacNative.CreateAssemblyEnum(out _enumerator, IntPtr.Zero, null, AsmCacheFlags.GAC, IntPtr.Zero);
            if (hwnd < 0)
            {
	              Marshal.ThrowExceptionForHR(hwnd);
            }
          }

          /// <summary>
          /// Gets the current value of the enumeration.
          /// In this case it is a string containing the assembly's fullname.
          /// eg. System.Data, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089
          /// </summary>
          public string Current
          {
            get { return _current; }
          }

          /// <summary>
          /// Disposes this object.  Nothing to dispose in this case.
          /// </summary>
          public void Dispose()
          {
          }

          /// <summary>
          /// Gets the current value of the enumeration.
          /// In this case it is a string containing the assembly's fullname.
          /// eg. System.Data, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089
          /// </summary>
          object System.Collections.IEnumerator.Current
          {
            get { return Current; }
          }
          
          /// <summary>
          /// Increments the enumerator to the next value.
          /// </summary>
          public bool MoveNext()
          {
            IAssemblyName assemblyName = null;
            // Cleared first so Current is null if the native call throws.
            _current = null;
            // At the end the call returns a null name without failing. GetFullName then returns
            // null and MoveNext returns false.
            int hwnd = _enumerator.GetNextAssembly((IntPtr)0, out assemblyName, 0);
            if (hwnd < 0)
            {
              Marshal.ThrowExceptionForHR(hwnd);
            }
            _current = GetFullName(assemblyName);
            if (_current != null)
              return true;
            else
              return false;
          }

          /// <summary>
          /// Resets the enumerator back to its starting position.
          /// </summary>
          public void Reset()
          {
              // Rewinds the native enumerator. Current keeps its old value until the next
              // MoveNext.
              if (_enumerator != null)
                  _enumerator.Reset();
          }
          private string GetFullName(IAssemblyName asmname)
          {
            if(asmname == null)
              return null;
            // Fixed 1024-character buffer. If GetDisplayName reports failure, for example because
            // the name does not fit, it throws here.
            int bufsz = 1024;
            StringBuilder sb = new StringBuilder(bufsz);
            int hwnd = asmname.GetDisplayName(sb, ref bufsz, 0xA7);
            if (hwnd < 0)
            {
              Marshal.ThrowExceptionForHR(hwnd);
            }
            return sb.ToString();
          }
        }
        #endregion

    }

    #endregion
}
