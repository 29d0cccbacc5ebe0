using System;
using System.Reflection;
using System.Security.Policy;

namespace Progress.ClrBridge
{
  /// <summary>
  /// A MarshalByRefObject so it can run in another AppDomain. Only a path string crosses back from
  /// LoadAssembly.
  /// </summary>
  public sealed class DeployLoader : MarshalByRefObject
  {
    public string LoadAssembly( string fullname )
    {
      try
      {
        // Any load failure gives null, not an exception.
        Assembly asm = Assembly.Load( fullname );

        return asm.Location;
      } 
      catch(Exception)
      {
      }

      return null;
    }

    public AppDomain GetDomain()
    {
      return AppDomain.CurrentDomain;
    }

    // Normally this MarshalByRefObject will timeout after 5 minutes of inactivity.
    // Returning null will cause the lifetime service to live forever.  Since we
    // will be manually shutting the instance down when the appdomain is done with,
    // this seems safe.
    public override object InitializeLifetimeService()
    {
      return null;
    }
  }
}
