/*
 * Converts an entering object of the "from" character type into the "into" type. It spawns the new
 * character at the object's transform, plays a 3-second particle effect offset toward -z, then
 * moves the old object far away and pools or destroys it.
 */
using UnityEngine;

public class Transformer : MonoBehaviour {

    public CharacterInfoAsset transformInToCharacterInfo;
    public CharacterInfoAsset transformFromToCharacterInfo;
    public Transform particleEffect;

    void OnTriggerEnter(Collider collider)
    {
        var objg = collider.transform.GetComponent<ObjectGlobalInfo>();
        if (objg && objg.globalType == transformFromToCharacterInfo.myType)
        {
            Gval.mainController.transform.GetComponent<RandomEventManager>().spawnObject(transformInToCharacterInfo.myType,transformInToCharacterInfo.myPrefab,collider.transform,collider.transform.rotation);
            Transform part = Instantiate(particleEffect, collider.transform.position + new Vector3(0, 0, -2f), Quaternion.identity);
            Destroy(part.gameObject, 3f);
            collider.transform.position = new Vector3(-500, -500, -500);
            var objSrc = collider.transform.GetComponent<ObjectGlobalInfo>();
            objSrc.destroyOrReturnToPool();
        }
    }

    
}
