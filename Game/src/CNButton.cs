/*
 * Shows a "new" badge once UTC time passes CNAvailableTime, as long as shownCN is unset and
 * latestChanges is hidden. OnClick hides the badge, records shownCN, writes the settings and opens
 * the corporate name screen.
 */
using UnityEngine;

public class CNButton : MonoBehaviour {

    public MainMenu mainMenu;
    public GameObject newBadge;
    public GameObject latestChanges;

    void Update(){
        if (!GameSettings.shownCN && !latestChanges.gameObject.activeSelf && !newBadge.gameObject.activeSelf && System.DateTime.UtcNow > CNAvailableTime)
            newBadge.SetActive (true);
    }

    public void OnClick(){
        if (newBadge.activeSelf) {
            newBadge.SetActive (false);
            GameSettings.shownCN = true;
            GameSettings.Write ();
        }
        mainMenu.ShowCorporateName (true);
    }

    static System.DateTime CNAvailableTime = new System.DateTime(2016, 11, 3, 18, 30, 00, System.DateTimeKind.Utc);
}
