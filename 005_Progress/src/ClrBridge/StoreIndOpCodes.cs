using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace Progress.ClrBridge {
	/// <summary>Predefined opcodes for the store pointer instruction.</summary>
	public class StoreIndOpCodes {
		private Dictionary<Type, OpCode> _codes;

		/// <summary>Ctor.</summary>
		public StoreIndOpCodes() {
			_codes = new Dictionary<Type, OpCode>();
			// Signed and unsigned types of the same width share an opcode, because the store
			// writes the same bytes either way.
			_codes[typeof(byte)] = OpCodes.Stind_I1;
			_codes[typeof(sbyte)] = OpCodes.Stind_I1;
			_codes[typeof(UInt16)] = OpCodes.Stind_I2;
			_codes[typeof(Int16)] = OpCodes.Stind_I2;
			_codes[typeof(UInt32)] = OpCodes.Stind_I4;
			_codes[typeof(Int32)] = OpCodes.Stind_I4;
			_codes[typeof(UInt64)] = OpCodes.Stind_I8;
			_codes[typeof(Int64)] = OpCodes.Stind_I8;
			_codes[typeof(float)] = OpCodes.Stind_R4;
			_codes[typeof(double)] = OpCodes.Stind_R8;
			// Char is stored as two bytes and Boolean as one.
			_codes[typeof(Char)] = OpCodes.Stind_I2;
			_codes[typeof(Boolean)] = OpCodes.Stind_I1;
		}

		/// <summary>Resolve the opcode for the given type.</summary>
		/// <param name="type">Type to resolve opcode for.</param>
		/// <returns>Opcode for the given type.</returns>
		public OpCode this[Type type] {
			get {
				OpCode code;
				if (!_codes.TryGetValue(type, out code)) {
					// Any type not listed falls back to the object-reference store.
					code = OpCodes.Stind_Ref;
				}

				return code;
			}
		}
	}
}
