using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Progress.ClrBridge {
	/// <summary>Utility to enumerate every type than can be referenced from a given subject type down to the deepest
	/// ancestor type.</summary>
	public class TypeEnumerator : IEnumerator<Type>, IEnumerable<Type> {
		private Type _subject;
		private Type _current;
		private LinkedList<Type> _typestack;
		private ITypeSystem _typesystem;

		/// <summary>Ctor.</summary>
		/// <param name="subject">The subject type to traverse from.</param>
		/// <param name="typesystem">The system to traverse.</param>
		public TypeEnumerator(Type subject, ITypeSystem typesystem) {
			_subject = subject;
			_typesystem = typesystem;
			Reset();
		}

		/// <summary>Current type.</summary>
		public Type Current {
			get {
				return _current;
			}
		}

		object IEnumerator.Current {
			get {
				return _current;
			}
		}

		/// <summary>Move to the next type.</summary>
		/// <returns>Whether there are more types.</returns>
		public bool MoveNext() {
			if (_typestack.Count == 0) {
				return false;
			}

			// Dependencies are pushed in front of the head until the head stops changing. As a
			// result, base types and interfaces are yielded before the types that use them.
			do {
				_current = _typestack.First.Value;
				ScheduleDependencies(_current);
			} while (_current != _typestack.First.Value);

			_current = _typestack.First.Value;
			_typestack.RemoveFirst();
			return true;
		}

		/// <summary>Go back to the start.</summary>
		public void Reset() {
			// Restarts from the subject alone and drops any types still queued.
			_typestack = new LinkedList<Type>();
			Schedule(_subject);
		}

		public void Dispose() { }

		/// <summary>Make it enumerable.</summary>
		/// <returns>An enumerator.</returns>
		public IEnumerator<Type> GetEnumerator() {
			// This returns the same instance, so a second enumeration continues from the current
			// state unless Reset is called.
			return this;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this;
		}

		private void ScheduleDependencies(Type type) {
			foreach (var i in type.GetInterfaces()) {
				Schedule(i);
			}

			Schedule(type.BaseType);
		}

		private void Schedule(Type type) {
			// Don't schedule null types.
			// Something that doesn't have a base type (System.Object) or is an interface returns null.
			if (type == null) {
				return;
			}

			bool quick;
			// Do a full search for the subject type.
			if (type == _subject) {
				quick = false;
			} else {
				// Quickly check if we have the type.
				quick = true;
			}

			// Types the typesystem already contains are never queued, so a subject that is already
			// present yields nothing.
			if (_typesystem.ContainsType(type, quick)) {
				return;
			}

			// Removing first keeps each type queued once. A type queued again moves to the front.
			_typestack.Remove(type);
			_typestack.AddFirst(type);
		}
	}
}
