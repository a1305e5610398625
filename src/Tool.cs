/*
 * Pairs a lowercased tool name with its score from the task file.
 */
using UnityEngine;

public struct Tool
{
    public string name;
    public int score;

    public Tool(string name, int score)
    {
        this.name = name;
        this.score = score;
    }
}
