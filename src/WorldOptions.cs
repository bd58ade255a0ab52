/*
 * Per-level settings: maze size and its flat cell list, start direction, a 1 to 5 drop level
 * range, ambient sounds, and key counts that WorldLoader fills in.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldOptions : MonoBehaviour
{
    
    public Direction StartDirection;

    [Range(1, 5)] public int ItemDropLevelMin;
    [Range(1, 5)] public int ItemDropLevelMax;

    public CustomVector DropLevels
    {
        get
        {
            return new CustomVector(ItemDropLevelMin,ItemDropLevelMax);
        }
    }

    public AudioClip[] AmbientSounds;

    public Dictionary<int,int> Keys;

    public MazeCell[] Cells;

    public int Size;

}
