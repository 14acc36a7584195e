/*
 * Plain record serialized to JSON; GoodSize holds a Vector3 as text, and GoodType and GoodSkin
 * hold dropdown indices.
 */
using UnityEngine;

public class GoodSpecificationModel
{
    public string Id;
    public string GoodName;
    public int GoodType;
    public string GoodSize;
    //包装种类
    public int GoodSkin;
}
