/*
 * Value type grouping a player name, an integer score and a long id.
 */
using UnityEngine;

public struct Score
{
    public string playerName;
    public int score;
    public long id;
}
