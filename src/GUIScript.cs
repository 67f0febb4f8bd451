/*
 * Drives the in-game overlay, where each GUI event redraws the blood and shield icons from the
 * player's values and a coroutine fades a full-screen black image. Start fades that image out to
 * reveal the scene. FadeTo with showEndScreen set stops the shop through the game controller and
 * fades to black. It then removes every NPC, writes credits with one name per police death counted
 * by the controller, and scrolls them upward. EnableExit unlocks, after five seconds, the Space
 * key that Update uses to load the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIScript : MonoBehaviour
{
    /// <summary>
    /// Source of the blood and shield values that UpdateDrops reads on every GUI event.
    /// </summary>
    public PlayerScript ps;
    /// <summary>
    /// Blood icons tinted from black to white by UpdateDrops; array order sets which share of the
    /// blood each one shows, with index 0 covering the lowest share.
    /// </summary>
    public Image[] bloodDrops;
    /// <summary>
    /// Shield icons switched between shieldDropSprite and emptySprite by UpdateDrops, filled from
    /// index 0 upward.
    /// </summary>
    public Image[] shieldDrops;
    public Sprite emptySprite;
    public Sprite shieldDropSprite;

    /// <summary>
    /// Full-screen image whose alpha is the fade level: 1 hides the scene and 0 shows it; FadeTo
    /// starts each fade from its current alpha.
    /// </summary>
    public Image blackFilter;

    /// <summary>
    /// Upward speed of the credits text in screen units per second, applied once per frame in
    /// FadeTo's scroll loop.
    /// </summary>
    public float creditsSpeed = 1f;
    public Text creditsText;

    public GameObject exitPanel;
    /// <summary>
    /// Set only by EnableExit; while it is false Update ignores Space, which keeps the credits on
    /// screen for at least five seconds.
    /// </summary>
    public bool canExit;

    /// <summary>
    /// Passed to FadeTo as its speed argument, which acts as a duration in seconds rather than a
    /// rate, so larger values fade more slowly.
    /// </summary>
    public float fadeInSpeed = 1f;
    public float fadeOutSpeed = 3f;

    private void Start()
    {
        // Fades the overlay from its current alpha to transparent over about fadeInSpeed seconds
        // when the scene begins.
        StartCoroutine(FadeTo(0f, fadeInSpeed, false));
    }

    /// <summary>
    /// Moves blackFilter's alpha to value at a constant rate fixed at the start, so the fade takes
    /// about speed seconds whatever the distance; with showEndScreen set, the end sequence then
    /// runs inside this same coroutine.
    /// </summary>
    public IEnumerator FadeTo(float value, float speed, bool showEndScreen)
    {
        if (showEndScreen)
        {
            // The shop is stopped through the controller singleton, so GameControllerScript must
            // already have run Awake in this scene.
            GameControllerScript.Get().GetComponent<ShopScript>().ChangeState(ShopScript.ShopState.Stopped);
        }

        // The rate is computed once from the starting alpha: from 1 to 0 with speed 3 it is -1/3,
        // so alpha falls by 1/3 per second for about 3 seconds; the sign is dropped below because
        // MoveTowards picks the direction itself.
        float changeSpeed = (value - blackFilter.color.a) / speed;

        // Stops within 0.01 of the target rather than at equality; a step never passes the target,
        // so a long frame ends the fade instead of overshooting it.
        while (Mathf.Abs(value - blackFilter.color.a) > 0.01f)
        {
            Color temp = blackFilter.color;
            // At 60 frames per second with a rate of 1/3, each step moves the alpha by about
            // 0.0056.
            temp.a = Mathf.MoveTowards(temp.a, value, Mathf.Abs(changeSpeed) * Time.deltaTime);
            blackFilter.color = temp;
            // Each pass waits a frame and uses that frame's Time.deltaTime, so the fade follows
            // real time rather than frame count.
            yield return new WaitForEndOfFrame();
            Debug.Log("Wait");
            Debug.Log(temp.a + " Diff: " + Mathf.Abs(value - blackFilter.color.a));
        }

        if (showEndScreen)
        {
            // The loop can stop up to 0.01 short of the target, so the end screen forces alpha to
            // exactly 1 before the credits appear over it.
            Color temp = blackFilter.color;
            temp.a = 1f;
            blackFilter.color = temp;

            // Only objects tagged NPC at this moment are found; they are destroyed while the
            // screen is fully black.
            GameObject[] allNPC = GameObject.FindGameObjectsWithTag("NPC");

            for (int i = 0; i < allNPC.Length; i++)
            {
                Destroy(allNPC[i]);
            }

            // The credits text is written before scrolling begins, so the loop below moves the
            // finished text.
            UpdateCreditsText();
            // Started as a separate coroutine so the five-second exit delay counts down while this
            // coroutine keeps scrolling.
            StartCoroutine(EnableExit());
            // Scrolls for a fixed number of frames, one step per frame; at 60 frames per second
            // that is about 167 seconds.
            for (int i = 0; i < 10000; i++)
            {
                Vector3 pos = creditsText.rectTransform.position;
                // The step scales with frame time: with creditsSpeed 50 and a 0.02 s frame, the
                // text rises 1 unit.
                pos.y += creditsSpeed * Time.deltaTime;
                creditsText.rectTransform.position = pos;
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Waits five seconds of scaled game time, then sets canExit and shows exitPanel, after which
    /// Update responds to Space.
    /// </summary>
    public IEnumerator EnableExit()
    {
        yield return new WaitForSeconds(5);
        canExit = true;
        exitPanel.SetActive(true);
    }

    void Update()
    {
        // GetKey is true on every frame Space is held, so holding it through the delay loads the
        // menu as soon as canExit turns true.
        if(canExit && Input.GetKey(KeyCode.Space))
        {
            // The scene is loaded by name, so a scene called Menu must be in the build settings.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        }
    }

    void OnGUI()
    {
        // OnGUI can run several times per frame, once per GUI event, so the icons are refreshed at
        // least as often as they are drawn.
        UpdateDrops();
    }

    void UpdateDrops()
    {
        // With n drops, drop i covers the band from i/n to (i+1)/n of a 100-point blood scale.
        for (int i = 0; i < bloodDrops.Length; i++)
        {
            // Brightness ramps per drop over its share of the blood: with 4 drops and blood 60, drop
            // 1 gets (0.6 - 0.25) * 4 = 1.4, clamped by the color to 1, and drop 2 gets 0.4; drops
            // beyond the current blood go negative and read as black.
            float grayscale = (ps.blood / 100f - (float)i / bloodDrops.Length) * bloodDrops.Length;
            bloodDrops[i].color = new Color(grayscale, grayscale, grayscale, 1);
        }
        for (int i = 0; i < shieldDrops.Length; i++)
        {
            // Drop i is full only when shield exceeds i + 0.5: a shield of 2 or 2.4 fills drops 0
            // and 1, while 2.6 fills drops 0 to 2.
            if (ps.shield - 0.5 > i)
            {
                shieldDrops[i].sprite = shieldDropSprite;
            }
            else
            {
                shieldDrops[i].sprite = emptySprite;
            }
        }
    }

    void UpdateCreditsText()
    {
        // The name pool is rebuilt on each call, and drawn names are removed from it, so no name
        // appears twice in one credits roll.
        List<string> deadPolice = new List<string>();
        deadPolice.Add("Officer Larry Baker");
        deadPolice.Add("Detective Gregory Foster");
        deadPolice.Add("Detective Martin Bailey");
        deadPolice.Add("Captain Raymond Watson");
        deadPolice.Add("Captain Jeffrey Carter");
        deadPolice.Add("Detective Randy Barnes");
        deadPolice.Add("Detective Peter Miller");
        deadPolice.Add("Officer Timothy Hughes");
        deadPolice.Add("Officer Joseph White");
        deadPolice.Add("Sergeant Ernest Young");
        deadPolice.Add("Officer Henry Russell");
        deadPolice.Add("Captain Joe Rivera");
        deadPolice.Add("Captain Sean Evans");
        deadPolice.Add("Detective John Jenkins");
        deadPolice.Add("Officer Shawn Rogers");
        deadPolice.Add("Officer James Richardson");
        deadPolice.Add("Captain Patrick Bell");
        deadPolice.Add("Captain Albert Adams");
        deadPolice.Add("Officer Eric Johnson");
        deadPolice.Add("Captain Jonathan Powell");
        deadPolice.Add("Corporal Stephen James");
        deadPolice.Add("Captain Willie Wilson");
        deadPolice.Add("Detective Aaron Perez");
        deadPolice.Add("Officer Fred Sanchez");
        deadPolice.Add("Captain Robert Roberts");
        deadPolice.Add("Detective Chris Green");
        deadPolice.Add("Captain Dennis Reed");
        deadPolice.Add("Sergeant Earl Allen");
        deadPolice.Add("Officer Alan Henderson");
        deadPolice.Add("Detective Charles Diaz");
        deadPolice.Add("Sergeant Roy Collins");
        deadPolice.Add("Detective Roger Cooper");
        deadPolice.Add("Officer Frank Scott");
        deadPolice.Add("Captain Jeremy Edwards");
        deadPolice.Add("Officer Justin Morgan");
        deadPolice.Add("Corporal Edward Jones");
        deadPolice.Add("Captain Ralph Parker");
        deadPolice.Add("Captain Lawrence Kelly");
        deadPolice.Add("Officer Juan Price");
        deadPolice.Add("Officer Phillip Robinson");
        deadPolice.Add("Officer Bruce Stewart");
        deadPolice.Add("Officer Bobby Peterson");
        deadPolice.Add("Detective Keith Nelson");
        deadPolice.Add("Captain Jesse Gray");
        deadPolice.Add("Officer Matthew Ward");
        deadPolice.Add("Officer Arthur Wood");
        deadPolice.Add("Captain Walter Lewis");
        deadPolice.Add("Corporal Douglas Thomas");
        deadPolice.Add("Officer Jimmy Turner");
        deadPolice.Add("Detective Jerry Washington");
        deadPolice.Add("Officer Johnny Taylor");
        deadPolice.Add("Officer Howard Flores");
        deadPolice.Add("Officer Ryan Williams");
        deadPolice.Add("Detective Terry Torres");
        deadPolice.Add("Captain Mark Campbell");
        deadPolice.Add("Officer Thomas Coleman");
        deadPolice.Add("Captain Brian Harris");
        deadPolice.Add("Officer Jose Patterson");
        deadPolice.Add("Corporal Brandon Thompson");
        deadPolice.Add("Officer Billy Long");
        deadPolice.Add("Officer Daniel Martinez");
        deadPolice.Add("Captain Victor Moore");
        deadPolice.Add("Detective Carlos Hernandez");
        deadPolice.Add("Captain Paul Lee");
        deadPolice.Add("Officer Kevin Cox");
        deadPolice.Add("Officer Andrew Martin");
        deadPolice.Add("Officer Craig Perry");
        deadPolice.Add("Captain Carl Hall");
        deadPolice.Add("Officer Steve Murphy");
        deadPolice.Add("Detective Richard Smith");
        deadPolice.Add("Captain Harry Sanders");
        deadPolice.Add("Officer Steven Brooks");
        deadPolice.Add("Captain Gerald Griffin");
        deadPolice.Add("Captain Scott Gonzalez");
        deadPolice.Add("Captain Benjamin Bennett");
        deadPolice.Add("Officer Wayne Wright");
        deadPolice.Add("Corporal Jack Simmons");
        deadPolice.Add("Officer Clarence Walker");
        deadPolice.Add("Detective Eugene Hill");
        deadPolice.Add("Officer Christopher Morris");
        deadPolice.Add("Detective Joshua Bryant");
        deadPolice.Add("Sergeant Anthony Lopez");
        deadPolice.Add("Corporal Nicholas Cook");
        deadPolice.Add("Officer Philip Phillips");
        deadPolice.Add("Officer David Anderson");
        deadPolice.Add("Officer Russell Butler");
        deadPolice.Add("Captain Kenneth Mitchell");
        deadPolice.Add("Officer Michael Garcia");
        deadPolice.Add("Detective Gary Howard");
        deadPolice.Add("Officer William Alexander");
        deadPolice.Add("Officer Jason Ross");
        deadPolice.Add("Officer Samuel Ramirez");
        deadPolice.Add("Officer Adam Rodriguez");
        deadPolice.Add("Corporal Louis Jackson");
        deadPolice.Add("Captain George King");
        deadPolice.Add("Officer Donald Gonzales");
        deadPolice.Add("Captain Ronald Clark");
        deadPolice.Add("Officer Harold Brown");
        deadPolice.Add("Detective Todd Davis");
        deadPolice.Add("Sergeant Steven Russell");
        deadPolice.Add("Officer Jesse Anderson");
        deadPolice.Add("Officer William Ramirez");
        deadPolice.Add("Captain Willie Henderson");
        deadPolice.Add("Detective Billy Evans");
        deadPolice.Add("Detective David Perry");
        deadPolice.Add("Corporal Kenneth Murphy");
        deadPolice.Add("Captain Matthew Walker");
        deadPolice.Add("Officer Martin Young");
        deadPolice.Add("Captain Eugene Turner");
        deadPolice.Add("Officer Larry Powell");
        deadPolice.Add("Captain Jose Edwards");
        deadPolice.Add("Captain Dennis Hernandez");
        deadPolice.Add("Captain Brian Gonzalez");
        deadPolice.Add("Captain Earl Richardson");
        deadPolice.Add("Captain Louis Coleman");
        deadPolice.Add("Corporal Jeffrey Phillips");
        deadPolice.Add("Captain Terry Scott");
        deadPolice.Add("Detective Richard Lewis");
        deadPolice.Add("Sergeant Sean Adams");
        deadPolice.Add("Detective Clarence Hill");
        deadPolice.Add("Detective Nicholas Wilson");
        deadPolice.Add("Captain Ryan Williams");
        deadPolice.Add("Officer Stephen Stewart");
        deadPolice.Add("Officer Walter Thomas");
        deadPolice.Add("Officer Jeremy Peterson");
        deadPolice.Add("Corporal Ronald Cooper");
        deadPolice.Add("Officer Albert Jackson");
        deadPolice.Add("Officer Thomas Davis");
        deadPolice.Add("Officer Joseph Hall");
        deadPolice.Add("Detective Chris Long");
        deadPolice.Add("Corporal Michael Bailey");
        deadPolice.Add("Captain Craig Lee");
        deadPolice.Add("Officer Philip Parker");
        deadPolice.Add("Officer Douglas Washington");
        deadPolice.Add("Captain Samuel Bennett");
        deadPolice.Add("Officer Mark Patterson");
        deadPolice.Add("Officer Justin Green");
        deadPolice.Add("Officer Arthur Robinson");
        deadPolice.Add("Detective James Foster");
        deadPolice.Add("Detective Timothy Bryant");
        deadPolice.Add("Officer Eric James");
        deadPolice.Add("Officer Gregory Allen");
        deadPolice.Add("Captain John Morgan");
        deadPolice.Add("Officer Roy Simmons");
        deadPolice.Add("Captain Jerry Roberts");
        deadPolice.Add("Detective Randy Price");
        deadPolice.Add("Officer Jason Barnes");
        deadPolice.Add("Captain Christopher King");
        deadPolice.Add("Officer Donald Martinez");
        deadPolice.Add("Captain Carlos Rivera");
        deadPolice.Add("Officer Bruce Thompson");
        deadPolice.Add("Officer Frank Cook");
        deadPolice.Add("Captain Gerald Wood");
        deadPolice.Add("Officer Fred Collins");
        deadPolice.Add("Sergeant Johnny Griffin");
        deadPolice.Add("Corporal Jonathan Brooks");
        deadPolice.Add("Captain Keith Clark");
        deadPolice.Add("Officer Peter Rogers");
        deadPolice.Add("Corporal Carl Campbell");
        deadPolice.Add("Officer Scott Rodriguez");
        deadPolice.Add("Captain Harold Gray");
        deadPolice.Add("Officer Bobby Brown");
        deadPolice.Add("Officer Roger Sanders");
        deadPolice.Add("Officer Gary Taylor");
        deadPolice.Add("Officer Brandon Diaz");
        deadPolice.Add("Detective George Torres");
        deadPolice.Add("Officer Joshua Reed");
        deadPolice.Add("Captain Juan Mitchell");
        deadPolice.Add("Officer Charles Bell");
        deadPolice.Add("Officer Wayne Moore");
        deadPolice.Add("Detective Adam Perez");
        deadPolice.Add("Captain Harry Ross");
        deadPolice.Add("Corporal Benjamin Howard");
        deadPolice.Add("Officer Alan Sanchez");
        deadPolice.Add("Detective Ernest Jenkins");
        deadPolice.Add("Detective Paul Gonzales");
        deadPolice.Add("Officer Edward Morris");
        deadPolice.Add("Detective Lawrence White");
        deadPolice.Add("Officer Victor Martin");
        deadPolice.Add("Captain Raymond Johnson");
        deadPolice.Add("Officer Steve Harris");
        deadPolice.Add("Officer Aaron Hughes");
        deadPolice.Add("Detective Kevin Cox");
        deadPolice.Add("Captain Phillip Miller");
        deadPolice.Add("Captain Patrick Alexander");
        deadPolice.Add("Detective Daniel Carter");
        deadPolice.Add("Captain Jimmy Kelly");
        deadPolice.Add("Officer Howard Nelson");
        deadPolice.Add("Captain Russell Jones");
        deadPolice.Add("Officer Jack Wright");
        deadPolice.Add("Captain Andrew Smith");
        deadPolice.Add("Captain Shawn Butler");
        deadPolice.Add("Officer Todd Ward");
        deadPolice.Add("Captain Anthony Watson");
        deadPolice.Add("Officer Robert Flores");
        deadPolice.Add("Captain Henry Baker");
        deadPolice.Add("Captain Joe Lopez");
        deadPolice.Add("Officer Ralph Garcia");

        // Assigns rather than appends, so each call starts the credits text afresh before the
        // memorial part is added.
        creditsText.text = "\n\n\n\nDeveloped by\n\nAlex Doe\nSam Roe\nKim Poe\nLee Moe\n\n For Ludum Dare Game Jam 44";

        // The memorial heading appears only when the controller has counted at least one police
        // death.
        if (GameControllerScript.Get().totalPoliceDeaths > 0)
        {
            creditsText.text += "\n\nIn memory of the " + GameControllerScript.Get().totalPoliceDeaths.ToString() + " policemen who died keeping Ludum City safe.\n\n";
        }

        // Adds one name per police death and stops early once the pool is empty, so the list never
        // grows past the pool size even if the death count does.
        for (int i = 0; i < GameControllerScript.Get().totalPoliceDeaths && deadPolice.Count > 0; i++)
        {
            // Random.Range with integer arguments excludes the upper bound, so index is always a
            // valid position in the shrinking list.
            int index = Random.Range(0, deadPolice.Count);
            creditsText.text += deadPolice[index] + "\n";
            deadPolice.RemoveAt(index);
        }
    }
}
