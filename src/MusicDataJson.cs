/*
 * Container whose MusicData property holds the list of NodeDefine notes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicDataJson
{
    public List<NodeDefine> MusicData { get; set; }
}
