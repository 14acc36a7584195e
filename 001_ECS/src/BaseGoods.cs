/*
 * Goods model that carries a movement speed field; initialization runs the base model setup and
 * then marks the model type as goods.
 */
using UnityEngine;
/// <summary>
/// 货物
/// </summary>
public class BaseGoods : BaseModel
{
    /// <summary>
    /// 货物移动速度
    /// </summary>
    public float _speed;
    public override void Initialized(BaseModelManager t_modelMgr, GameObject obj, ModelData modelData)
    {
        base.Initialized(t_modelMgr, obj, modelData);

        _ModelType = ModelType.goods;
    }
    public void ChangeTheGoodsTexture(Texture t_newTexture)
    {

    }

}
