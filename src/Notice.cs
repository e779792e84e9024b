/*
 * Shows a message popup with optional confirm and close buttons. Confirm calls the static confirm
 * delegate, if set, and then hides the popup.
 */
using UnityEngine;

public class Notice : MonoBehaviour
{
    public UILabel content;
    public GameObject confirmbtn;
    public GameObject closeBtn;
    public delegate void handleConfirm();
    public static handleConfirm confirm;

    public void Show(string message)
    {
        gameObject.SetActive(true);
        content.text = message;
        // The one-argument form always shows confirm and hides close.
        confirmbtn.SetActive(true);
        closeBtn.SetActive(false);
    }
    public void Show(string message, bool isConfirm, bool isClose)
    {
        gameObject.SetActive(true);
        content.text = message;
        this.confirmbtn.SetActive(isConfirm);
        this.closeBtn.SetActive(isClose);
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Confirm()
    {
        if (confirm != null)
        {
            // The delegate is not cleared here, so the same handler fires on later confirms until
            // its owner removes it.
            confirm();
        }
        Close();
    }

}
