// The build's model prefabs beside the conveyors, carriers and shelves: the stacker crane on its own, pillars, turning
// modules and lifts, the outbound station, the ground areas, the camera, the plane shelves and the robotic arm.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void Others()
        {
            Model("立柱", Vector3.one);
            Model("摄像机", Vector3.one * 0.3f);
            // turning modules (9, 13) and flat lifts (12, 22): goods come in at the back and turn out to the right (the
            // turn's first two interfaces), the other sides take the rest; the tall lifts (11, 23, 24, 47) lift their
            // carrier (载货台) between their bottom and top interfaces
            foreach (var name in new[] { "升降转向模块", "通用转向模块", "顶升机", "升降转移机" })
                Ports(Model(name, new Vector3(1.2f, 0.7f, 1.2f), "载货台"), (new Vector3(0, 0, -0.6f), 180), (new Vector3(0.6f, 0, 0), 90),
                    (new Vector3(0, 0, 0.6f), 0), (new Vector3(-0.6f, 0, 0), -90));
            foreach (var (name, size) in new[] { ("升降机", new Vector3(1.2f, 3, 1.5f)), ("双向升降机", new Vector3(1.2f, 3, 1.5f)),
                ("双向提升机", new Vector3(1.5f, 6, 1.5f)), ("货架内提升机", new Vector3(1.5f, 6, 1.5f)) })
                Ports(Model(name, size, "载货台"), (new Vector3(0, -size.y / 2, -size.z / 2), 180), (new Vector3(0, -size.y / 2, size.z / 2), 0),
                    (new Vector3(0, size.y / 2, -size.z / 2), 180), (new Vector3(0, size.y / 2, size.z / 2), 0));

            // outbound station (39): a frame of legs, corners and beams round a carrier with its brackets and a chain or
            // roller deck, its colliders those of its carrier and feet, its input and output
            var station = Model("出库口", "前左腿", "前右腿", "后左腿", "后右腿", "前左下角", "前右下角", "后左下角",
                "后右下角", "前左上角", "前右上角", "后左上角", "后右上角", "左下竖梁", "左上竖梁", "右下竖梁", "右上竖梁", "左中面", "右中面",
                "载货台/前左托架", "载货台/前右托架", "载货台/后左托架", "载货台/后右托架");
            CarrierAndFeet(station, new Vector3(1, 0.7f, 1.5f));
            Ports(station, (new Vector3(0, 0, -0.75f), 180), (new Vector3(0, 0, 0.75f), 0));
            Deck(Part(station.transform, "载货台/落地机-链式载货台"), "前横梁", "后横梁");
            Deck(EngineHost.Prefab("落地机-链式载货台").transform, "前横梁", "后横梁");
            Renderers(Deck(EngineHost.Prefab("落地机-辊道载货台").transform).gameObject, "滚筒/滚筒1");

            // ground areas: the area box (48), the ground stacks (60) and the forklift's parking (83) show their area by
            // their first part; the stacks keep their goods under the second, GoodsRoot; the forklift's mast and carriage
            Area(Model("区域框"), 5);                                                     // the AGV work area
            Model("地面立体仓库", new Vector3(5, 2, 5), "区域", "GoodsRoot").transform.Find("区域").gameObject.AddComponent<MeshRenderer>();
            var parking = Model("叉车式货物传输", "区域", "GoodsRoot", "提升结构", "载货台");
            Area(parking, 3);
            parking.transform.Find("提升结构").gameObject.AddComponent<BoxCollider>();

            // the other shelves, laid out at their defaults: the plane shelves (69) with their boards (a level of 0.6 m over
            // 0.55 m legs, racks 0.7 m wide by a 1.5 m aisle, 1.6 m deep); the brick lane (63) with its beams above its first
            // level (two of 1.9 m, racks 1.2 m wide by a 5 m aisle, 2.6 m deep) and the collider its code splits into one a
            // rack; the bin stacker shelves (67) with their boards (five levels of 0.6 m over 0.8 m legs, racks 0.7 m wide by a
            // 0.9 m aisle, 0.6 m deep), their interfaces and a miniload crane per aisle
            foreach (var (name, parts) in new[] { ("平库货架", new[] { "隔板/隔板" }), ("砖道", new[] { "横杆根节点/横杆", "竖杆根节点/竖杆" }),
                ("料箱堆垛机货架", new[] { "隔板/隔板" }) })
            {
                var shelf = Model(name, "存货点", "提升机根节点", "接口");
                Renderers(shelf, "立柱根节点/立柱1", "顶部竖向固定杆/杆", "顶部横向固定杆/杆");
                Renderers(shelf, parts);
            }
            Rack(EngineHost.LoadAsset<GameObject>("平库货架"), new Vector3(0.7f, 0.6f, 1.6f), 1.5f, 1, 0.55f, 0, false);
            var lane = EngineHost.LoadAsset<GameObject>("砖道");
            Part(lane.transform, "货架碰撞").gameObject.AddComponent<BoxCollider>().size = Rack(lane, new Vector3(1.2f, 1.9f, 2.6f), 5, 2, 0, 1, false);
            Rack(EngineHost.LoadAsset<GameObject>("料箱堆垛机货架"), new Vector3(0.7f, 0.6f, 0.6f), 0.9f, 5, 0.8f, 0, true);
            Crane(EngineHost.Prefab("miniload堆垛机"));

            // the robotic arm (row 61): its base turns to the goods, two joints reach the wrist by the IK node (off until a
            // task starts) for the target it is given, its suction cup under the wrist, the home target where the wrist rests
            var arm = Model("机械手", new Vector3(1.5f, 2, 1.5f)).AddComponent<RoboticArm>();
            var turn = Part(arm.transform, "底座");
            turn.localPosition = new Vector3(0, 0.3f, 0);
            var shoulder = Part(turn, "b1");
            shoulder.localPosition = new Vector3(0, 1, 0);
            var elbow = Part(shoulder, "b2");
            elbow.localPosition = new Vector3(0, 0, 1.2f);
            var end = Part(elbow, "末端");
            end.localPosition = new Vector3(0, 0, 1.2f);
            var cup = Part(end, "吸盘");
            cup.localPosition = new Vector3(0, -0.45f, 0);
            var home = Part(arm.transform, "原点");
            home.localPosition = new Vector3(0, 1.3f, 2.4f);
            var ik = arm.gameObject.AddComponent<HybridInverseKinematicsNode>();
            (ik.rootNode, ik.endNode, ik.enabled) = (shoulder, end, false);
            Build.Set(arm, "mIKNode", ik);
            Build.Set(arm, "orginPos", home.gameObject);
            foreach (var (field, part) in new[] { ("mEndPoint", cup), ("mRoboticTrayPos", cup), ("mRoboticTrayEndPos", cup), ("root", turn), ("b1", shoulder), ("b2", elbow) })
                Build.Set(arm, field, part);
        }

        /// <summary>A ground area's area (区域), its first part: its material tiled and the part scaled by the area's size, as placed
        /// <paramref name="side"/> m square, and its collider scaled with it, the one the clicks on the model find.</summary>
        static void Area(GameObject model, float side)
        {
            Renderers(model, "区域");
            var area = model.transform.Find("区域");
            area.localScale = new Vector3(side, 0.1f, side);
            area.gameObject.AddComponent<BoxCollider>();
        }

        /// <summary>An outbound station's deck: its side beams and end caps (and the named parts).</summary>
        static Transform Deck(Transform deck, params string[] parts)
        {
            foreach (var part in new[] { "左竖梁", "右竖梁", "前左端头", "前右端头", "后左端头", "后右端头" }) Part(deck, part);
            foreach (var part in parts) Part(deck, part);
            return deck;
        }
    }
}
