/*
 * Runs the title screen: the first Space press fades a full-screen black image in over about
 * fadeSpeed seconds and then loads the scene named Game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuScript : MonoBehaviour 
{
    public float fadeSpeed = 3f;

    public Image blackFilter;

    public bool gameStarted = false;
	
	void Update () 
    {
		// gameStarted blocks repeat presses, so only one fade coroutine runs and the Game scene
		// loads once.
		if(Input.GetKeyDown(KeyCode.Space) && gameStarted == false)
        {
            gameStarted = true;
            StartCoroutine(FadeTo(1f, fadeSpeed));
        }
	}

    public IEnumerator FadeTo(float value, float speed)
    {
        float changeSpeed = (value - blackFilter.color.a) / speed;

        while (Mathf.Abs(value - blackFilter.color.a) > 0.01f)
        {
            Color temp = blackFilter.color;
            temp.a = Mathf.MoveTowards(temp.a, value, Mathf.Abs(changeSpeed) * Time.deltaTime);
            blackFilter.color = temp;
            yield return new WaitForEndOfFrame();
        }

        SceneManager.LoadScene("Game");
    }
}
