/*
 * Keeps a designer-filled array of client-side events in a menu-created asset.
 */
using UnityEngine;

[CreateAssetMenu(menuName="XFiles/ClientSideEventCreator")]
public class ClientSideEventCreatorAsset : ScriptableObject
{
    
    /// <summary>
    /// Serializable lets Unity save and show this wrapper's array.
    /// </summary>
    [System.Serializable]
    public class Events
    {
        public ClientSideEventsBase.ClientSideEvent[] events;
    }
    
    public Events events;
}
