/*
 * Is the pickable tool. Touching the player adds it to the inventory singleton and hides it. The
 * removal methods take it out of the inventory and either show it again where it was or keep it
 * hidden. CurrentTool lowercases on set so it compares equal to the lowercased task names.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToolCollectible : MonoBehaviour
{
    public Sprite GetSprite
    {
        get { return (GetComponent<SpriteRenderer>().sprite); }
    }

    public int toolScore = 1;
    private string currentTool;

    public string CurrentTool
    {
        get => currentTool;
        set => currentTool = value.ToLower();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<PlayerController>() != null)
        {
            // InventoryController.instance is assigned in that class's Start, so a pickup before
            // then fails.
            InventoryController.instance.Add(this);
            gameObject.SetActive(false);
        }
    }

    public void RemoveFromInventory()
    {
        InventoryController.instance.Remove(this);
        gameObject.SetActive(true);
    }

    public void RemoveFromInventoryAndDeactivate()
    {
        InventoryController.instance.Remove(this);
        gameObject.SetActive(false);
    }

    public void setScore(int toolScore)
    {
        this.toolScore = toolScore;
    }

    public void setToolString(string toolName)
    {
        this.CurrentTool = toolName;
    }
}
