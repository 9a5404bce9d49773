/*
 * Holds a versioned, Serializable list of string key/value pairs and finds an entry by key with a
 * linear scan.
 */
using System.Collections.Generic;


using UnityEngine;
using System;

using System.Security.Cryptography;
using System.Net.Mail;

using System.Net.Sockets;

using GNET;

using Network;

[Serializable]
public class JSONDict {


	[Serializable]
	public class JSONKeyValue
	{
		public JSONKeyValue(string key, string value)
		{
			this.key = key;
			this.value = value;
		}
		public override string ToString ()
		{
			return key+"="+value;
		}
		
		
		public string key;
		public string value;
	}
	
	public int version;
	
	public List<JSONKeyValue> list;
	
	
	/// <summary>
	/// Returns the first entry whose key equals the argument, or null when none matches.
	/// </summary>
	public JSONKeyValue find(string key)
	{
		int count = list.Count;
		for(int k=0;k<count;++k)
		{
			if(list[k].key == key)
			{
				return list[k];
			}
		}
		return null;
	
	}
	
	public void debug()
	{
	}
}
