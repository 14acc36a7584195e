// The build's model prefabs of the wrapping machine, the palletizer and the lifts.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void Machines()
        {
            // the wrapping machine (100): a double chain conveyor (链式机(双链)) under a frame whose middle beams carry the feet's
            // colliders, its top board, boom and wrapping parts; its input and output at the chain's ends
            var wrapper = Model("自动缠绕膜机", new Vector3(2.6f, 2.35f, 2), "中上竖梁01", "中上竖梁02", "左下竖梁", "右下竖梁", "顶部吊臂", "缠膜部件");
            foreach (var part in new[] { "中左竖梁", "中右竖梁", "顶板" }) Part(wrapper.transform, part).gameObject.AddComponent<BoxCollider>();
            Chain(wrapper);

            // the palletizer (101): the chain conveyor between its sides and under its top, its colliders theirs (the sides' 0.4 m
            // wide and as high as it, the top's 0.8 m narrower than it), and its carrier, whose four forks are its first
            // children, the left pair first
            var palletizer = Model("码垛机", "顶部/左上竖梁", "顶部/右上竖梁", "顶部/前左上角", "顶部/前右上角", "顶部/后左上角",
                "顶部/后右上角", "顶部/前上横梁", "顶部/后上横梁", "前下横梁", "后下横梁");
            foreach (var (side, s, x) in new[] { ("左侧", "左", -1.1f), ("右侧", "右", 1.1f) })
            {
                var frame = Part(palletizer.transform, side);
                var collider = frame.gameObject.AddComponent<BoxCollider>();
                (collider.center, collider.size) = (new Vector3(x, 0, 0), new Vector3(0.4f, 3, 2));
                foreach (var part in new[] { "前" + s + "下支架", "后" + s + "下支架", "前" + s + "下角", "后" + s + "下角", s + "下竖梁", s + "机箱", "前" + s + "上支架", "后" + s + "上支架" })
                    Part(frame, part);
            }
            var top = Part(palletizer.transform, "顶部").gameObject.AddComponent<BoxCollider>();
            (top.center, top.size) = (new Vector3(0, 1.4f, 0), new Vector3(1.8f, 0.2f, 2));
            foreach (var (fork, x) in new[] { ("前左货叉", -0.5f), ("后左货叉", -0.5f), ("前右货叉", 0.5f), ("后右货叉", 0.5f) })
                Part(palletizer.transform, "载货台/" + fork).localPosition = new Vector3(x, 0, fork[0] == '前' ? 0.5f : -0.5f);
            Chain(palletizer);
            foreach (var stack in new[] { "木托盘垛", "钢托盘垛", "塑料托盘垛" }) EngineHost.Prefab(stack).AddComponent<MeshRenderer>();   // the stacks it makes of 8 pallets

            // the pallet lifts (102 with its three decks, 105): legs, beams, lifting tracks with their colliders, the top board
            // and the carrier (载货台), its first child the deck, of rollers as a new lift's type (Roadway) is; their input and output
            foreach (var name in new[] { "提升机-类型2", "提升机-无类型" })
            {
                var lift = Model(name, new Vector3(1.5f, 3, 1.5f), "前左腿", "前右腿", "后左腿", "后右腿", "左下竖梁", "左中竖梁", "左上竖梁", "右下竖梁",
                    "右中竖梁", "右上竖梁", "前下横梁", "后下横梁", "顶板");
                foreach (var track in new[] { "左提升轨道", "右提升轨道" }) Part(lift.transform, track).gameObject.AddComponent<BoxCollider>();
                Ports(lift, (new Vector3(0, 0, -0.75f), 180), (new Vector3(0, 0, 0.75f), 0));
                Renderers(LiftDeck(Part(lift.transform, "载货台/提升机-辊道载货台")).gameObject, "滚筒/滚筒1");
            }
            LiftDeck(EngineHost.Prefab("提升机-链式载货台").transform);
            LiftDeck(EngineHost.Prefab("提升机-链板载货台").transform);
            Renderers(LiftDeck(EngineHost.Prefab("提升机-辊道载货台").transform).gameObject, "滚筒/滚筒1");

            // the forklift roller ground lift (103): a frame round a carrier with three roller rows, its colliders those of its
            // carrier and feet (the clicks they take are the model's), its input and output
            var ground = Model("叉车辊筒地轮顶升", "前左腿", "前右腿", "后左腿", "后右腿", "前左下角", "前右下角", "后左下角",
                "后右下角", "前左上角", "前右上角", "后左上角", "后右上角", "左下竖梁", "左上竖梁", "右下竖梁", "右上竖梁", "左中面", "右中面",
                "载货台/左竖梁", "载货台/右竖梁", "载货台/中中竖梁", "载货台/前左端头", "载货台/前右端头", "载货台/前中端头", "载货台/后左端头",
                "载货台/后右端头", "载货台/后中端头", "载货台/后横梁");
            CarrierAndFeet(ground, new Vector3(1.2f, 0.7f, 1.5f));
            Renderers(ground, "载货台/左滚筒/滚筒", "载货台/中滚筒/滚筒", "载货台/右滚筒/滚筒");
            Ports(ground, (new Vector3(0, 0, -0.75f), 180), (new Vector3(0, 0, 0.75f), 0));

            // the box lift (104): a box of 25 slices with its collider box, a carrier with rollers, its bottom and top interfaces
            var box = Model("箱式提升机", new Vector3(1, 3, 1), "前左下", "前右下", "后左下", "后右下", "前左上", "前右上", "后左上", "后右上", "前左中",
                "前右中", "后左中", "后右中", "前上边", "前下边", "左上边", "左下边", "右上边", "右下边", "后上边", "后下边", "前中面", "后中面", "左中面",
                "右中面", "上中面", "载货台/左竖梁", "载货台/右竖梁", "载货台/地板", "载货台/前左角", "载货台/前右角", "载货台/后左角", "载货台/后右角",
                "载货台/前横梁", "载货台/后横梁");
            Part(box.transform, "碰撞盒").gameObject.AddComponent<BoxCollider>();
            Renderers(box, "载货台/滚筒/滚筒1");
            Ports(box, (new Vector3(0, 0, -0.5f), 180), (new Vector3(0, 0, 0.5f), 0));
        }

        /// <summary>A ground lift's or an outbound station's colliders over its <paramref name="size"/>: its carrier's between its
        /// feet's (0.1 m wide), the clicks they take the model's (a collider of its own would keep theirs from being bound).</summary>
        static void CarrierAndFeet(GameObject model, Vector3 size)
        {
            foreach (var (part, x, width) in new[] { ("载货台", 0f, size.x - 0.2f), ("左支脚碰撞", 0.05f - size.x / 2, 0.1f), ("右支脚碰撞", size.x / 2 - 0.05f, 0.1f) })
            {
                var collider = Part(model.transform, part).gameObject.AddComponent<BoxCollider>();
                (collider.center, collider.size) = (new Vector3(x, 0, 0), new Vector3(width, size.y, size.z));
            }
        }

        /// <summary>A machine's double chain conveyor (链式机(双链)): its legs, feet, beams and corners, and the machine's input and output at its ends.</summary>
        static void Chain(GameObject machine)
        {
            var chain = Part(machine.transform, "链式机(双链)");
            foreach (var part in new[] { "前左腿", "前右腿", "后左腿", "后右腿", "前左脚", "前右脚", "后左脚", "后右脚", "前上横梁", "后上横梁", "左上竖梁",
                "右上竖梁", "前左上角", "前右上角", "后左上角", "后右上角", "前下横梁", "后下横梁" })
                Part(chain, part);
            Ports(machine, (new Vector3(0, 0, -1), 180), (new Vector3(0, 0, 1), 0));
        }

        /// <summary>A lift's deck: its corners, bars, side beams and chain plate (a mesh).</summary>
        static Transform LiftDeck(Transform deck)
        {
            foreach (var part in new[] { "前左角", "前右角", "后左角", "后右角", "前横梁", "后横梁", "左竖梁", "右竖梁" }) Part(deck, part);
            Renderers(deck.gameObject, "中面板");
            return deck;
        }
    }
}
