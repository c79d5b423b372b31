/*
 * Each time its object is enabled, it resets the highlighted menu option's color through
 * MainScreen's menuControl.
 */
using UnityEngine;


public class pnlCallerInitialization : MonoBehaviour
{
    private void OnEnable()
    {
        GameObject.Find("MainScreen").GetComponent<menuControl>().clearOptions();
    }
}
