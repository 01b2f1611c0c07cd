/*
 * Holds two public integers, index and IsPerfect, with no behavior.
 */
using UnityEngine;

public class ComboPerfect
{

    public int index;
	public int IsPerfect;

}
