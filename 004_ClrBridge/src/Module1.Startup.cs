/*
 * Runs managed start-up and shutdown: language-support routines record a failure message in a
 * string handle, count users in yn with Interlocked, and on failure or domain unload undo that
 * count and run exit callbacks, calling aiz when it reaches zero. A reference-counted lock object,
 * read through aji, must exist before the two _initatexit routines allocate their 256-byte blocks.
 * Bit-counting helpers, throwers, flag resets and a token-to-pointer resolver sit alongside.
 */
using System;
using System.Threading;
using g;
using Progress;
using Progress.ClrBridge;
using System.Runtime.InteropServices;
using System.Runtime;
using ATL;
using Progress.Messages;
using System.Reflection;
using g.Win32;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Runtime.CompilerServices;
using System.Diagnostics;

partial class Module1
{

    /// <summary>
    /// Counts trailing zero bits of *y and shifts *y right by that many: 40 (binary 101000) stores
    /// 5 and returns 3. The low three bits are tested first so odd values and values ending in 10
    /// or 100 take a short path; the rest halve the search from 16 bits down to 1.
    /// </summary>
    internal unsafe static int lo0bits_D2A(uint* y)
    {
        uint x = *y;
        if ((x & 7) != 0)
        {
            if ((x & 1) != 0)
                return 0;
            if ((x & 2) != 0)
            {
                *y = x >> 1;
                return 1;
            }
            *y = x >> 2;
            return 2;
        }
        int k = 0;
        if ((x & 0xffff) == 0) { k = 16; x >>= 16; }
        if ((x & 0xff) == 0) { k += 8; x >>= 8; }
        if ((x & 0xf) == 0) { k += 4; x >>= 4; }
        if ((x & 0x3) == 0) { k += 2; x >>= 2; }
        // Bit 0 is still clear here only when the lowest set bit was bit 31 or none was set:
        // 0x80000000 gives k 31 and *y 1, while 0 shifts to 0 and returns 32 with *y left at 0.
        if ((x & 1) == 0)
        {
            k++;
            x >>= 1;
            if (x == 0)
                return 32;
        }
        *y = x;
        return k;
    }

    /// <summary>
    /// Counts leading zero bits of x with the same halving scheme, shifting left instead; x = 1
    /// gives 31 and x = 0 gives 32.
    /// </summary>
    internal static int hi0bits_D2A(uint x)
    {
        int k = 0;
        if ((x & 0xffff0000) == 0) { k = 16; x <<= 16; }
        if ((x & 0xff000000) == 0) { k += 8; x <<= 8; }
        if ((x & 0xf0000000) == 0) { k += 4; x <<= 4; }
        if ((x & 0xc0000000) == 0) { k += 2; x <<= 2; }
        if ((x & 0x80000000) == 0)
        {
            k++;
            if ((x & 0x40000000) == 0)
                return 32;
        }
        return k;
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new g.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new g.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new g.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        g.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        return __scrt_native_dllmain_reason > 1;
    }

    [SecuritySafeCritical]
    internal unsafe static int KeepAliveCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when aie() holds while ym is clear, or when aif() holds, ys is clear and the native
    /// start-up state is uninitialized; DomainExitCallback clears ym and ys, which can make this
    /// true again.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        return (aie() && !ym)
            || (aif() && !ys && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsModuleInitialized()
    {
        return yk;
    }

    internal static void ResetDomainInitialized()
    {
        domainInitialized = 0;
    }

    internal static void ResetUnloadStarted()
    {
        unloadStarted = 0;
    }

    internal static void ResetDomainFlag()
    {
        domainFlag = false;
    }

    internal static void ResetStageThreeProgress()
    {
        stageThreeProgress = g.Progress.NotStarted;
    }

    internal static void ResetStageOneProgress()
    {
        stageOneProgress = g.Progress.NotStarted;
    }

    internal static void ResetStageFourProgress()
    {
        stageFourProgress = g.Progress.NotStarted;
    }

    internal static void ResetStageTwoProgress()
    {
        stageTwoProgress = g.Progress.NotStarted;
    }

    /// <summary>
    /// The message is stored before aii runs, so a failure in aii leaves this text in the slot that
    /// InitializeLanguageSupport's catch reads when me is the same object.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static void InitializeDefaultDomain(g.LanguageSupport* me)
    {
        _operatorAssign_String((av*)me, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        aii();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void RegisterUnloadHandler(g.LanguageSupport* me)
    {
        _operatorAssign_String((av*)me, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(OnDomainUnload));
    }

    [SecurityCritical]
    internal static void AppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback, clears ym and ys, and only when yp is set also runs _cexit and resets
    /// the native start-up state and yp; cookie is not read and the result is 0.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int DomainExitCallback(void* cookie)
    {
        _exit_callback();
        ym = false;
        if (yp)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            yp = false;
        }
        ys = false;
        return 0;
    }

    /// <summary>
    /// Proceeds only when domainInitialized is non-zero and this call swaps unloadStarted from 0 to
    /// 1, so repeated unload events run the body at most once until ResetUnloadStarted. With yn at
    /// 1 the decrement reaches 0 and aiz follows the exit callback; with yn at 2 only the callback
    /// runs.
    /// </summary>
    [SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnDomainUnload(object sender, EventArgs e)
    {
        if (domainInitialized != 0 && Interlocked.Exchange(ref unloadStarted, 1) == 0)
        {
            bool lastUser = Interlocked.Decrement(ref yn) == 0;
            AppExitCallback();
            if (lastUser)
                aiz();
        }
    }

    /// <summary>
    /// Undoes the yn increment, runs the exit callback and calls aiz for the last user; any
    /// exception here is rethrown as a nested module-load exception carrying both it and
    /// innerException.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void CleanupAfterFailure(g.LanguageSupport* me, Exception innerException)
    {
        try
        {
            bool lastUser = Interlocked.Decrement(ref yn) == 0;
            AppExitCallback();
            if (lastUser)
                aiz();
        }
        catch (Exception nested)
        {
            ThrowNestedModuleLoadException(innerException, nested);
        }
    }

    [SecurityCritical]
    internal unsafe static g.LanguageSupport* ConstructLanguageSupport(g.LanguageSupport* me)
    {
        _ctorHandle_String((av*)me);
        return me;
    }

    [SecurityCritical]
    internal unsafe static void DestructLanguageSupport(g.LanguageSupport* me)
    {
        _dtorHandle_String((av*)me);
    }

    /// <summary>
    /// The increment sits in the finally of an empty try inside a constrained region, so the count
    /// and the registered flag change together and a thread abort cannot split them. If aiw throws,
    /// the count is undone only when it was made, and a ModuleLoadException is thrown carrying
    /// whatever text the slot holds at that moment.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void InitializeLanguageSupport(g.LanguageSupport* me)
    {
        bool registered = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            _operatorAssign_String((av*)me, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref yn);
                registered = true;
            }
            aiw(me);
        }
        catch (Exception exc)
        {
            // A failure inside CleanupAfterFailure escapes as the nested exception, so the
            // ModuleLoadException below is then not thrown.
            if (registered)
                CleanupAfterFailure(me, exc);
            ThrowModuleLoadException(_operatorConvert_String((av*)me), exc);
        }
    }

    /// <summary>
    /// Rebuilds a GCHandle from lockHandle and returns it boxed as a ValueType, or null while
    /// lockHandle is null.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ValueType GetLockHandle()
    {
        if (lockHandle != null)
            return GCHandle.FromIntPtr(new IntPtr(lockHandle));
        return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SetLockObject(object value)
    {
        lockHandle = null;
        ajh(value);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool LockExists()
    {
        return aji() != null;
    }

    /// <summary>
    /// Creates the lock object on first use and restarts the count at 0, so the first call leaves
    /// lockRefCount at 1; after two calls it is 2, and RemoveLockReference calls ajj when it steps
    /// back to 0.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockReference()
    {
        if (!LockExists())
        {
            SetLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount++;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void RemoveLockReference()
    {
        lockRefCount--;
        if (lockRefCount == 0)
            ajj();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock()
    {
        Monitor.Enter(aji());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitLock()
    {
        Monitor.Exit(aji());
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool entered = false;
        if (LockExists())
        {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool exited = false;
        if (LockExists())
        {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AcquireLockReference()
    {
        AddLockReference();
        return LockExists();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLockReference()
    {
        RemoveLockReference();
    }

    /// <summary>
    /// Allocates a 256-byte unmanaged block, room for 32 entries of 8 bytes, and stores it encoded
    /// in both ze and zi, so the list starts empty and readers need DecodePointer. Returns 0
    /// without allocating when no lock reference was acquired.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        if (AcquireLockReference())
        {
            IntPtr block = Marshal.AllocHGlobal(256);
            ze = (delegate*<void>*)EncodePointer(block.ToPointer());
            zi = ze;
            zf = 32;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup for the app-domain list, except the result is 1 even when the lock reference
    /// fails and nothing is allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        if (AcquireLockReference())
        {
            IntPtr block = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(g.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a metadata method token of this module, keeping only its low 32
    /// bits, and returns the native entry point of the resolved method.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        ModuleHandle module = GetThisModuleHandle();
        RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)methodToken);
        return (delegate*<void*>)method.GetFunctionPointer().ToPointer();
    }

}
