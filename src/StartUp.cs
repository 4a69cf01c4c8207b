using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartUp : MonoBehaviour
{
    void Awake()
    {
        #if UNITY_STANDALONE_OSX
        StartCoroutine("MacResolutionFix");
        #endif
    }

	// Update is called once per frame
	void Update()
    {
        
    }

    IEnumerator MacResolutionFix()
    {
        // on mac, when bootstrapping with fullscreen mode, we need to toggle out of it to get the window size to behave itself
        if (!Screen.fullScreen)
        {
            // we only need to do this in fullscreen
            yield break;
        }
        Resolution[] resolutions = Screen.resolutions;
        // sometimes the OS will give you a list of resolutions that is missing the current resolution at the end, so we check for that
        if (resolutions.Length > 0 && resolutions[resolutions.Length - 1].width > 2048)
        {
            Screen.fullScreen = false;
            yield return new WaitForEndOfFrame();
            Screen.fullScreen = true;
            yield return new WaitForEndOfFrame();
        }
    }
}
