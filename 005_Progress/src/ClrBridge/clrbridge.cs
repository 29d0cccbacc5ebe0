using System;
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;
using System.Reflection;
using System.Reflection.Emit;

        
namespace Progress.ClrBridge
{
	/// <summary>
	///  Helper methods for emitting ILGenerator instructions.
	/// </summary>
	/// 
	public class EmitHelper
	{
		/// <summary>
		/// The opcode tables are shared by every instance and are only read after construction.
		/// </summary>
		private static readonly IndirectOpCodes _loadop = new IndirectOpCodes();
		private static readonly StoreIndOpCodes _storeop = new StoreIndOpCodes();
		
		private ISymbolDocumentWriter _symbols = null;
		private ILGenerator _generator = null;

		/// <summary>
		///  Initialize the class with a generator.
		/// </summary>
		/// <param name="generator">
		///  The generator to use.
		/// </param>
		/// 
		public EmitHelper(ILGenerator generator, ISymbolDocumentWriter symbol)
		{
			_generator = generator;
			_symbols = symbol;
		}
		
		/// <summary>
		///  Initialize the class with a generator.
		/// </summary>
		/// <param name="generator">
		///  The generator to use.
		/// </param>
		/// 
		public EmitHelper(ILGenerator generator) : this(generator, null)
		{
		}
		
		/// <summary>
		/// Wrap a stack value in an object
		/// </summary>
		/// <param name="type">
		///  The type
		/// </param>
		/// 
		public void Box(Type type)
		{
			_generator.Emit(OpCodes.Box, type);
		}

		/// <summary>
		///  Call a constructor.
		/// </summary>
		/// <param name="constructor">
		///  The constructor info.
		/// </param>
		/// 
		public void Call(ConstructorInfo constructor)
		{
			_generator.Emit(OpCodes.Call, constructor);
		}

		/// <summary>
		///  Call a method.
		/// </summary>
		/// <param name="method">
		///  The method info.
		/// </param>
		/// 
		public void Call(MethodInfo method)
		{
			// A plain call does no null check on the instance and ignores overrides; use
			// CallVirtual for virtual dispatch.
			_generator.Emit(OpCodes.Call, method);
		}

		/// <summary>
		///  Call a method virtually.
		/// </summary>
		/// <param name="method">
		///  The method info.
		/// </param>
		/// 
		public void CallVirtual(MethodInfo method)
		{
			_generator.Emit(OpCodes.Callvirt, method);
		}
		
		/// <summary>
		///  Call a method virtually.
		/// </summary>
		/// <param name="type">
		///  The type.
		/// </param>
		/// <param name="method">
		///  The method name.
		/// </param>
		/// 
		public void CallVirtual(Type type, string method)
		{
			// Type.GetMethod by name throws when the name is overloaded and returns null when no
			// public method matches.
			CallVirtual(type.GetMethod(method));
		}

		/// <summary>
		///  Cast a value to a specific type.
		/// </summary>
		/// <param name="type">
		///  The type to cast to.
		/// </param>
		/// 
		public void Cast(Type type)
		{
			_generator.Emit(OpCodes.Castclass, type);
		}
		
		/// <summary>
		///  Load a parameter.
		/// </summary>
		/// <param name="index">
		///  The index into the parameters.
		/// </param>
		/// 
		public void LoadArgument(int index)
		{
			switch (index)
			{
				case 0:
					_generator.Emit(OpCodes.Ldarg_1);
					break;
				case 1:
					_generator.Emit(OpCodes.Ldarg_2);
					break;
				case 2:
					_generator.Emit(OpCodes.Ldarg_3);
					break;
				default:
					// Argument 0 is the instance pointer, so every index is shifted up by one; the
					// short form takes a byte, and index below 255 keeps index + 1 at most 255.
					// For example, index 3 emits ldarg.s 4.
					if (index < 255)
						_generator.Emit(OpCodes.Ldarg_S, (byte)(index + 1));
					else
						_generator.Emit(OpCodes.Ldarg, (short)(index + 1));
					break;
			}
		}

		/// <summary>
		///  Load the value of a field.
		/// </summary>
		/// <param name="field">
		///  The field info.
		/// </param>
		/// 
		public void LoadField(FieldInfo field)
		{
			_generator.Emit(OpCodes.Ldfld, field);
		}

		/// <summary>
		///  Load the value of a static field.
		/// </summary>
		/// <param name="field">
		///  The field info.
		/// </param>
		/// 
		public void LoadStaticField(FieldInfo field)
		{
			_generator.Emit(OpCodes.Ldsfld, field);
		}
		
		/// <summary>
		///  Load an integer (32-bit).
		/// </summary>
		/// <param name="value">
		///  The value to load
		/// </param>
		/// 
		public void LoadInteger(int value)
		{
			switch (value)
			{
				case 0:
					_generator.Emit(OpCodes.Ldc_I4_0);
					break;
				case 1:
					_generator.Emit(OpCodes.Ldc_I4_1);
					break;
				case 2:
					_generator.Emit(OpCodes.Ldc_I4_2);
					break;
				case 3:
					_generator.Emit(OpCodes.Ldc_I4_3);
					break;
				case 4:
					_generator.Emit(OpCodes.Ldc_I4_4);
					break;
				case 5:
					_generator.Emit(OpCodes.Ldc_I4_5);
					break;
				case 6:
					_generator.Emit(OpCodes.Ldc_I4_6);
					break;
				case 7:
					_generator.Emit(OpCodes.Ldc_I4_7);
					break;
				case 8:
					_generator.Emit(OpCodes.Ldc_I4_8);
					break;
				default:
					// Values outside 0..8 that still fit a signed byte use the two-byte short
					// form; for example, 100 emits ldc.i4.s 100, while 1000 falls through to the
					// full four-byte ldc.i4.
					if (value >= -128 && value <= 127)
						_generator.Emit(OpCodes.Ldc_I4_S, (sbyte)value);
					else
						_generator.Emit(OpCodes.Ldc_I4, value);
					break;
			}
		}
		
		/// <summary>
		///  Load an long (64-bit).
		/// </summary>
		/// <param name="value">
		///  The value to load
		/// </param>
		/// 
		public void LoadLong(long value)
		{
			_generator.Emit(OpCodes.Ldc_I8, value);
		}

		/// <summary>
		///  Load a local variable.
		/// </summary>
		/// <param name="index">
		///  The index of the local
		/// </param>
		/// 
		public void LoadLocal(int index)
		{
			switch (index)
			{
				case 0:
					_generator.Emit(OpCodes.Ldloc_0);
					break;
				case 1:
					_generator.Emit(OpCodes.Ldloc_1);
					break;
				case 2:
					_generator.Emit(OpCodes.Ldloc_2);
					break;
				case 3:
					_generator.Emit(OpCodes.Ldloc_3);
					break;
				default:
					// Locals are not shifted like arguments, so the byte form covers indexes up to
					// 255 inclusive.
					if (index <= 255)
						_generator.Emit(OpCodes.Ldloc_S, (byte)index);
					else
						_generator.Emit(OpCodes.Ldloc, (short)index);
					break;
			}
		}

		/// <summary>
		///  Load a local variable.
		/// </summary>
		/// <param name="localvar">
		///  The local builder.
		/// </param>
		/// 
		public void LoadLocal(LocalBuilder localvar)
		{
			_generator.Emit(OpCodes.Ldloc, localvar);
		}

		/// <summary>
		///  Load an object of a specific type.
		/// </summary>
		/// <param name="type">
		///  The expected type of the object.
		/// </param>
		/// 
		public void LoadObject(Type type)
		{
			_generator.Emit(OpCodes.Ldobj, type);
		}

		/// <summary>
		///  Store an object of a specific type.
		/// </summary>
		/// <param name="type">
		///  The expected type of the object.
		/// </param>
		/// 
		public void StoreObject(Type type)
		{
			_generator.Emit(OpCodes.Stobj, type);
		}
		
		/// <summary>
		///  Load a runtime type.
		/// </summary>
		/// <param name="type">
		///  The expected type of the object.
		/// </param>
		/// 
		public void LoadType(Type type)
		{
			// ldtoken pushes a runtime handle, and GetTypeFromHandle turns it into a System.Type
			// object.
			_generator.Emit(OpCodes.Ldtoken, type);
			_generator.EmitCall(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle"), null);
		}
		
		/// <summary>
		///  Load a string.
		/// </summary>
		/// <param name="s">
		///  The string to load
		/// </param>
		/// 
		public void LoadString(string s)
		{
			_generator.Emit(OpCodes.Ldstr, s);
		}

		/// <summary>
		///  Load this.
		/// </summary>
		/// 
		public void LoadThis()
		{
			_generator.Emit(OpCodes.Ldarg_0);
		}

		/// <summary>
		///  Pop the stack stop value.
		/// </summary>
		/// 
		public void Pop()
		{
			_generator.Emit(OpCodes.Pop);
		}

		/// <summary>
		///	Unbox a stack value as an object.
		/// </summary>
		/// <param name="type">
		///  The type of the object.
		/// </param>
		/// 
		public void UnboxAny(Type type)
		{
			_generator.Emit(OpCodes.Unbox_Any, type);
		}
		
		/// <summary>
		///	Unbox a stack value as an object.
		/// </summary>
		/// <param name="type">
		///  The type of the object.
		/// </param>
		/// 
		public void Unbox(Type type)
		{
			_generator.Emit(OpCodes.Unbox, type);
			// Unbox leaves a pointer to the boxed data on the stack, so a load through that
			// pointer is needed to get the value itself; primitives use the typed ldind opcode and
			// other value types use ldobj.
			if (type.IsPrimitive)
			{
				if (type.IsEnum)
					LoadIndirect(Enum.GetUnderlyingType(type));
				else
					LoadIndirect(type);
			}
			else
				LoadObject(type);
		}

		/// <summary>
		///  Store the value to a specific local.
		/// </summary>
		/// <param name="index">
		///  The index if the local.
		/// </param>
		///  
		public void StoreLocal(int index)
		{
			switch (index)
			{
				case 0:
					_generator.Emit(OpCodes.Stloc_0);
					break;
				case 1:
					_generator.Emit(OpCodes.Stloc_1);
					break;
				case 2:
					_generator.Emit(OpCodes.Stloc_2);
					break;
				case 3:
					_generator.Emit(OpCodes.Stloc_3);
					break;
				default:
					if (index <= 255)
						_generator.Emit(OpCodes.Stloc_S, (byte)index);
					else
						_generator.Emit(OpCodes.Stloc, (short)index);
					break;
			}
		}

		/// <summary>
		///  Store the value to a specific local.
		/// </summary>
		/// <param name="localvar">
		///  The local builder.
		/// </param>
		///  
		public void StoreLocal(LocalBuilder localvar)
		{
			_generator.Emit(OpCodes.Stloc, localvar);
		}

		/// <summary>
		///  Declare a local variable.
		/// </summary>
		/// <param name="type">
		///  The type of the local.
		/// </param>
		/// <returns>
		///  local builder.
		/// </returns>
		/// 
		public LocalBuilder DeclareLocal(Type type)
		{
			return _generator.DeclareLocal(type);
		}
		
		/// <summary>
		///  Create a new array.
		/// </summary>
		/// <param name="type">
		///  The element type of the array.
		/// </param>
		/// <param name="length">
		///  The length of the array.
		/// </param>
		/// 
		public void NewArray(Type type, int length)
		{
			// The length is pushed first because newarr takes it from the stack; for example,
			// NewArray(typeof(object), 3) emits ldc.i4.3 then newarr.
			LoadInteger(length);
			_generator.Emit(OpCodes.Newarr, type);
		}
		
		/// <summary>
		///  Create a local parameter array.
		/// </summary>
		/// <param name="parmtype">
		///  The type of the paramter
		/// </param>
		/// <param name="index">
		///  The index of the parameter.
		/// </param>
		/// 
		public void ArrayParameter(Type parmtype, int index)
		{
			// The stack must already hold the object[] array, because stelem.ref consumes array,
			// index and value in that order.
			LoadInteger(index);
			LoadArgument(index);
			// A by-ref parameter arrives as a pointer, so the value is read through it first;
			// value types are then boxed so the array receives an object reference.
			if (parmtype.IsByRef)
			{
				var t = parmtype.GetElementType();
				if (t.IsValueType)
				{
					if (t.IsPrimitive)
						LoadIndirect(t);
					else
						LoadObject(t);
					Box(t);
				}
				else
					LoadIndirect();
			}
			// A by-ref type is never a value type itself, so a by-ref value type is boxed only
			// once, inside the branch above.
			if (parmtype.IsValueType)
				Box(parmtype);
			_generator.Emit(OpCodes.Stelem_Ref);
		}

		/// <summary>
		///  Set the type of a parameter.
		/// </summary>
		/// <param name="ptype">
		///  The data type of the value.
		/// </param>
		/// <param name="index">
		///  The index of the parameter.
		/// </param>
		/// 
		public void ArrayType(Type ptype, int index)
		{
			// The array of types must already be on the stack; for a by-ref parameter the element
			// type is stored, not the by-ref type.
			LoadInteger(index);
			if (ptype.IsByRef)
				LoadType(ptype.GetElementType());
			else
				LoadType(ptype);
			_generator.Emit(OpCodes.Stelem_Ref);
		}
		
		/// <summary>
		///  Add an integer to the parameter array.
		/// </summary>
		/// <param name="value">
		///  The value to add.
		/// </param>
		/// <param name="index">
		///  The index of the parameter.
		/// </param>
		/// 
		public void ArrayParameter(int value, int index)
		{
			LoadInteger(index);
			LoadInteger(value);
			// stelem.i4 needs an int[] array on the stack below the index and value, not an
			// object[].
			_generator.Emit(OpCodes.Stelem_I4);
		}
		
		/// <summary>
		///  Add an integer to the parameter array.
		/// </summary>
		/// <param name="value">
		///  The value to add.
		/// </param>
		/// <param name="index">
		///  The index of the parameter.
		/// </param>
		/// 
		public void ArrayParameter(long value, int index)
		{
			LoadInteger(index);
			LoadLong(value);
			// stelem.i8 needs a long[] array on the stack below the index and value.
			_generator.Emit(OpCodes.Stelem_I8);
		}
		
		/// <summary>
		///  Load an element from the stack.
		/// </summary>
		/// <param name="index">
		///  The index of the element to load.
		/// </param>
		///  
		public void LoadElement(int index)
		{
			LoadInteger(index);
			// The array must already be on the stack; the element comes back as an object
			// reference.
			_generator.Emit(OpCodes.Ldelem_Ref);
		}
		
		/// <summary>
		///  Load indirect based on type.
		/// </summary>
		/// <param name="type">
		///  The data type.
		/// </param>
		/// 
		public void LoadIndirect(Type type)
		{
			_generator.Emit(_loadop[type]);
		}

		/// <summary>
		///  Load indirect reference.
		/// </summary>
		/// 
		public void LoadIndirect()
		{
			_generator.Emit(OpCodes.Ldind_Ref);
		}
		
		/// <summary>
		///  Store the value of a field.
		/// </summary>
		/// <param name="field">
		///  The field info.
		/// </param>
		/// 
		public void StoreField(FieldInfo field)
		{
			_generator.Emit(OpCodes.Stfld, field);
		}
		
		/// <summary>
		///  Store indirect based on type.
		/// </summary>
		/// <param name="type">
		///  The data type.
		/// </param>
		/// 
		public void StoreIndirect(Type type)
		{
			// The stack must hold the target address and then the value; reference types are
			// stored with stind.ref regardless of their exact type.
			if (type.IsValueType)
			{
				if (type.IsPrimitive)
					_generator.Emit(_storeop[type]);
				else
					StoreObject(type);
			}
			else
				_generator.Emit(OpCodes.Stind_Ref);
		}
		
		/// <summary>
		///  Return from a method.
		/// </summary>
		/// 
		public void Return()
		{
			_generator.Emit(OpCodes.Ret);
		}

		/// <summary>
		///  Return from a method.
		/// </summary>
		/// 
		public void Return(Type type)
		{
			// Expects an object on the stack; for void it is discarded, value types are unboxed to
			// the declared type, and references are cast so that ret gets a matching type.
			if (type == typeof(void))
				Pop();
			else if (type.IsValueType)
				Unbox(type);
			else
				Cast(type);
			Return();
		}

		/// <summary>
		///  Begin a scope.
		/// </summary>
		/// 
		public void BeginScope()
		{
			_generator.BeginScope();
		}
		
		
		/// <summary>
		///  End a scope.
		/// </summary>
		/// 
		public void EndScope()
		{
			_generator.EndScope();
		}
		
		/// <summary>
		///  Begin an exception block.
		/// </summary>
		///
		public void BeginExceptionBlock()
		{
			_generator.BeginExceptionBlock();
		}

		/// <summary>
		///  Begin an finally block.
		/// </summary>
		///
		public void BeginFinallyBlock()
		{
			_generator.BeginFinallyBlock();
		}

		/// <summary>
		///  End an exception block.
		/// </summary>
		///
		public void EndExceptionBlock()
		{
			_generator.EndExceptionBlock();
		}

		/// <summary>
		///  Mark a sequence point.
		/// </summary>
		///
		public void MarkSequencePoint(int line)
		{
		    // Without a symbol writer no debug info is emitted; columns 0 to 100 span the marked
		    // line.
		    if (_symbols != null)
		        _generator.MarkSequencePoint(_symbols, line, 0, line, 100);
		}

		/// <summary>
		///  Show a message box.
		/// </summary>
		/// <param name="message">
		///  The message.
		/// </param>
		///  
		public void ShowMessageBox(string message)
		{
			var m1 = typeof(System.Windows.Forms.MessageBox).GetMethod("Show", new Type[] { typeof(string) });
			LoadString(message);
			Call(m1);
			// MessageBox.Show returns a DialogResult, which is popped to keep the stack balanced.
			Pop();
		}
		
		/// <summary>
		///  Load a Boolean.
		/// </summary>
		/// <param name="b">
		///  The boolean.
		/// </param>
		///  
		public void LoadBoolean(bool b)
		{
			// IL has no separate boolean constant; true and false are pushed as int32 1 and 0.
			_generator.Emit(b ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
		}

		/// <summary>
		///  Define a label
		/// </summary>
		///  
		public Label DefineLabel()
		{
			return _generator.DefineLabel();
		}

		/// <summary>
		///  Mark a label
		/// </summary>
		/// <param name="l">
		///  The label.
		/// </param>
		///  
		public void MarkLabel(Label l)
		{
			_generator.MarkLabel(l);
		}
		
		/// <summary>
		///  Short branch if true.
		/// </summary>
		/// <param name="l">
		///  The label.
		/// </param>
		///  
		public void BranchIfTrue(Label l)
		{
			// The short form encodes a signed byte offset, so the label must lie within -128..127
			// bytes of the next instruction.
			_generator.Emit(OpCodes.Brtrue_S, l);
		}
		
		/// <summary>
		///  Short branch if false.
		/// </summary>
		/// <param name="l">
		///  The label.
		/// </param>
		///  
		public void BranchIfFalse(Label l)
		{
			// Same signed byte offset limit as BranchIfTrue.
			_generator.Emit(OpCodes.Brfalse_S, l);
		}

		/// <summary>
		///  Load null.
		/// </summary>
		///  
		public void LoadNull()
		{
			_generator.Emit(OpCodes.Ldnull);
		}
		
		/// <summary>
		///  Compare equality.
		/// </summary>
		///  
		public void CompareEqual()
		{
			// Pushes int32 1 when the two top values are equal, else 0.
			_generator.Emit(OpCodes.Ceq);
		}

		/// <summary>
		///  New object.
		/// </summary>
		/// 
		public void NewObject(ConstructorInfo constructor)
		{
			_generator.Emit(OpCodes.Newobj, constructor);
		}

		/// <summary>
		///  Throw exception.
		/// </summary>
		/// 
		public void Throw()
		{
			_generator.Emit(OpCodes.Throw);
		}
	}

	/// <summary>
	///  Utility class to get the opcode by type to load via pointer.
	/// </summary>
	/// 
	public class IndirectOpCodes
	{
        private Dictionary<Type, OpCode> _codes;
        
        public IndirectOpCodes()
        {
            _codes = new Dictionary<Type, OpCode>();
            _codes[typeof(byte)] = OpCodes.Ldind_U1;
            _codes[typeof(sbyte)] = OpCodes.Ldind_I1;
            _codes[typeof(ushort)] = OpCodes.Ldind_U2;
            _codes[typeof(short)] = OpCodes.Ldind_I2;
            _codes[typeof(uint)] = OpCodes.Ldind_U4;
            _codes[typeof(int)] = OpCodes.Ldind_I4;
            // IL has no unsigned eight-byte load, so ulong shares ldind.i8 with long; the bits are
            // the same.
            _codes[typeof(ulong)] = OpCodes.Ldind_I8;
            _codes[typeof(long)] = OpCodes.Ldind_I8;
            _codes[typeof(float)] = OpCodes.Ldind_R4;
            _codes[typeof(double)] = OpCodes.Ldind_R8;
            _codes[typeof(char)] = OpCodes.Ldind_U2;
            // bool is one byte wide, so it loads as a single byte.
            _codes[typeof(bool)] = OpCodes.Ldind_I1;
        }
        
		public OpCode this[Type type]
		{
            get
            {
            	OpCode op;
            	// Any type not listed here, such as a reference type or an unlisted value type,
            	// falls back to ldind.ref.
            	if (!_codes.TryGetValue(type, out op))
            		op = OpCodes.Ldind_Ref;
            	return op;
            }
        }
	}
}
