// The build's model prefabs of the rotating conveyor, the curved conveyors and the Mecanum wheel sorter.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void Turning()
        {
            // rotating conveyor (row 93): legs, feet, links, base and beams stretched with its size; the deck (载货台, its
            // collider) turning on the middle with its plate, two end beams and its rollers; its interfaces 接口0-3 (back,
            // front, left, right)
            var rotating = Model("旋转输送机", new Vector3(1.2f, 0.7f, 1.2f), "腿", "脚", "连接件", "底座", "竖梁", "载货台/台面", "载货台/前端梁",
                "载货台/后端梁");
            Renderers(rotating, "载货台/滚筒/滚筒1");
            rotating.transform.Find("载货台").gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.1f, 1.2f);
            foreach (Transform point in Ports(rotating, (new Vector3(0, 0, -0.6f), 180), (new Vector3(0, 0, 0.6f), 0), (new Vector3(-0.6f, 0, 0), -90),
                (new Vector3(0.6f, 0, 0), 90)))
                point.name = "接口" + point.GetSiblingIndex();

            // curved conveyors (rows 94, 95): a quarter turn to the right, built again by their code from the radius, the
            // width and the angle: the rails' mesh (轨道), the deck (面板) whose collider starts with the default mesh, the
            // roller one's rollers (the first copied round the curve) or the belt one's mesh, the legs at both ends, the
            // entry (back) and the exit interfaces
            foreach (var name in new[] { "弯道滚筒机", "转弯皮带机" })
            {
                var curve = Model(name, new Vector3(1.28f, 0.7f, 1.28f), "后腿1", "后腿2", "前腿1", "前腿2");
                Part(curve.transform, "轨道").gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                var deck = Part(curve.transform, "面板").gameObject;
                deck.AddComponent<MeshCollider>().sharedMesh = new Mesh { name = "转弯皮带机-皮带" };
                if (name == "弯道滚筒机") Renderers(curve, "面板/滚筒1");
                else deck.AddComponent<MeshFilter>();
                Ports(curve, (new Vector3(-0.315f, 0, -0.64f), 180), (new Vector3(0.64f, 0, 0.315f), 90));
            }

            // Mecanum wheel sorter (row 96): feet and body stretched with its size, its wheels (万向轮, from the asset table)
            // laid out under their root as it is resized, as placed 13 × 13 a wheel every 9 cm over its 1.2 × 1.2 m; its
            // interfaces back, front, left and right
            var sorter = Model("万向轮托盘周转机", new Vector3(1.2f, 0.5f, 1.2f), "前左脚", "前右脚", "后左脚", "后右脚", "主体", "万向轮根节点");
            Ports(sorter, (new Vector3(0, 0, -0.6f), 180), (new Vector3(0, 0, 0.6f), 0), (new Vector3(-0.6f, 0, 0), -90), (new Vector3(0.6f, 0, 0), 90));
            Paint(EngineHost.Prefab("万向轮"), "万向轮");
            var wheels = sorter.transform.Find("万向轮根节点").gameObject;
            for (int i = 0; i < 13 * 13; i++)
            {
                var wheel = Build.Child<Transform>(wheels, "万向轮");
                wheel.localPosition = new Vector3(-0.54f + 0.09f * (i % 13), 0, -0.54f + 0.09f * (i / 13));
                Paint(wheel.gameObject, "万向轮");
            }
        }
    }
}
