/*
 * Spawns four tools per task at random, well-separated positions. createTools first draws the
 * positions, then places each task tool in a random free slot, and finally fills the remaining
 * slots with random prefabs from the first four entries. Names are mapped to prefab indices
 * through a table that is rebuilt on every call. Each spawned object is appended to currentTools,
 * which MasterController destroys between tasks.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public List<GameObject> currentTools = new List<GameObject>();
    public Dictionary<string, int> toolDescriptonMap = new Dictionary<string, int>();
    public GameManager gameManager;
    public GameObject[] toolsPrefabs;
    private float spawnRange = 20.0f;
    private float spawnPosZ;
    int startDelay = 2;
    float spawnInterval = 1.5f;

    private float[] ySpawnPos = new float[4];
    private float[] xSpawnPos = new float[4];
    private List<float> xSpawnPosList = new List<float>();
    private List<float> ySpawnPosList = new List<float>();
    private int yMinSpawnPos = -5;
    private int yMaxSpawnPos = 6;
    private int xMinSpawnPos = -2;
    private int xMaxSpawnPos = 12;
    private System.Random rand = new System.Random();
    private float minPosDifference = 2.0f;
    private int toolCounter;
    private int maxTools = 4;


  // Start is called before the first frame update
    void Start()
    {
        toolCounter = 0;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void createTools(List<Tool> tools)
    {
        bool found = false;
        bool overlapping = false;
        // Rejection sampling: the four positions are redrawn until neighbouring sorted x values
        // are at least minPosDifference apart.
        while (!found)
        {
            overlapping = false;
            xSpawnPosList.Clear();
            ySpawnPosList.Clear();
            for (int i = 0; i < maxTools; i++)
            {
                xSpawnPosList.Add(rand.Next(xMinSpawnPos, xMaxSpawnPos));
                // Next excludes its upper bound, so x is an integer from -2 to 11 and y from -5 to
                // 5.
                ySpawnPosList.Add(rand.Next(yMinSpawnPos, yMaxSpawnPos));
                
            }
            // Only x is sorted, so after sorting each x is paired with whichever y shares its
            // index.
            xSpawnPosList.Sort();
            

            // The count of 3 is maxTools minus one, so each adjacent pair of the four sorted
            // values is checked.
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(xSpawnPosList[i] - xSpawnPosList[i + 1]) < minPosDifference)
                {
                    overlapping = true;
                    break;
                }
            }


            if (overlapping == false)
            {
                found = true;
            }
        }

        // There is one flag per position, so tools.Count must not exceed four or the slot search
        // never finds a free slot.
        bool[] hasTask = { false, false, false, false };
        createDict();
        for (int i = 0; i < tools.Count; i++)
        {
            int posIdx;

            while (true)
            {
                posIdx = Random.Range(0, hasTask.Length);
                if (!hasTask[posIdx])
                {
                    break;
                }
            }

            Vector3 spawnPos = new Vector3(xSpawnPosList[posIdx], ySpawnPosList[posIdx], spawnPosZ);
            string name = tools[i].name;
            // An unknown name spawns nothing but still marks its slot taken, leaving that position
            // empty.
            if (toolDescriptonMap.ContainsKey(name))
            {
                GameObject spawnTool = Instantiate(toolsPrefabs[toolDescriptonMap[name]], spawnPos,
                    toolsPrefabs[posIdx].transform.rotation);

                spawnTool.GetComponent<ToolCollectible>().CurrentTool = name;
                this.currentTools.Add(spawnTool);
            }

            hasTask[posIdx] = true;
        }

        for (int i = 0; i < maxTools; i++)
        {
            if (hasTask[i])
            {
                continue;
            }

            Vector3 spawnPos = new Vector3(xSpawnPosList[i], ySpawnPosList[i], spawnPosZ);
            // Range excludes its max, so filler prefabs come only from indices 0 to 3.
            int tag = Random.Range(0, maxTools);
            GameObject spawnTool = Instantiate(toolsPrefabs[tag],
                spawnPos,
                toolsPrefabs[i].transform.rotation);
            // getToolName finds the name by enumeration position, so it matches the prefab index
            // only while enumeration follows insertion order.
            spawnTool.GetComponent<ToolCollectible>().CurrentTool = getToolName(tag);
            this.currentTools.Add(spawnTool);
        }
        
    }

    private string getToolName(int ix)
    {
        int counter = 0;
        foreach (var k in toolDescriptonMap)
        {
            if (ix == counter++)
            {
                return k.Key;
            }
        }

        // Returned when the index is past the last entry.
        return "";
    }

    private void createDict()
    {
        // Clearing first avoids a duplicate-key exception when createTools runs again for the next
        // task.
        toolDescriptonMap.Clear();
        toolDescriptonMap.Add("apple", 0);
        toolDescriptonMap.Add("bolts", 1);
        toolDescriptonMap.Add("cat", 2);
        toolDescriptonMap.Add("chisel", 3);
        toolDescriptonMap.Add("clamps", 4);
        toolDescriptonMap.Add("drill", 5);
        toolDescriptonMap.Add("file", 6);
        toolDescriptonMap.Add("glue", 7);
        toolDescriptonMap.Add("hammer", 8);
        toolDescriptonMap.Add("knife", 9);
        toolDescriptonMap.Add("nail", 10);
        toolDescriptonMap.Add("nuts", 11);
        toolDescriptonMap.Add("oil", 12);
        toolDescriptonMap.Add("pliers", 13);
        toolDescriptonMap.Add("pocketcalculator", 14);
        toolDescriptonMap.Add("saw", 15);
        toolDescriptonMap.Add("screw", 16);
        toolDescriptonMap.Add("screwdriver", 17);
        toolDescriptonMap.Add("solderingiron", 18);
        toolDescriptonMap.Add("tapemeasure", 19);
        toolDescriptonMap.Add("wrench", 20);
    }
}
