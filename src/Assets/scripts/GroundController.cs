/*
 * Forwards mouse-up clicks on this object to the UIController, which is found by object name and
 * looked up again on each click until found.
 */
using UnityEngine;

public class GroundController : MonoBehaviour {

    UIController uiController;

    public void OnMouseUp() {
        if(uiController==null) {
            GameObject temp=GameObject.Find("UIController");
            if(temp) {
                uiController=temp.GetComponent<UIController>();
            }
        }
        if(uiController!=null) {
            uiController.onGroundClicked();
        }
    }
}
