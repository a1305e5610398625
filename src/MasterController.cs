/*
 * Acts as the machine that receives tools. Start loads the task table, finds the spawner and
 * inventory, and picks a task. Entering its trigger scores every held item against the task's
 * tools, discards the held items and spawned tools, and starts a new task. A coroutine plays one
 * clip seven seconds after start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MasterController : MonoBehaviour
{
    GameManager gameManager;
    SpawnManager spawnObject;
    Canvas messageCanvas;
    public InventoryController inventory;
    public Canvas invCanvas;
    public AudioClip[] clips;

    private int currentIdx;
    private int winningId;
    private List<Tool> CorrectTools => gameManager.toolMap[currentIdx];
    private List<Tool> currentTools;
    private bool taskCorrect = false;
    private Text text;
    public bool ToolTaken { get; set; }

    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        // This must run before CreateNewTask, which indexes toolMap and descriptions.
        gameManager.readText();
        spawnObject = GameObject.Find("SpawnManager").GetComponent<SpawnManager>();
        invCanvas = GameObject.Find("invCanvas").GetComponent<Canvas>();
        inventory = invCanvas.GetComponentInChildren<InventoryController>();
        ToolTaken = false;
        CreateNewTask();
        StartCoroutine("SoundCoroutine");
    }

    // Update is called once per frame
    void Update()
    {
        if (ToolTaken)
        {
            MoodGood();
        }
    }

    /// <summary>
    /// Runs once and does not loop, so only one clip plays per scene load.
    /// </summary>
    IEnumerator SoundCoroutine()
    {
        yield return new WaitForSeconds(7.0f);
        PlaySound();
    }

    AudioSource audioSource => gameObject.GetComponent<AudioSource>();

    void PlaySound()
    {
        int len = clips.Length;
        System.Random rnd = new System.Random();
        Debug.Log("Cool sound!");
        // Next excludes its upper bound, so any clip can be picked; an empty clips array throws
        // here.
        audioSource.clip = clips[rnd.Next(0, len)];

        if (gameManager.Score < 30)
        {
            audioSource.clip = clips[0];
        }

        audioSource.Play();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        CheckTask();
        // Each pass removes element 0 through RemoveFromInventoryAndDeactivate, which is what ends
        // the loop. Example: the task lists hammer and saw, and the inventory holds hammer and
        // knife, giving +10 then -20.
        while (inventory.itemControllers.Count > 0)
        {
            bool correctTool = false;
            for (int i = 0; i < currentTools.Count; i++)
            {
                if (currentTools[i].name == inventory.itemControllers[0].CurrentTool)
                {
                    correctTool = true;
                }
            }

            if (correctTool)
            {
                gameManager.increaseScore(10);
            }
            else
            {
                // The penalty bypasses decreaseScore, so Score can drop below zero until the next
                // tick clamps it to 0 and triggers game over.
                gameManager.Score -= 20;
            }

            inventory.itemControllers[0].RemoveFromInventoryAndDeactivate();
        }

        DeleteCurrentTools();
        CreateNewTask();
    }

    void DeleteCurrentTools()
    {
        // Destroys every object the spawner has recorded so far.
        for (int i = 0; i < spawnObject.currentTools.Count; i++)
        {
            Destroy(spawnObject.currentTools[i]);
        }

        while (inventory.itemControllers.Count > 0)
        {
            inventory.itemControllers[0].RemoveFromInventoryAndDeactivate();
        }
    }


    void CheckTask()
    {
        taskCorrect = true;
    }

    void CreateNewTask()
    {
        // The integer Range excludes its max, so the index is in 0..Count-1.
        currentIdx = UnityEngine.Random.Range(0, gameManager.descriptions.Count);
        winningId = currentIdx;
        // currentTools refers to the same list stored in toolMap, not a separate one.
        currentTools = gameManager.toolMap[currentIdx];
        spawnObject.createTools(currentTools);
        RenderText();
    }

    void MoodGood()
    {
        GetComponent<SpriteRenderer>().color = new Color(0, 1, 0);
    }

    void MoodBad()
    {
        GetComponent<SpriteRenderer>().color = new Color(1, 0, 0);
    }

    void RenderText()
    {
        messageCanvas = GetComponentInChildren<Canvas>();
        messageCanvas.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = gameManager.descriptions[currentIdx];
    }
}
