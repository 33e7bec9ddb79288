/*
 * Builds one level's tile grid from its direct child TileProperty components and records its start
 * tile. LoadData must run before GetTileInfo or GetStartTile give useful results: it measures the
 * tiles' x/z extent, allocates a jagged array of that size, and files each tile by its offset from
 * the minimum corner. While SetCharacterStartTime(true) is in effect, Update pins the character to
 * the start tile. OnAnimStartEnd calls StageManager and then releases the pin.
 */
using UnityEngine;
using System.Collections.Generic;


public class Stage : MonoBehaviour
{
    public GameObject door;
    public GameObject doorCenter;

    TileProperty startTile;
    private TileProperty[][] tileData;

    private bool setCharacterStartTile = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (setCharacterStartTile && startTile != null)
        {
            // Repeated every frame, so the character follows the start tile's position for as long
            // as the flag is set.
            CharacterController.instance.transform.position = startTile.transform.position;
        }
    }

    List<TileProperty> loadData = new List<TileProperty>();

    public void LoadData()
    {
        loadData.Clear();

        // Opposed start values, so the first tile within plus or minus 100 replaces them.
        Vector3 minIdx = new Vector3(100, 0, 100);
        Vector3 maxIdx = new Vector3(-100, 0, -100);

        for (int i = 0; i < transform.childCount; i++)
        {
            TileProperty each = transform.GetChild(i).GetComponent<TileProperty>();
            if (transform.GetChild(i).GetComponent<TileProperty>() != null)
            {
                if (each.transform.position.x < minIdx.x)
                    minIdx.x = each.transform.position.x;
                if (each.transform.position.z < minIdx.z)
                    minIdx.z = each.transform.position.z;
                if (each.transform.position.x > maxIdx.x)
                    maxIdx.x = each.transform.position.x;
                if (each.transform.position.z > maxIdx.z)
                    maxIdx.z = each.transform.position.z;

                loadData.Add(transform.GetChild(i).GetComponent<TileProperty>());
            }
        }
        int intervel = 1;
        // The grid spans the extent inclusively: tiles at x from -2 to 3 give (3 - -2) / 1 + 1 = 6
        // columns.
        int sizeX = (int)((maxIdx.x - minIdx.x) / intervel) + 1;
        int sizeZ = (int)((maxIdx.z - minIdx.z) / intervel) + 1;

        //타일 배열을  할당
        tileData = new TileProperty[sizeX][];
        for (int i = 0; i < sizeX; i++)
        {
            tileData[i] = new TileProperty[sizeZ];
        }


        for (int i = 0; i < loadData.Count; i++)
        {
            // With an interval of 1 this is the offset from the minimum corner, so x = -2 maps to
            // 0 and x = 3 maps to 5. The int cast truncates, so fractional positions round toward
            // zero.
            int index_x = (int)(loadData[i].transform.position.x - minIdx.x / intervel) * intervel;
            int index_z = (int)(loadData[i].transform.position.z - minIdx.z / intervel) * intervel;

            tileData[index_x][index_z] = loadData[i];
            loadData[i].SetIndex(index_x, index_z);

            // If several tiles are flagged StartTile, the last one in child order wins.
            if (loadData[i].StartTile)
                startTile = loadData[i];
        }
    }

    public void Reset()
    {
        for (int i = 0; i < loadData.Count; i++)
        {
            loadData[i].Reset();
        }
    }

    public TileProperty GetStartTile()
    {
        return startTile;
    }

    //인덱스에 해당 하는 타일 셋을 리턴 한다. 
    public TileProperty GetTileInfo(int indexX, int indexY)
    {
        // Every column has the same length, so the first column's length bounds indexY.
        // Out-of-range indices return null, and calling this before LoadData throws because
        // tileData is still null.
        if (indexX >= 0 && indexX < tileData.Length
            && indexY >= 0 && indexY < tileData[0].Length)
            return tileData[indexX][indexY];
        return null;
    }

    /// <summary>
    /// sort function 
    /// </summary>
    private int  SortTile(TileProperty a , TileProperty b)
    {
        if (a.transform.position.z < b.transform.position.z)
            return -1;
        else if (a.transform.position.z == b.transform.position.z)
        {
            if (a.transform.position.x < b.transform.position.x)
                return -1;
            else
                return 1;
        }
        else
            return 1;                   
    }    

    /// <summary>
    /// Plays the exit animation when a door is assigned; without a door it does nothing.
    /// </summary>
    public void OpenDoor()
    {
        if(door != null)
        {
            door.GetComponent<Animation>().Play("Door_Exit_01");            
        }
    }

    /// <summary>
    /// Calls StageManager.InitCharacterPosition first, then stops the per-frame pin set by
    /// SetCharacterStartTime.
    /// </summary>
    public void OnAnimStartEnd()
    {
        StageManager.instance.InitCharacterPosition();
        setCharacterStartTile = false;
    }

    public void SetCharacterStartTime(bool enable)
    {        
       setCharacterStartTile = enable;
    }
}
