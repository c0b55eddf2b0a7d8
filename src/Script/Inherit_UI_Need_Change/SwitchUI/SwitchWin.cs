/*
 * Every two seconds, while this coroutine runs, asks the SwitchWindow singleton, if one exists, to
 * play its arrow button animations.
 */
using System.Collections;
using UnityEngine;

public class SwitchWin : MonoBehaviour
{
    IEnumerator PlayButtonEffect()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);
            if (SingletonWindow<SwitchWindow>.Instance != null)
            {
                SingletonWindow<SwitchWindow>.Instance.PlayButtonEffect();
            }
        }
    }
}
