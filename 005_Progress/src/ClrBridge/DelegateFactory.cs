/*
 * Builds, per event, a receiver type with Reflection.Emit whose On<EventName> method forwards the
 * event to IClrToPro.HandleUIEvent, creates delegates bound to instances of those types, and keeps
 * a lock-guarded list of weakly referenced subscriptions so they can later be found or removed by
 * source, handle, procedure name and index. Receiver types are cached in one dynamic module per
 * factory and reused by name. Each receiver carries its subscription data in private fields that
 * the lookup code reads back by reflection, and its emitted finalizer can notify the dispatcher
 * and take its own entry out of the list.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Progress.ClrBridge
{

  /// <summary>
  /// Pairs an event source, or a source type name, with the delegate subscribed to it. Source and
  /// delegate are held through weak references, so the list never keeps either alive; once they are
  /// collected the getters return null.
  /// </summary>
  public class SubscriberListEntry
  {
    /// <summary>
    /// Set only for subscriptions made by source type name, where EventSource stays null.
    /// </summary>
    public string sourceTypeName;
    private WeakReference _source;
    private WeakReference _delegate;

    public object EventSource
    {
      get
      {
        if (_source != null)
        {
          return _source.Target;
        }
        return null;
      }
      set
      {
        // Assigning null drops the reference instead of wrapping null in a WeakReference.
        _source = (value == null) ? null : new WeakReference(value);
      }
    }

    public Delegate Delgt
    {
      get
      {
        if (_delegate != null)
        {
          return (Delegate)_delegate.Target;
        }
        return null;
      }
      set
      {
        _delegate = (value == null) ? null : new WeakReference(value);
      }
    }

    public SubscriberListEntry()
    {
    }
  }

  public class DelegateFactory
  {
    /// <summary>
    /// Handed to every receiver and called from its emitted event and finalizer methods.
    /// </summary>
    private IClrToPro clrToPro;
    private AssemblyBuilder assemblyBuilder;
    private ModuleBuilder moduleBuilder;
    /// <summary>
    /// Newest entries first. Every read or change goes through syncLock, including the removals
    /// made by emitted finalizers, which run on the finalizer thread.
    /// </summary>
    private System.Collections.Generic.LinkedList<SubscriberListEntry> _subscriberList;
    private readonly object syncLock;

    public DelegateFactory(IClrToPro toProgress)
    {
      clrToPro = toProgress;
      assemblyBuilder = CreateAssemblyBuilder();
      moduleBuilder = CreateModuleBuilder(assemblyBuilder);
      _subscriberList = new System.Collections.Generic.LinkedList<SubscriberListEntry>();
      syncLock = new object();
    }

    /// <summary>
    /// Subscribes by event source object. The receiver is given the new entry so that its finalizer
    /// or clearSubcriberEntry can act on it; the entry is filled in and listed only after the
    /// delegate exists.
    /// </summary>
    public Delegate CreateDelegate(object eventSource, EventInfo eventInfo, 
                                  ulong handlerOwnerId, string procedureName, int handlerID, int rncoddIdx, object hybridSubscriber)
    {
      bool generateFinalize = true;
      SubscriberListEntry subscriberListEntry = null;

      if (hybridSubscriber is ProxyHandleHolder)
      {
        //unwrap the ProxyHandleHolder
        hybridSubscriber = (((ProxyHandleHolder)hybridSubscriber).StrongReference);
      }
                
      //If Negative, means no callback needed
      if(handlerID < 0)
      {
        // A negative handlerID marks a subscription that wants no callback when its receiver is
        // finalized: -7 becomes methodId 7 with callBackWhenGone false.
        handlerID = -handlerID;
        generateFinalize = false;
      }

      // Always asks for a finalizer on the type; whether it calls back is decided per instance by
      // generateFinalize.
      Type receiverType = GetReceiverType(eventInfo, true);
      subscriberListEntry = new SubscriberListEntry();
      // Arguments must match the emitted constructor's parameter order exactly: dispatcher,
      // handle, method, methodId, rncoddIdx, hybrid subscriber, callback flag, factory, entry.
      object receiver = Activator.CreateInstance(receiverType,
                                          clrToPro, 
                                          handlerOwnerId,
                                          procedureName, 
	                                        handlerID, 
	                                        rncoddIdx,
                                          hybridSubscriber,
                                          generateFinalize,
                                          this,
                                          subscriberListEntry);
      
      // Binds to the emitted On<EventName> method on this receiver instance.
      Delegate dlgt = Delegate.CreateDelegate(eventInfo.EventHandlerType, receiver, 
                                        GetMethodName(eventInfo));

      if (dlgt != null)
      {
        subscriberListEntry.EventSource = eventSource;
        subscriberListEntry.Delgt = dlgt;
        //record the delegate so that we can remove it
        lock (syncLock)
        {
          // AddFirst puts the newest subscription at the head, so a search finds the most recent
          // match before older ones.
          _subscriberList.AddFirst(subscriberListEntry);
        }
      }

      return dlgt;
    }


    /// <summary>
    /// Subscribes by source type name rather than by instance. The receiver gets a null entry, so
    /// its finalizer never removes anything; these entries leave the list through RemoveDelegate,
    /// FindDelegate or RemoveSubscriberListEntries.
    /// </summary>
    public Delegate CreateDelegate(string sourceTypeName, EventInfo eventInfo, 
                                   ulong handlerOwnerId, string procedureName, 
      int handlerID, int rncoddIdx, object hybridSubscriber)
    {
      bool generateFinalize = true;

      if (hybridSubscriber is ProxyHandleHolder)
      {
        //unwrap the ProxyHandleHolder
        hybridSubscriber = (((ProxyHandleHolder)hybridSubscriber).StrongReference);
      }
                
      //If Negative, means no callback needed
      if(handlerID < 0)
      {
        handlerID = -handlerID;
        generateFinalize = false;
      }

      Type receiverType = GetReceiverType(eventInfo, true);
      object receiver = Activator.CreateInstance(receiverType,
                                          clrToPro, 
                                          handlerOwnerId,
                                          procedureName, 
	                                        handlerID, 
	                                        rncoddIdx,
                                          hybridSubscriber,
                                          generateFinalize,
                                          this,
	                                        null);
      
      Delegate dlgt = Delegate.CreateDelegate(eventInfo.EventHandlerType, receiver, 
        GetMethodName(eventInfo));

      if (dlgt != null)
      {
        SubscriberListEntry subscriberListEntry = new SubscriberListEntry();
        subscriberListEntry.EventSource = null;
        subscriberListEntry.sourceTypeName = sourceTypeName;
        subscriberListEntry.Delgt = dlgt;
        //record the delegate so that we can remove it
        lock (syncLock)
        {
          _subscriberList.AddFirst(subscriberListEntry);
        }
      }

      return dlgt;
    }


    public Delegate FindDelegate(object eventSource, EventInfo eventInfo,
                                ulong handlerOwnerId, 
                                string procedureName,
                                int HandlerID, int rncoddIdx)
    {
      Delegate returnVal = null;
      lock(syncLock)
      {
        SubscriberListEntry subscriberListEntry = 
          FindSubscriberListEntry(eventSource, eventInfo, handlerOwnerId, procedureName, HandlerID, rncoddIdx, false);
        if (subscriberListEntry != null)
        {
          returnVal = subscriberListEntry.Delgt;
          // Delgt is read again through the weak reference, so the delegate may have been
          // collected after the search matched it; such a dead entry is dropped and null is
          // returned.
          if (returnVal == null)
          {
            _subscriberList.Remove(subscriberListEntry);
          }
        }
      }
      return returnVal;
    }
    
    public Delegate FindDelegate(string sourceTypeName, EventInfo eventInfo,
      ulong handlerOwnerId, 
      string procedureName,
      int HandlerID, int rncoddIdx)
    {
      Delegate returnVal = null;
      lock(syncLock)
      {
        SubscriberListEntry subscriberListEntry = 
          FindSubscriberListEntry(sourceTypeName, eventInfo, handlerOwnerId, procedureName, HandlerID, rncoddIdx); if (subscriberListEntry != null)
        {
          returnVal = subscriberListEntry.Delgt;
          if (returnVal == null)
          {
            _subscriberList.Remove(subscriberListEntry);
          }
        }
      }
      return returnVal;
    }
    
    public Delegate RemoveDelegate(object eventSource, EventInfo eventInfo,
                                   ulong handlerOwnerId, 
                                   string procedureName, int HandlerID, 
                                   int rncoddIdx)
    {
      Delegate returnVal = null;
      lock(syncLock)
      {
        // Passing true makes the search also null the receiver's entry field, so its later
        // finalizer will not try to remove an entry that is already gone.
        SubscriberListEntry subscriberListEntry = 
          FindSubscriberListEntry(eventSource, eventInfo, handlerOwnerId, procedureName, HandlerID, rncoddIdx, true); if (subscriberListEntry != null)
        {
          returnVal = subscriberListEntry.Delgt;
          // The returned delegate can still be null if it was collected after the search; the
          // entry is unlinked either way.
          _subscriberList.Remove(subscriberListEntry);
        }
      }
      return returnVal;
    }
    
    public Delegate RemoveDelegate(string sourceTypeName, EventInfo eventInfo,
      ulong handlerOwnerId, 
      string procedureName, int HandlerID, 
      int rncoddIdx)
    {
      Delegate returnVal = null;
      lock(syncLock)
      {
        SubscriberListEntry subscriberListEntry = 
          FindSubscriberListEntry(sourceTypeName, eventInfo, handlerOwnerId, procedureName, HandlerID, rncoddIdx); if (subscriberListEntry != null)
        {
          returnVal = subscriberListEntry.Delgt;
          _subscriberList.Remove(subscriberListEntry);
        }
      }
      return returnVal;
    }
    
    
    /// <summary>
    /// Must be called under syncLock because it walks the list. Returns the first entry, newest
    /// first, whose delegate is alive, whose receiver has this event's type, whose source Equals
    /// eventSource, and whose receiver fields handle, method (case-insensitive) and rncoddIdx equal
    /// the given values.
    /// </summary>
    private SubscriberListEntry FindSubscriberListEntry(object eventSource, 
                                      EventInfo eventInfo,
                                      ulong handlerOwnerId, 
                                      string procedureName,
                                      int HandlerID,
                                      int rncoddIdx,
                                      bool isDeleting)
    {
      object targetObject = null;
      Type receiverType = GetReceiverType(eventInfo);
      
      // With no receiver type for this event, no delegate was ever made for it, so nothing can
      // match.
      if (receiverType == null)
      {
        return null;
      }

      ulong handleVal;
      string methodVal;

      SubscriberListEntry returnVal = null;
      foreach(SubscriberListEntry subscriberListEntry in _subscriberList)
      {
        Delegate entryDelegate = subscriberListEntry.Delgt;
        targetObject = (entryDelegate != null) ? entryDelegate.Target : null;

        // Receiver type names are unique per declaring type and event, so an exact type match
        // limits the search to this event.
        if ((targetObject != null) && (receiverType.Equals(targetObject.GetType())))
        {
          if ((subscriberListEntry.EventSource != null) && (subscriberListEntry.EventSource.Equals(eventSource)))
          {
            // The names handle, method and rncoddIdx must stay identical to the fields defined in
            // CreateReceiverType, or these reflective reads throw.
            handleVal = (ulong)receiverType.InvokeMember("handle", 
              BindingFlags.DeclaredOnly|
              BindingFlags.Instance|
              BindingFlags.Public|
              BindingFlags.NonPublic|
              BindingFlags.GetField,
              null,
              targetObject,
              null);
            if (handleVal == handlerOwnerId) 
            {
              methodVal = (string)receiverType.InvokeMember("method", 
                BindingFlags.DeclaredOnly|
                BindingFlags.Instance|
                BindingFlags.Public|
                BindingFlags.NonPublic|
                BindingFlags.GetField,
                null,
                targetObject,
                null);
              if (methodVal.Equals(procedureName, StringComparison.OrdinalIgnoreCase))
              {
                int rncoddIdxVal = (int)receiverType.InvokeMember("rncoddIdx", 
                  BindingFlags.DeclaredOnly|
                  BindingFlags.Instance|
                  BindingFlags.Public|
                  BindingFlags.NonPublic|
                  BindingFlags.GetField,
                  null,
                  targetObject,
                  null);
                if (rncoddIdx == rncoddIdxVal)
                {
                  returnVal = subscriberListEntry;
                  if (!isDeleting)
                  {
                    break;
                  }
                  // Clearing the receiver's entry field keeps the emitted finalizer from removing
                  // this entry a second time.
                  receiverType.InvokeMember("clearSubcriberEntry", 
                    BindingFlags.DeclaredOnly|
                    BindingFlags.Instance|
                    BindingFlags.Public|
                    BindingFlags.NonPublic|
                    BindingFlags.InvokeMethod,
                    null,
                    targetObject,
                    null);
                  break;
                }
              }
            }
          }
        }
      }
      return returnVal;
    }

    /// <summary>
    /// Same search as the overload above, but only among entries without a live EventSource whose
    /// sourceTypeName equals the given name by ordinal comparison; the receiver's entry field is
    /// never touched because these receivers were given null.
    /// </summary>
    private SubscriberListEntry FindSubscriberListEntry(string sourceTypeName, 
                                      EventInfo eventInfo,
                                      ulong handlerOwnerId, 
                                      string procedureName,
                                      int HandlerID,
                                      int rncoddIdx)
    {
      object targetObject = null;
      Type receiverType = GetReceiverType(eventInfo);
      
      if (receiverType == null)
      {
        return null;
      }

      ulong handleVal;
      string methodVal;

      SubscriberListEntry returnVal = null;
      foreach(SubscriberListEntry subscriberListEntry in _subscriberList)
      {
        Delegate entryDelegate = subscriberListEntry.Delgt;
        targetObject = (entryDelegate != null) ? entryDelegate.Target : null;
        
        if ((targetObject != null) && (receiverType.Equals(targetObject.GetType())))
        {
          if ((subscriberListEntry.EventSource == null) && string.Equals(subscriberListEntry.sourceTypeName, sourceTypeName))
          {
          handleVal = (ulong)receiverType.InvokeMember("handle", 
            BindingFlags.DeclaredOnly|
            BindingFlags.Instance|
            BindingFlags.Public|
            BindingFlags.NonPublic|
            BindingFlags.GetField,
            null,
            targetObject,
            null);
          if (handleVal == handlerOwnerId) 
          {
            methodVal = (string)receiverType.InvokeMember("method", 
              BindingFlags.DeclaredOnly|
              BindingFlags.Instance|
              BindingFlags.Public|
              BindingFlags.NonPublic|
              BindingFlags.GetField,
              null,
              targetObject,
              null);
            if (methodVal.Equals(procedureName, StringComparison.OrdinalIgnoreCase))
            {
              int rncoddIdxVal = (int)receiverType.InvokeMember("rncoddIdx", 
                BindingFlags.DeclaredOnly|
                BindingFlags.Instance|
                BindingFlags.Public|
                BindingFlags.NonPublic|
                BindingFlags.GetField,
                null,
                targetObject,
                null);
              if (rncoddIdx == rncoddIdxVal)
              {
                returnVal = subscriberListEntry;
                break;
              }
            }
          }
        }
      }
      }
      return returnVal;
    }

    /// <summary>
    /// Called from the emitted finalizer of receivers, which is why it takes object. Any exception
    /// is swallowed so none escapes a finalizer, and removing an entry that is no longer listed has
    /// no effect.
    /// </summary>
    public void RemoveSubscriberListEntry(object entry)
    {
      try
      {
        if (entry is SubscriberListEntry)
        {
          SubscriberListEntry subscriberListEntry = (SubscriberListEntry)entry;
          lock (syncLock)
          {
            _subscriberList.Remove(subscriberListEntry);
          }
        }
      }
      catch (Exception) 
      {
      }
    }

    /// <summary>
    /// Unlinks every entry whose source is an IAblProxy bound to phh, and also every entry whose
    /// EventSource reads null, which covers both type-name subscriptions and those whose source has
    /// already been collected.
    /// </summary>
    internal void RemoveSubscriberListEntries(ProxyHandleHolder phh)
    {
      System.Collections.Generic.LinkedList<SubscriberListEntry> removeEntryList = 
        new System.Collections.Generic.LinkedList<SubscriberListEntry>();

      lock (this.syncLock)
      {
        foreach(SubscriberListEntry entry in _subscriberList)
        {
          object subscriber = entry.EventSource;
          if (subscriber != null)
          {
            if (subscriber is IAblProxy)
            {
              IAblProxy proxy = (IAblProxy)subscriber;
              if (proxy.PHH == phh)
              {
                removeEntryList.AddLast(entry);
              }
            }
          }
          else  //adding all the ones that were added using the server side
          {
            removeEntryList.AddLast(entry);
          }
        }
        // Removal runs in a second pass because changing a LinkedList while it is being enumerated
        // makes the enumerator throw.
        foreach(SubscriberListEntry entry in removeEntryList)
        {
          _subscriberList.Remove(entry);
        }
      }
    }

    private Type GetReceiverType(EventInfo eventInfo, bool generateFinalize)
    {
      // An already built receiver type of the same name is reused, so generateFinalize only
      // matters on the first request for an event.
      Type returnVal = GetReceiverType(eventInfo);
      
      if (returnVal == null)
      {
        string typeName = GetTypeName(eventInfo);
        returnVal = CreateReceiverType(eventInfo, typeName, generateFinalize);
      }
      return returnVal;
    }

    private Type GetReceiverType(EventInfo eventInfo)
    {
      string typeName = GetTypeName(eventInfo);
      try
      {
        // throwOnError true turns a missing type into a TypeLoadException, which is caught below
        // and reported as null.
        return moduleBuilder.GetType(typeName, true /* throw on error */, false /* ignore case */);
      }
      catch (TypeLoadException)
      {
      }
      return null;
    }

    private string GetTypeName(EventInfo eventInfo)
    {
      // Example: the Click event reflected from System.Windows.Forms.Button gives
      // SystemWindowsFormsButtonClickReceiver. Only the dots of FullName are removed.
      string returnVal = eventInfo.ReflectedType.FullName.Replace(".", "");
      returnVal += eventInfo.Name;
      returnVal += "Receiver";
      return returnVal;
    }


    /// <summary>
    /// Defines nine private fields in the order the constructor stores them, then the event method,
    /// the entry-clearing method and, when asked, the finalizer; CreateType completes the type so
    /// GetReceiverType can find it by name afterwards.
    /// </summary>
    private Type CreateReceiverType(EventInfo eventInfo, string typeName, bool generateFinalize)
    {
      TypeBuilder typeBuilder = CreateTypeBuilder(moduleBuilder, typeName);

      FieldBuilder dispatcherField = typeBuilder.DefineField("dispatcher", typeof(IClrToPro), FieldAttributes.Private);
      FieldBuilder handleField = typeBuilder.DefineField("handle", typeof(ulong), FieldAttributes.Private);
      FieldBuilder methodField = typeBuilder.DefineField("method", typeof(string), FieldAttributes.Private);
      FieldBuilder methodIdField = typeBuilder.DefineField("methodId", typeof (int), FieldAttributes.Private);
      FieldBuilder rncoddIdxField = typeBuilder.DefineField("rncoddIdx", typeof (int), FieldAttributes.Private);
      // Only stored, but holding it in a field keeps the hybrid subscriber reachable for as long
      // as the receiver is.
      FieldBuilder hybridField = typeBuilder.DefineField("hybridSubscriber", typeof(object), FieldAttributes.Private);
      FieldBuilder callBackField = typeBuilder.DefineField("callBackWhenGone", typeof(bool), FieldAttributes.Private);
      FieldBuilder dlgtField = typeBuilder.DefineField("delegateFactory", typeof(DelegateFactory), FieldAttributes.Private);
      // Typed object because it receives either a SubscriberListEntry or null through the
      // constructor's last argument.
      FieldBuilder subscriberEntryField = typeBuilder.DefineField("subscriberListEntry", typeof(object), FieldAttributes.Private);

      EmitConstructor(typeBuilder, dispatcherField, handleField, methodField, methodIdField, rncoddIdxField, hybridField, callBackField, dlgtField, subscriberEntryField);

      EmitOnEventMethod(typeBuilder, dispatcherField, handleField, methodField, methodIdField, rncoddIdxField, eventInfo);

      EmitClearSubcriberMethod(typeBuilder, subscriberEntryField);

      if (generateFinalize)
          EmitFinalizeMethod(typeBuilder, handleField, typeof(object), dispatcherField, callBackField, dlgtField, subscriberEntryField);

      return typeBuilder.CreateType();
    }

    private AssemblyBuilder CreateAssemblyBuilder()
    {
      AssemblyName assemblyName = new AssemblyName();
      assemblyName.Name = "OEEventHandlerAssembly";
      // Run access keeps the assembly in memory only. Each factory builds its own assembly and
      // module, so receiver types are cached per factory.
      return AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
    }

    private ModuleBuilder CreateModuleBuilder(AssemblyBuilder builder)
    {
      return builder.DefineDynamicModule("OEEventHandlerModule", true /* isDebug */);
    }

    private TypeBuilder CreateTypeBuilder(ModuleBuilder builder, string name)
    {
      return builder.DefineType(name, TypeAttributes.Public);
    }

    private void EmitConstructor(TypeBuilder typeBuilder, FieldBuilder dispatcherField, 
      FieldBuilder handleField, FieldBuilder methodField, FieldBuilder methodIdField, 
      FieldBuilder rncoddIdxField, FieldBuilder hybridField, FieldBuilder callBackField,
      FieldBuilder dlgtField, FieldBuilder subscriberEntryField)
    {
      // The order of these types is the contract for Activator.CreateInstance in both
      // CreateDelegate overloads; after the base object constructor runs, argument n is stored
      // into the n-th field below.
      Type[] parameterTypes = new Type[] {typeof(IClrToPro), 
                                         typeof(ulong), typeof(string), 
                                         typeof (int), typeof (int),
                                         typeof(object),
                                         typeof(bool),
                                         typeof(DelegateFactory),
                                         typeof(object)};

      ConstructorBuilder constructorBuilder = 
        typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameterTypes);

      ConstructorInfo superConstructor = typeof(object).GetConstructor(new Type[0]);

      EmitHelper emitHelper = new EmitHelper(constructorBuilder.GetILGenerator());
      emitHelper.LoadThis();
      emitHelper.Call(superConstructor);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(0);
      emitHelper.StoreField(dispatcherField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(1);
      emitHelper.StoreField(handleField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(2);
      emitHelper.StoreField(methodField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(3);
      emitHelper.StoreField(methodIdField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(4);
      emitHelper.StoreField(rncoddIdxField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(5);
      emitHelper.StoreField(hybridField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(6);
      emitHelper.StoreField(callBackField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(7);
      emitHelper.StoreField(dlgtField);

      emitHelper.LoadThis();
      emitHelper.LoadArgument(8);
      emitHelper.StoreField(subscriberEntryField);

      emitHelper.Return();
    }

    private void EmitOnEventMethod(TypeBuilder typeBuilder, 
                                   FieldBuilder dispatcherField, FieldBuilder handleField, 
                                   FieldBuilder methodField,  FieldBuilder methodIdField, 
                                   FieldBuilder rncoddIdxField,
                                   EventInfo eventInfo)
    {
      // The method takes the event delegate's parameter types and returns void, so it binds only
      // to delegate types whose Invoke returns void.
      MethodBuilder methodBuilder = typeBuilder.DefineMethod(GetMethodName(eventInfo), 
        MethodAttributes.Public, typeof(void), GetParameterTypes(eventInfo));

      EmitHelper emitHelper = new EmitHelper(methodBuilder.GetILGenerator());
      emitHelper.LoadThis();
      emitHelper.LoadField(dispatcherField);
      // Forwards the first two event arguments, then the stored handle, procedure name, methodId
      // and rncoddIdx, as the arguments of HandleUIEvent on the dispatcher.
      emitHelper.LoadArgument(0);
      emitHelper.LoadArgument(1);
      emitHelper.LoadThis();
      emitHelper.LoadField(handleField);
      emitHelper.LoadThis();
      emitHelper.LoadField(methodField);
      emitHelper.LoadThis();
      emitHelper.LoadField(methodIdField);
      emitHelper.LoadThis();
      emitHelper.LoadField(rncoddIdxField);
      emitHelper.CallVirtual(typeof(IClrToPro), "HandleUIEvent");
      emitHelper.Return();
    }

    private void EmitClearSubcriberMethod(TypeBuilder typeBuilder, FieldBuilder subscriberEntryField)
    {
      Type[] parameterTypes = null;

      // Null parameter types define a method with no parameters; FindSubscriberListEntry invokes
      // it by this exact name.
      MethodBuilder methodBuilder = typeBuilder.DefineMethod("clearSubcriberEntry", 
                                    MethodAttributes.Public, typeof(void), parameterTypes);

      EmitHelper emitHelper = new EmitHelper(methodBuilder.GetILGenerator());
      emitHelper.LoadThis();
      emitHelper.LoadNull();
      emitHelper.StoreField(subscriberEntryField);
      emitHelper.Return();
    }

    /// <summary>
    /// Generate code equivalent to:
    /// 
    /// protected override void Finalize()
    /// {
    ///   try
    ///   {
    ///     if (this.callBackWhenGone)
    ///       dispatcher.SubscriptionFinalized(this.handle);
    ///     if (this.subscriberListEntry != null)
    ///     {
    ///       this.delegateFactory.RemoveSubscriberListEntry(this.subscriberListEntry);
    ///       this.subscriberListEntry = null;
    ///     }
    ///   }
    ///   finally
    ///   {
    ///     base.Finalize();
    ///   }
    /// }
    /// 
    /// </summary>
    private void EmitFinalizeMethod(TypeBuilder typeBuilder, FieldInfo opaqueIdField, 
     Type parent, FieldInfo dispatcherField, FieldBuilder callBackField, 
     FieldBuilder dlgtField, FieldBuilder subscriberEntryField)
    {
      // Family, Virtual and HideBySig without NewSlot make this an override of object.Finalize,
      // which the runtime calls during finalization.
      MethodBuilder methodBuilder = typeBuilder.DefineMethod("Finalize",
          MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig,
          CallingConventions.Standard, typeof(void), Type.EmptyTypes);

      EmitHelper emitHelper = new EmitHelper(methodBuilder.GetILGenerator());

      Label label1 = emitHelper.DefineLabel();
      Label label2 = emitHelper.DefineLabel();

      emitHelper.BeginExceptionBlock();

      // if this.callBackWhenGone...

      emitHelper.LoadThis();
      emitHelper.LoadField(callBackField);
      emitHelper.BranchIfFalse(label1);
	
      // ...dispatcher.SubscriptionFinalized(this.handle);

      emitHelper.LoadThis();
      emitHelper.LoadField(dispatcherField);
      emitHelper.LoadThis();
      emitHelper.LoadField(opaqueIdField);
      emitHelper.CallVirtual(typeof(IClrToPro), "SubscriptionFinalized");

      emitHelper.MarkLabel(label1);
      // if (this.subscriberListEntry != null) ...

      emitHelper.LoadThis();
      emitHelper.LoadField(subscriberEntryField);
      // brfalse treats a null reference as false, so a null entry field skips the removal.
      emitHelper.BranchIfFalse(label2);
      
      // ...delegateFactory.RemoveSubscriberListEntry(this.subscriberListEntry);
      
      emitHelper.LoadThis();
      emitHelper.LoadField(dlgtField);
      emitHelper.LoadThis();
      emitHelper.LoadField(subscriberEntryField);
      emitHelper.CallVirtual(typeof(DelegateFactory), "RemoveSubscriberListEntry");

      // ...this.subscriberListEntry = null;
      
      emitHelper.LoadThis();
      emitHelper.LoadNull();
      emitHelper.StoreField(subscriberEntryField);
      
      emitHelper.MarkLabel(label2);

      emitHelper.BeginFinallyBlock();

      // Call the parent class' finalizer.

      emitHelper.LoadThis();
      // parent is object here, so this reaches object.Finalize inside the finally block.
      emitHelper.Call(parent.GetMethod("Finalize",
              BindingFlags.Instance | BindingFlags.NonPublic));

      emitHelper.EndExceptionBlock();

      emitHelper.Return();
    }

    private string GetMethodName(EventInfo eventInfo)
    {
      return "On" + eventInfo.Name;
    }

    /// <summary>
    /// Copies the Invoke parameter types in order; for EventHandler that gives object and
    /// EventArgs.
    /// </summary>
    private Type [] GetParameterTypes(EventInfo eventInfo)
    {
      Type eventHandlerType = eventInfo.EventHandlerType;
      MethodInfo methodInfo = eventHandlerType.GetMethod("Invoke");
      ParameterInfo [] parameterInfos = methodInfo.GetParameters();
      
      int nParams = parameterInfos.Length;
      Type [] returnVal = new Type[nParams];

      for (int i = 0; i < nParams; i++)
      {
        returnVal[i] = parameterInfos[i].ParameterType;
      }

      return returnVal;
    }

  }
}
