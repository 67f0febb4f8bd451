using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: loads the Menu, then reads lines of keys from standard input, `KEY... [N]` to hold
/// those keys for N frames (1 when left out) or `wait N` to hold none, and prints a status line
/// after each.
/// </summary>
public static class Program
{
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Engine.LoadScene("Menu");
        GUIScript creditsShown = null;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            int frames = 1;
            if (words.Count > 0 && int.TryParse(words[words.Count - 1], out int count))
            {
                frames = count;
                words.RemoveAt(words.Count - 1);
            }
            List<KeyCode> keys = new List<KeyCode>();
            foreach (string word in words)
            {
                if (Enum.TryParse(word, true, out KeyCode key))
                {
                    keys.Add(key);
                }
                else if (!word.Equals("wait", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("unknown key: " + word);
                }
            }

            Input.SetKeys(keys);
            for (int i = 0; i < frames; i++)
            {
                Engine.RunFrame();
                GUIScript gui = Object.FindObjectsOfType<GUIScript>().FirstOrDefault();
                if (gui != null && gui != creditsShown && gui.exitPanel.activeSelf)
                {
                    creditsShown = gui;
                    Console.WriteLine("[credits]" + gui.creditsText.text);
                }
            }
            Console.WriteLine(Status());
        }
    }

    private static string Status()
    {
        string status = "frame " + Time.frameCount + " " + Engine.sceneName;
        MenuScript menu = Object.FindObjectsOfType<MenuScript>().FirstOrDefault();
        if (menu != null)
        {
            return status + " | filter " + menu.blackFilter.color.a.ToString("F2");
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            return status;
        }

        PlayerScript ps = player.GetComponent<PlayerScript>();
        GameObject controller = GameControllerScript.Get().gameObject;
        GUIScript gui = controller.GetComponent<GUIScript>();
        ShopScript shop = controller.GetComponent<ShopScript>();
        Sprite sprite = player.GetComponentInChildren<SpriteRenderer>().sprite;
        status += " | player " + player.transform.position + " blood " + ps.blood.ToString("F1") + " shield " + ps.shield
            + " " + ps.currentState + " sprite " + (sprite == null ? "none" : sprite.name);

        if (ps.currentTarget != null)
        {
            Color tint = ps.currentTarget.GetComponentInChildren<SpriteRenderer>().color;
            status += " | target " + ps.currentTarget.name + " at " + ps.currentTarget.transform.position
                + " tint " + tint.r.ToString("F2") + "," + tint.g.ToString("F2") + "," + tint.b.ToString("F2")
                + " blood " + ps.currentTarget.GetComponent<NPCScript>().blood.ToString("F1");
        }
        else
        {
            status += " | target none";
        }

        NPCScript[] npcs = Object.FindObjectsOfType<NPCScript>();
        status += " | total " + ps.totalBlood.text
            + " | heartbeat " + controller.GetComponent<SoundManager>().heartbeat.volume.ToString("F2")
            + " | drops " + string.Join("/", gui.bloodDrops.Select(drop => drop.color.r.ToString("F1")))
            + " shields " + gui.shieldDrops.Count(drop => drop.sprite == gui.shieldDropSprite)
            + " | fade " + gui.blackFilter.color.a.ToString("F2")
            + " | npcs " + npcs.Length + " police " + npcs.Count(npc => npc.isPolice)
            + " dead " + npcs.Count(npc => npc.GetComponent<CapsuleCollider>() == null)
            + " | police deaths " + GameControllerScript.Get().totalPoliceDeaths
            + " | projectiles " + Object.FindObjectsOfType<ProjectileScript>().Length
            + " | shop " + shop.currentState + " panel " + (shop.buyPanel.activeSelf ? "on" : "off")
            + " run " + shop.runCostText.text + " " + shop.runLevelText.text
            + " harvest " + shop.harvestCostText.text + " " + shop.harvestLevelText.text
            + " shield " + shop.maxShieldText.text
            + " | walkForce " + ps.walkForce + " harvestSpeed " + ps.harvestSpeed
            + " | camera " + Camera.main.transform.position;
        return status;
    }
}
