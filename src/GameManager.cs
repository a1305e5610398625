/*
 * Holds the shared score and the task table used by the other scripts. readText loads a
 * tab-separated file under the working directory into descriptions and toolMap, which share row
 * indices. Start schedules decreaseScore to take one point per tick, and reaching zero shows the
 * game-over text and restart button. increaseScore adds points up to maxScore, Update writes Score
 * to the label each frame, and restartGame reloads the active scene by name.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public Dictionary<int, List<Tool>> toolMap = new Dictionary<int, List<Tool>>();
    public List<string> descriptions = new List<string>();
    int startScore = 100;
    private int maxScore = 100;
    float time = 1;
    float repeatTime = 0.22f;
    public int Score { get; set; }

    public TextMeshProUGUI gameOver;
    public Button restart;
    public bool isGameOver;
    public TextMeshProUGUI textScore;
    void Start()
    {
        // The call is looked up by method name, so renaming decreaseScore stops it silently. With
        // no gains, 100 points at one per 0.22 s run out about 22 s after the 1 s delay.
        InvokeRepeating("decreaseScore", time, repeatTime);
        Score = startScore;
    }


    // Update is called once per frame
    void Update()
    {
        textScore.text = "Machine condition: " + Score;
    }

    public void readText()
    {
        var cwd = System.IO.Directory.GetCurrentDirectory();
        int idx = 0;
        using (var reader = new StreamReader(cwd + "/Doku/TextToolDescription.csv"))
        {
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                var tabSplit = line.Split('\t');
                // Column 0 is ignored and column 1 is the description. From column 2 on, the row
                // is read as name/score pairs; blank names are skipped, and int.Parse throws on a
                // non-numeric score.
                descriptions.Add(tabSplit[1]);
                List<Tool> toolList = new List<Tool>();
                for (int i = 2; i < tabSplit.Length; i += 2)
                {
                    if (tabSplit[i] != "")
                    {
                        toolList.Add(new Tool(tabSplit[i].ToLower(), int.Parse(tabSplit[i + 1])));
                    }
                }
                // The key equals the description's index, which CreateNewTask depends on; a second
                // readText call throws on the duplicate key.
                toolMap.Add(idx, toolList);
                idx++;
            }
        }
    }

    public void decreaseScore()
    {
        Score -= 1;
        // The repeating call is never cancelled, so after game over this branch runs on every tick
        // and keeps Score at 0.
        if (Score <= 0)
        {
            isGameOver = true;
            gameOver.gameObject.SetActive(true);
            restart.gameObject.SetActive(true);
            Score = 0;
        }
    }

    public void increaseScore(int points)
    {
        Score += points;
        // Example: Score 95 plus 10 gives 105, which is capped to 100.
        if (Score >= maxScore)
        {
            Score = maxScore;
        }
    }

    public void restartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

}
