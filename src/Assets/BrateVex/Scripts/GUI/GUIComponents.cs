using UnityEngine;

// <summary>
// Base class for GUIComponents. GUIComponents are helper classes and should
// be used within GUIControllers.
// </summary>
namespace Assets.BrateVex.Scripts.GUI
{
    

    /// <summary>
    /// An empty base type; it adds no members to MonoBehaviour.
    /// </summary>
    public abstract class GUIComponents : MonoBehaviour {

    }
}
