/*
 * A panel that becomes PanelController's current panel when shown; on close it clears that panel
 * and then shows ShowAfterClose, if any, which becomes current in turn.
 */
using UnityEngine;

public class Panel : MonoBehaviour
{
    public Panel ShowAfterClose;

    public void Show()
    {
        gameObject.SetActive(true);
        PanelController.instance.CurrentlyIn = this;
    }

    // The close button.
    public void Close()
    {
        gameObject.SetActive(false);
        PanelController.instance.CurrentlyIn = null;
        if (ShowAfterClose != null)
            ShowAfterClose.Show();
    }
}
