/*
 * Serializable owned item: its id, rank and a return price starting at -1.
 */
using UnityEngine;

[System.Serializable]
public class itemInstance
{
    //identification
    public itemID id;

    //maintain stats
    public int rank;
    public int returnPrice = -1;
}
