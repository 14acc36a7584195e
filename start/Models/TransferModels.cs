// The build's model prefabs of the chain, roller and belt transfer machines, the scanning door and the weighing machine.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        // rows 84-92: each takes goods in at its rear interface and out at its front one; the parts are named as their
        // deformations move and stretch them with the size
        static void Transfers()
        {
            // the chain machines (84, 86, 89, 91, 92) and the chain plate machine (88): the frame of the roller conveyors,
            // the four upper corners; the double chain ones their chain in the material m_链条, the plate machine its plate
            foreach (var (name, parts) in new[] { ("双链板机", new string[0]), ("双链板组合机", new[] { "前下横梁", "后下横梁" }),
                ("三链条装置", new[] { "前下横梁", "后下横梁", "中上竖梁/中链条", "前中上角", "后中上角", "前中横梁", "后中横梁" }),
                ("扫描门", new[] { "前下横梁", "后下横梁", "门左脚", "门右脚", "门左上角", "门右上角", "门左腿", "门右腿", "门上横梁" }),
                ("称重测量机", new[] { "前下横梁", "后下横梁", "左下竖梁", "右下竖梁", "显示器右脚", "显示器右腿", "显示器右上角" }),
                ("组合链板机", new string[0]) })
            {
                var model = Model(name, new Vector3(1.2f, 0.7f, 1.5f), "前左腿", "前右腿", "后左腿", "后右腿", "前左脚", "前右脚", "后左脚",
                    "后右脚", "前上横梁", "后上横梁", "左上竖梁", "右上竖梁", "前左上角", "前右上角", "后左上角", "后右上角");
                foreach (var part in parts) Part(model.transform, part);
                if (name == "组合链板机") Renderers(model, "上中面");
                else Paint(Part(model.transform, "链条").gameObject, "m_链条");
                Ports(model, (new Vector3(0, 0, -0.75f), 180), (new Vector3(0, 0, 0.75f), 0));
            }

            // the transfer machines (85, 87): legs, feet and chassis under a carrier (载货台, its collider) with its body,
            // frames and rollers (the first copied as it grows) or chains, each chain in a material
            var rollers = Model("滚筒线体", new Vector3(1.2f, 0.7f, 1.5f), "支架01", "支架02", "支架03", "支架04", "支架垫片01", "支架垫片02",
                "支架垫片03", "支架垫片04", "底座链接件", "底座", "载货台/主体", "载货台/滚筒架01", "载货台/滚筒架02");
            Renderers(rollers, "载货台/滚筒/滚筒1");
            var chains = Model("三链提升转运机", new Vector3(1.2f, 0.7f, 1.5f), "前左腿", "前右腿", "后左腿", "后右腿", "前左脚", "前右脚", "后左脚",
                "后右脚", "底盘连接处", "底盘", "载货台/主体", "载货台/链条架中间001", "载货台/链条架中间002", "载货台/链条架中间003",
                "载货台/链条架端头001", "载货台/链条架端头002", "载货台/链条架端头003", "载货台/链条架端头004", "载货台/链条架端头005",
                "载货台/链条架端头006");
            Renderers(chains, "载货台/链条01", "载货台/链条02", "载货台/链条03");
            foreach (var model in new[] { rollers, chains })
            {
                model.transform.Find("载货台").gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.1f, 1.5f);
                Ports(model, (new Vector3(0, 0, -0.75f), 180), (new Vector3(0, 0, 0.75f), 0));
            }

            // the telescopic belt machine (90): its belt and side beams in three sections, its end caps, a leg and foot
            // each side at the rear; the collider under its interfaces spans it
            var belt = Model("伸缩皮带机", new Vector3(0.8f, 0.9f, 6), "后左竖梁", "后右竖梁", "后端头", "中左竖梁", "中右竖梁", "中皮带", "前左竖梁",
                "前右竖梁", "前端头", "左腿", "右腿", "左脚", "右脚");
            Ports(belt, (new Vector3(0, 0, -3), 180), (new Vector3(0, 0, 3), 0)).gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.9f, 6);
        }
    }
}
