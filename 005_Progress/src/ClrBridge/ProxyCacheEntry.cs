using System;
using System.Reflection;

namespace Progress.ClrBridge {
	/// <summary>Cache entry for a proxy visitor.</summary>
	internal class ProxyCacheEntry {
		private Type _type;
		private bool _stale;
		private Version _version;

		/// <summary>Ctor.</summary>
		/// <param name="proxytype">Proxy visitor type.</param>
		public ProxyCacheEntry(Type proxytype) {
			_type = proxytype;
			_stale = false;
			// The revision comes from the version of the assembly that defines the proxy type, not
			// from the type itself.
			var assembly = Assembly.GetAssembly(proxytype);
			var assemblyname = assembly.GetName();
			_version = assemblyname.Version;
		}

		/// <summary>Ctor.</summary>
		/// <param name="proxyversion">Proxy visitor version.</param>
		public ProxyCacheEntry(Version proxyversion) {
			// An entry built from a version alone has no proxy type and starts out stale.
			_type = null;
			_stale = true;
			_version = proxyversion;
		}

		/// <summary>Proxy visitor type.</summary>
		public Type ProxyType {
			get {
				return _type;
			}
		}

		/// <summary>Flag to indicate the assembly is out of date.</summary>
		public bool IsStale {
			get {
				return _stale;
			}

			set {
				_stale = value;
			}
		}

		/// <summary>Proxy revision.</summary>
		public int Revision {
			get {
				return _version.Revision;
			}
		}
	}
}
