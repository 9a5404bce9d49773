/*
 * Links saved child objects to a parent by a string id. Each instance adds itself to a static list
 * on Awake and leaves it on destroy. save serializes this object's id and each child's prefab path
 * and transform data with BinaryFormatter. load deserializes through a type-checking binder, finds
 * a listed instance with that id, and instantiates each prefab from Resources under it, so the
 * parent must already have run Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveableUniqueIdentifier : MonoBehaviour {
	public static List<SaveableUniqueIdentifier> listSaveable = new List<SaveableUniqueIdentifier>(10);

	public string id;
	
	/// <summary>
	/// Reset runs when the component is added or reset in the editor, giving a fresh GUID.
	/// </summary>
	void Reset() {
		id = System.Guid.NewGuid().ToString();
	}
	
	void OnDestroy() {
		listSaveable.Remove(this);
	}
	
	void Awake() {
		listSaveable.Add(this);
	}
	
	[System.Serializable]
	struct SaveData{
		public List<BasicPrefab> listPrefabs;
		public string parentGuid;
	}

	// only lets the game's own types (and lists of them) through when reading save data
	sealed class SaveDataBinder : SerializationBinder {
		/// <summary>
		/// An unresolvable or disallowed type throws, which makes Deserialize fail.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName){
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if(type == null){
				throw new SerializationException("Unknown type in save data: " + typeName);
			}
			if(isAllowed(type)){
				return type;
			}
			throw new SerializationException("Type not allowed in save data: " + typeName);
		}

		/// <summary>
		/// Arrays are judged by element type and List&lt;T&gt; by its argument; primitives, string
		/// and any type from this assembly pass, so a List of an assembly type passes while a
		/// Dictionary is refused.
		/// </summary>
		static bool isAllowed(Type type){
			if(type.IsArray){
				return isAllowed(type.GetElementType());
			}
			if(type.IsPrimitive || type == typeof(string) || type.IsEnum && type.Assembly == typeof(SaveableUniqueIdentifier).Assembly){
				return true;
			}
			if(type.Assembly == typeof(SaveableUniqueIdentifier).Assembly){
				return true;
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)){
				return isAllowed(type.GetGenericArguments()[0]);
			}
			return false;
		}
	}

	public byte[] save(){
		SaveData data = new SaveData();

		data.listPrefabs = new List<BasicPrefab>(transform.childCount);
		// Reads the id of the first SaveableUniqueIdentifier on this object.
		data.parentGuid = GetComponent<SaveableUniqueIdentifier>().id;
		print("parent guid "+data.parentGuid);

		for(int i = 0; i < transform.childCount; i++){
			Transform child = transform.GetChild(i);
			// Each child needs an ObjectGlobalInfo to supply its prefab path.
			string path = child.GetComponent<ObjectGlobalInfo>().prefabPath;

			data.listPrefabs.Add(new BasicPrefab(child, path));
		} 

		// save
		BinaryFormatter binForm = new BinaryFormatter(); 
		MemoryStream memStream = new MemoryStream(10000);
		binForm.Serialize(memStream, data);

		return memStream.ToArray();
	}

	public static void load(byte[] data){
		MemoryStream streamBytes = new MemoryStream(data);

		// load
		BinaryFormatter binForm = new BinaryFormatter(); 
		binForm.Binder = new SaveDataBinder();
		SaveData saveData = (SaveData)binForm.Deserialize(streamBytes);

		print("parent guid "+saveData.parentGuid);

		Transform parent = null;
		// find parent
		foreach(SaveableUniqueIdentifier id in SaveableUniqueIdentifier.listSaveable){
			if( id.id ==  saveData.parentGuid){
				// found!
				parent = id.transform;
				break;
			}
		}
		if(parent == null){
			Debug.LogError("No parent found with "+saveData.parentGuid);
			return;
		}

		print("loading "+saveData.listPrefabs.Count+ " items");
		for(int i = 0; i < saveData.listPrefabs.Count; i++){
			TransformData td = saveData.listPrefabs[i].transformData;

			// The path is resolved under Resources; a missing prefab is logged and skipped, not
			// fatal.
			Transform loadedPrefab = Resources.Load<Transform>(saveData.listPrefabs[i].prefabPath);
			if(loadedPrefab == null){
				Debug.LogError("No prefab found at "+saveData.listPrefabs[i].prefabPath);
				continue;
			}
			Transform obj = Instantiate(loadedPrefab);
			// Stripping the suffix keeps loaded names equal to the prefab name.
			obj.name = obj.name.Replace("(Clone)", string.Empty);

			// parent it
			obj.parent = parent;

			// Position and rotation are set in world space, scale locally.
			obj.position = td.pos.toVector3();
			obj.localScale = td.scale.toVector3();
			obj.rotation = td.rot.toQuaternion();
		} 
	}

}
