/*
 * When the scene starts, calls Setup on every bundle assigned in the inspector so their panels are
 * laid out.
 */
using UnityEngine;

public class EpisodeSceneTest : MonoBehaviour
{
    public EpisodeBundle[] bundles;

    void Start ()
    {
        bundles.Map(bundle =>
        {
            bundle.Setup();
        });
    }

    void Update ()
    {
        
    }
}
