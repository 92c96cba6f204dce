/*
 * Lets other code or UnityEvents fire a Button's onClick listeners as if it had been clicked. The
 * Button is fetched on first use and cached.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonExternalInvoker : MonoBehaviour {

    private Button btn;

    public void Invoke(){
        if (btn == null)
            btn = GetComponent<Button> ();
        btn.onClick.Invoke ();
    }
}
