/*
 * Contract letting a text component expose its shared material, rebuild for a canvas update step
 * and report its instance ID.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TMPro
{
    /// <summary>
    /// Interface to expose properties common to text elements.
    /// </summary>
    public interface ITextElement
    {
        Material sharedMaterial { get; }

        void Rebuild(CanvasUpdate update);

        int GetInstanceID();
    }
}
