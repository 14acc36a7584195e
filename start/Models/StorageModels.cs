// The build's model prefabs of the spiral elevator, the CTU and the miniload shelves (the partition shelves are the plane
// shelves, row 69; the AGV work area is the area box, row 48).
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void StorageKinds()
        {
            // spiral elevator (110): the pillar, the walking panel and the guard bar (its track, a mesh rebuilt for each angle and
            // height), its bottom (input) and top (output) interfaces, each with its inner beam, panel and outer beam; its
            // colliders the pillar's (1 m across, 8 m high) and the track's (round the climb and its end beams)
            var spiral = Model("螺旋提升机", "柱子", "面板", "护栏");
            spiral.transform.Find("柱子").gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 8, 1);
            foreach (var part in new[] { "面板", "护栏" }) Part(spiral.transform, part).gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            spiral.transform.Find("护栏").gameObject.AddComponent<BoxCollider>().size = new Vector3(2.26f, 7.4f, 2.26f);
            // where its code puts them for its default 7 m climb from 0.75 m up its 8 m pillar, the input at conveyor height
            var ports = Ports(spiral, (new Vector3(-0.827f, -3.485f, -1.127f), 180), (new Vector3(-0.827f, 3.515f, 1.127f), 0));
            foreach (var part in new[] { ports, spiral.transform.Find("面板") }) part.localPosition = new Vector3(0, 0.25f, 0);
            spiral.transform.Find("护栏").localPosition = new Vector3(0, 0.41f, 0);
            foreach (Transform port in ports)
                foreach (var part in new[] { "内梁", "面板", "外梁" }) Part(port, part);

            // CTU (111): its carrier and bottom car (moved down as it grows), its pillar (stretched), its top block (moved up) and
            // the slots of its type 1, the one it starts in (six, 0.6 m apart), each slot added a "CTU货格"
            var ctu = Model("CTU", new Vector3(1.5f, 4.8f, 1.5f), "载货台", "底部小车", "立柱", "顶块");
            var slots = Part(ctu.transform, "货格根节点");
            for (int i = 0; i < 6; i++) Part(slots, "货格" + i).localPosition = new Vector3(0, -1.8f + 0.6f * i, 0);
            EngineHost.Prefab("CTU货格");

            // miniload shelves (112): its interfaces (two a rack), its two racks 1.7 m apart (each a collider over it, 1.2 m deep,
            // 2.5 m long, a level of 1.9 m over 0.75 m legs; its pole pairs at its corners, a bar a level, its end frames: two
            // sides and two ends), the root of its goods, its collider over the racks and the aisle between them
            var miniload = Model("Miniload货架", "接口");
            Ports(miniload, (new Vector3(-1.45f, 0, -1.35f), 180), (new Vector3(-1.45f, 0, 1.35f), 0), (new Vector3(1.45f, 0, -1.35f), 180),
                (new Vector3(1.45f, 0, 1.35f), 0));
            foreach (var (rack, x) in new[] { ("货架1", -1.45f), ("货架2", 1.45f) })
            {
                var frame = Part(miniload.transform, rack);
                frame.localPosition = new Vector3(x, 0, 0);
                frame.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.2f, 2.65f, 2.5f);
                Renderers(miniload, rack + "/立杆/立杆1", rack + "/立杆/立杆2", rack + "/立杆/立杆3", rack + "/立杆/立杆4", rack + "/横杆/横杆1",
                    rack + "/端头/左侧", rack + "/端头/右侧", rack + "/端头/前端", rack + "/端头/后端");
                foreach (var (part, at) in new[] { ("立杆/立杆1", new Vector3(-0.6f, 0, -1.25f)), ("立杆/立杆2", new Vector3(0.6f, 0, -1.25f)),
                    ("立杆/立杆3", new Vector3(-0.6f, 0, 1.25f)), ("立杆/立杆4", new Vector3(0.6f, 0, 1.25f)), ("横杆/横杆1", new Vector3(0, -0.575f, 0)),
                    ("端头/左侧", new Vector3(-0.6f, 0, 0)), ("端头/右侧", new Vector3(0.6f, 0, 0)), ("端头/前端", new Vector3(0, 0, -1.25f)),
                    ("端头/后端", new Vector3(0, 0, 1.25f)) })
                    frame.Find(part).localPosition = at;
            }
            Part(miniload.transform, "存货点").gameObject.AddComponent<BoxCollider>().size = new Vector3(4.1f, 2.65f, 2.5f);
        }
    }
}
