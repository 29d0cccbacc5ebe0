using System;
using System.Reflection;
using System.IO;
using System.ComponentModel.Design;

namespace Progress.ClrBridge {
	/// <summary>Browser of typesystems</summary>
	public class TypeBrowser {
		private BrowseStore _store;
		private IAssemblyVisitor _visitor;
		private TypeInspector _inspector;
		private ITypeSystem _typeManager;
		/// <value>True if we are currently browsing types.</value>
		private static bool _isBrowsing;

		/// <summary>Ctor.</summary>
		/// <param name="visitor">Type visitor.</param>
		/// <param name="typeManager">Type manager to use for inspect.</param>
		public TypeBrowser(IAssemblyVisitor visitor, ITypeSystem typeManager) {
			_visitor = visitor;
			_typeManager = typeManager;
			_store = new BrowseStore();
			_inspector = new TypeInspector(_typeManager, _store);
		}

		public void Reset() { }

		/// <summary>Get the typestore.</summary>
		/// <returns>The typestore.</returns>
		public ITypeResolutionService GetStore() {
			return _store;
		}

		/// <summary>Load an assembly.</summary>
		/// <param name="name">Assembly name or path.</param>
		public void LoadAssembly(string name) {
			Assembly assembly = null;
			try {
				// An existing file path is loaded by path. Any other string is treated as an
				// assembly name.
				if (File.Exists(name)) {
					assembly = _store.LoadFrom(name);
				} else {
					assembly = _store.Load(name);
				}
			} catch (FileNotFoundException) {
				// Intentionally left empty.
			}

			// A missing file leaves the assembly null, so nothing is visited. Other load
			// exceptions propagate to the caller.
			if (assembly != null) {
				_visitor.VisitAssembly(assembly);
			}
		}

		/// <summary>Set the path to the DLC directory.</summary>
		/// <param name="path">Path to the DLC directory.</param>
		public void SetDLCPath(string path) {
			_store.SetDLCPath(path);
		}

		/// <summary>Set the path to the assemblies directory.</summary>
		/// <param name="path">Path to the assemblies directory.</param>
		public void SetAssembliesPath(string path) {
			_store.SetAssembliesPath(path);
		}

		/// <summary>Go through all the public types and pass them to the visitor.</summary>
		/// <param name="name">An assembly full or partial name.</param>
		public void GetTypes(string name) {
			// The name may be partial. An assembly the store cannot resolve is skipped without
			// error.
			var assembly = _store.GetAssembly(new AssemblyName(name));
			if (assembly == null) {
				return;
			}

			// Assemblies whose full name starts with this prefix are skipped, so none of their
			// types are visited.
			if (assembly.FullName.StartsWith("Microsoft.VisualStudio.EnterpriseTools.TypeSystem")) {
				return;
			}

			// Only exported types are visited. Interfaces go to VisitInterface and every other
			// kind of type goes to VisitClass.
			var types = assembly.GetExportedTypes();
			foreach (Type t in types) {
				if (t.IsInterface) {
					_visitor.VisitInterface(t);
				} else {
					_visitor.VisitClass(t);
				}
			}
		}

		/// <summary>Pass a type to the visitor for browsing.</summary>
		/// <param name="name">Type name.</param>
		public void Inspect(string name) {
			// The flag is static, so every browser instance shares it.
			IsBrowsing = true;
			_inspector.Inspect(name);
			IsBrowsing = false;
		}

		/// <value>The browsing flag.</value>
		public static bool IsBrowsing {
			get {
				return _isBrowsing;
			}

			set {
				_isBrowsing = value;
			}
		}

		/// <summary>Pass a type to the visitor for browsing.</summary>
		/// <param name="type">Type to browse.</param>
		public void Inspect(Type type) {
			IsBrowsing = true;
			_inspector.Inspect(type);
			IsBrowsing = false;
		}

		/// <summary>Pass a constructed type to the visitor for browsing.</summary>
		/// <param name="typeName">Type name.</param>
		/// <param name="genericParameters">Type parameters for constructed generic type.</param>
		/// <param name="isArray">Flag to signify the type is an array.</param>
		public void Inspect(string typeName, Type[] genericParameters, bool isArray) {
			// Passing true makes an unknown name throw instead of returning null. MakeGenericType
			// also throws if the argument count does not match.
			var rawtype = _store.GetType(typeName, true);
			Type constructedType = rawtype.MakeGenericType(genericParameters);
			if (isArray) {
				// The array wraps the constructed type, so List`1 with int becomes List<int>[].
				constructedType = constructedType.MakeArrayType();
			}

			Inspect(constructedType);
		}
	}
}
