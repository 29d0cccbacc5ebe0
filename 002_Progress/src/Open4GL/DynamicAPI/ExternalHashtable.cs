using System;
using System.Collections;
using Progress.Java.IO;
using Progress.Common.Extra;

namespace Progress.Open4GL.DynamicAPI
{
// *****************************************************************
// * Description: 
// *   This class is used to pass user set login context entries
// *   in the logincontext message data property. 
// *   Writing and reading the external form is not supported
// *   in .Net.
// ****************************************************************
		

public class ExternalHashtable :  Externalizable
{
	/// <summary> The underlying Hashtable</summary>
	/// 
	[NonSerialized]
	private System.Collections.Hashtable hashtable;
	/// <summary>
	/// Creates a new ExternalHashtable
	/// </summary>
	public ExternalHashtable()
	{
		hashtable = new System.Collections.Hashtable();
	}

	/// <summary>
	/// Collects the key-value pairs; writing them out is not supported.
	/// </summary>
	/// <param name="outStream">
	/// Stream to write out to
	/// </param>
	public void writeExternal(ProBinaryWriter outStream)
	{
		// Build up an array list of the key-value pairs.
		ArrayList entries = new ArrayList();
		System.Collections.IEnumerator keysEnum = hashtable.Keys.GetEnumerator();
		
		while(keysEnum.MoveNext())
		{
			System.Object key = keysEnum.Current;
			System.Object val = hashtable[key];
			Object[] entry = {key, val};
			entries.Add(entry);
		}

		throw new System.Exception("Not Implemented");
	}
	
	/// <summary>
	/// Reading the key-value pairs is not supported.
	/// </summary>
	/// <param name="in_Renamed">
	/// Input stream to read from
	/// </param>
	public void readExternal(ProBinaryReader in_Renamed)
	{
            throw new System.Exception("Not Implemented");
	}
	
	// Delegates all call to the underlying Hashtable's method.
	internal System.Object put(System.Object key, System.Object aValue)
	{
		return SupportClass.PutElement(hashtable, key, aValue);
	}
	
	public  virtual System.Object get(System.Object key)
	{
		// The Hashtable indexer returns null for a missing key, so a missing key and a stored null
		// look the same.
		return hashtable[key];
	}
	
	public  virtual int size()
	{
		return hashtable.Count;
	}
	
	/// <summary>
	/// These enumerators come straight from the Hashtable. Their order is unspecified, and a put or
	/// remove during enumeration invalidates them.
	/// </summary>
	public  virtual System.Collections.IEnumerator keys()
	{
		return hashtable.Keys.GetEnumerator();
	}
	
	public  virtual System.Collections.IEnumerator elements()
	{
		return hashtable.Values.GetEnumerator();
	}
	
	public  virtual System.Object remove(System.Object key)
	{
		// The value is read before removal so it can be returned. A missing key gives null and
		// leaves the table unchanged.
		System.Object val = hashtable[key];
		hashtable.Remove(key);
		return val;
	}
}
}
