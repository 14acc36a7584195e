/*
 * One storage slot: its grid coordinates, world position, empty flag, two addresses and the goods
 * transform that occupies it.
 */
using UnityEngine;

public class StorageModel
{
    public int track;
    public int row;
    public int rank;
    public int layer;
    public int dir;
    public Vector3 pos;
    public bool isEmpty;
    public string address;
    public string stackAddress;
    public Transform goods;
}
