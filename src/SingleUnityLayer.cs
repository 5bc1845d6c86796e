/// <summary>
/// Single unity layer.
/// This class allows you to use 32 bit integers as a custom selector for unity layers so you can selector multiple unity layers
/// In the inspector without enabling debug mode to show the unity layers component.
/// Intentionally made for placement in any classes/structs/interfaces as an embedded class.
/// </summary>
/// <example>
/// using UnityEngine;
/// using System.Collections;
/// 
/// public class TestLayerMask : MonoBehaviour
/// {
///		//Declearing a private field variable with type [SingleUnityLayer]
///		[SerializeField]
///		private SingleUnityLayer m_TestLayer;
/// }
/// </example>
using UnityEngine;
[System.Serializable]
public class SingleUnityLayer
{
    /// <summary>
    /// Layers the index use private field instead of using layer indexes because
    /// the backenfield clears nonsense value and defaults to 0
    /// and also prevents accidental layer setting that may break the game at the runtime
    /// </summary>
    /// <value>The index of the layer.</value>
    [SerializeField]
    private int m_LayerIndex;
    /// <summary>
    /// Gets the index of the layer.
    /// </summary>
    /// <value>The layer index.</value>
    public int LayerIndex
    {
        get 
        {
            return m_LayerIndex;
        }
    }
    /// <summary>
    /// Set the specified index and only set value when the index is greter than 0 and less than 32.
    /// </summary>
    /// <param name="_layerIndex">Layer index.</param>
    public void Set(int _layerIndex)
    {
        // Only 1 to 31 are stored, and any other value is silently ignored. Layer 0 is therefore
        // reachable only as the field's default or through serialized data.
        if (_layerIndex > 0 && _layerIndex < 32)
        {
            m_LayerIndex = _layerIndex;
        }
    }
    /// <summary>
    /// Gets the mask.
    /// </summary>
    /// <value>The mask.</value>
    public int Mask
    {
        get
        {
            // One bit per layer. Index 5 gives 32, and the default index 0 gives 1.
            return 1 << m_LayerIndex;
        }
    }
}
