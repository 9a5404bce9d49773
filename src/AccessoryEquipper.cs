/*
 * On character prefabs: wears the selected accessory on the child tagged "Accessory_" + slot,
 * throws it off when the character dies and lets the menu swap the accessories' materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccessoryEquipper : MonoBehaviour
{
    /// <summary>
    /// Instances created by equip. unEquipAll destroys them; releaseAllAsRagdoll hands them over to
    /// physics.
    /// </summary>
    private readonly List<Transform> equipped = new List<Transform>();

    public void equip(AccessoryManager.AccessoryInfo currentAccessory, bool animate)
    {
        // One accessory at a time: the previous ones are destroyed first, so a NONE slot or a
        // missing model simply unequips.
        unEquipAll();
        if (currentAccessory.slot == AccessoryManager.AccessorySlot.NONE || currentAccessory.model == null)
            return;
        // Without a child tagged for this slot, nothing is worn.
        Transform attach = GloFu.findChildWithTag(transform, "Accessory_" + currentAccessory.slot);
        if (attach == null)
            return;

        // Placed on the attachment point and parented keeping that pose. Physics and collision are
        // turned off so the item follows the character without pushing it.
        Transform item = Instantiate(currentAccessory.model, attach.position, attach.rotation);
        item.SetParent(attach, true);
        Rigidbody rb = item.GetComponent<Rigidbody>();
        if (rb != null)
            rb.isKinematic = true;
        Collider col = item.GetComponent<Collider>();
        if (col != null)
            col.enabled = false;
        equipped.Add(item);

        if (animate)
        {
            // Starts at zero scale, with the model's own scale as the growth target.
            enlargeObject grow = item.gameObject.AddComponent<enlargeObject>();
            grow.targetScale = item.localScale;
            grow.destroyWhenDone = true;
            item.localScale = Vector3.zero;
        }
    }

    public void unEquipAll()
    {
        for (int i = 0; i < equipped.Count; i++)
        {
            if (equipped[i] != null)
                Destroy(equipped[i].gameObject);
        }
        equipped.Clear();
    }

    // the character died: the accessories fly off as loose physics objects
    public void releaseAllAsRagdoll(float force)
    {
        for (int i = 0; i < equipped.Count; i++)
        {
            Transform item = equipped[i];
            if (item == null)
                continue;
            // Unparented keeping its world pose, then made solid and physical, adding a Rigidbody
            // if missing.
            item.SetParent(null, true);
            Collider col = item.GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = true;
                col.isTrigger = false;
            }
            Rigidbody rb = item.GetComponent<Rigidbody>();
            if (rb == null)
                rb = item.gameObject.AddComponent<Rigidbody>();
            rb.isKinematic = false;
            rb.useGravity = true;
            // Adding up to a random direction biases the throw upward.
            rb.AddForce((GloFu.returnRandomDir() + Vector3.up) * force, ForceMode.Impulse);
            rb.AddTorque(GloFu.returnRandomDir() * force, ForceMode.Impulse);
            Destroy(item.gameObject, 10f);
        }
        // Forgetting the items means a later unEquipAll leaves the thrown ones alone; each removes
        // itself after 10 s.
        equipped.Clear();
    }

    // each accessory renderer gets a copy of template with its own texture; the copies go to outList
    public void setNewMaterialForAllAccessorys(Material template, List<Material> outList)
    {
        for (int i = 0; i < equipped.Count; i++)
        {
            if (equipped[i] == null)
                continue;
            Renderer[] renderers = equipped[i].GetComponentsInChildren<Renderer>();
            for (int r = 0; r < renderers.Length; r++)
            {
                // Each renderer keeps its current texture on a fresh copy of template. outList
                // lets the caller track the copies.
                Texture tex = renderers[r].material.mainTexture;
                Material mat = new Material(template);
                mat.mainTexture = tex;
                renderers[r].material = mat;
                outList.Add(mat);
            }
        }
    }
}
