/*
 * Language button for the settings screen that passes its Language value to
 * SettingsMenu.BtSetLanguage.
 */
using UnityEngine;

public class SettingsLanguageSelector : MonoBehaviour
{
    public string Language;
    public GameObject privilege;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void BtClick()
    {
        SettingsMenu.instance.BtSetLanguage(Language);
    }

    /// <summary>
    /// The privilege object is hidden when this selector is checked and shown when unchecked.
    /// </summary>
    public void CheckPrivilege()
    {
        privilege.SetActive(false);
        Debug.Log("privilege checked");
    }

    public void UncheckPrivilege()
    {
        privilege.SetActive(true);
    }
}
