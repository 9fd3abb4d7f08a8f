/*
 * Waits five seconds, then starts the first preset level directly if it was never begun, and
 * otherwise opens the lobby.
 */
using System.Collections;
using UnityEngine;

public class Logo : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(LoadLobby());
    }

    IEnumerator LoadLobby()
    {
        // Uses real time, so a scaled Time.timeScale does not change the delay.
        yield return new WaitForSecondsRealtime(5f);

        if(Profile.preset.levels[0].state == LevelState.NotStarted)
        {
            Profile.currentLevelsList = Profile.preset;
            Profile.currentLevel = Profile.preset.levels[0];
            // The level info has to be loaded before its background color is read on the next
            // line.
            Profile.currentLevelsList.LoadLevelInfo(Profile.currentLevel.id);
            ScenesManager.LoadScene("Level", Profile.currentLevel.info.backgroundColor);
        }
        else
        {
            ScenesManager.LoadScene("Lobby");
        }
    }
}
