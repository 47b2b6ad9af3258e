using UnityEngine;

public class SettingsChecker : MonoBehaviour
{

    public GameObject privilege;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CheckPrivilege()
    {
        privilege.SetActive(true);
    }

    public void UncheckPrivilege()
    {
        privilege.SetActive(false);
    }
}
