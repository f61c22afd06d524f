using UnityEngine;

namespace Assets.BrateVex.Scripts.GUI
{
    public class BaseGUIController : MonoBehaviour {

        /// <summary>
        /// With no argument, the panel on this GameObject is used. GetComponent throws later if
        /// there is none.
        /// </summary>
        public void SendToFront(UIPanel panel = null)
        {
            if (panel == null)
            {
                panel = GetComponent<UIPanel>();
            }

            // This places the panel one above every panel under the PanelController. When there
            // are no panels the highest depth is -10, so the panel gets -9.
            var currentDepth = panel.depth;
            panel.depth = 1 + PanelController.Instance.GetHighestPanelDepth();

            // Base Panel
            var baseDepth = panel.depth;
          
            // Fixing all childrens recursively; they keep their spacing from the panel, as in
            // SendToBack. The lookup also returns the panel itself, which is already placed.
            var childPanels = panel.GetComponentsInChildren<UIPanel>();
            for (var i = 0; i < childPanels.Length; i++)
            {
                if (childPanels[i] != panel)
                    childPanels[i].depth = baseDepth + childPanels[i].depth - currentDepth;
            }
        }

        public void SendToBack(UIPanel panel = null)
        {
            if (panel == null)
            {
                panel = GetComponent<UIPanel>();
            }

            // The old depth is read before it is overwritten, because each child's offset is
            // measured from it.
            var currentDepth = panel.depth;
            panel.depth = -50 + PanelController.Instance.GetLowestPanelDepth();

            // Base Panel
            var newDepth = panel.depth;

            // Fixing all childrens recursively
            var childPanels = panel.GetComponentsInChildren<UIPanel>();
            // Children keep their spacing relative to the old depth. For example, with the panel
            // at 5, a child at 7 and a lowest depth of 0, the new depth is -50 and the child goes
            // to -50 + 2 = -48. The lookup also returns the panel itself, which is already placed.
            for (var i = 0; i < childPanels.Length; i++)
            {
                if (childPanels[i] == panel)
                    continue;
                var depthDifference = childPanels[i].depth - currentDepth;
                childPanels[i].depth = newDepth + depthDifference;
            }
        }
    }
}
