// The build's model prefabs: blank art with the parts, materials, colliders and interface points the code looks up.
// A model of the table is a box of its row's size in the main colour (主色); "接口" holds its interface points, each
// facing out of the model; the other parts are named as the deformations, motions and animators find them.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            Conveyors();
            Carriers();
            Shelves();
            Others();
            Transfers();
            Turning();
            Machines();
            StorageKinds();
            Goods();
            // Resources "Model/路径点标注": the numbered marker of a path point; "Model/AreaRing": the ring round a selected arm's reach
            Part(EngineHost.Prefab("Model/路径点标注").transform, "Number").gameObject.AddComponent<TMPro.TextMeshPro>();
            EngineHost.Prefab("Model/AreaRing").AddComponent<MeshRenderer>();
        }

        // the roller conveyors (rows 8, 18, 20): rollers under 滚筒 (the first one copied as the length grows), legs, feet and
        // beams moved and stretched with the size, the rear (input) and front (output) interfaces under a collider as long as it
        static void Conveyors()
        {
            foreach (var (name, length) in new[] { ("直线输送线", 2f), ("AGV停靠站", 1.5f), ("取货工位", 1.5f) })
            {
                var model = Model(name, new Vector3(1, 0.7f, length), "前左腿", "前右腿", "后左腿", "后右腿", "前左脚", "前右脚", "后左脚",
                    "后右脚", "前上横梁", "后上横梁", "左上竖梁", "右上竖梁", "前下横梁", "后下横梁");
                Renderers(model, "滚筒/滚筒1");
                Ports(model, (new Vector3(0, 0, -length / 2), 180), (new Vector3(0, 0, length / 2), 0))
                    .gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, length);
            }
        }

        // the carriers: the AGVs (the body, clear of the floor where the AGVs look for each other when they turn; the mast,
        // whose collider gives the fork's height; the carriage); the linear and the
        // circular RGV: their tracks, their interfaces on both sides, their cars on the deck (载货台), a car being a box of
        // 25 slices with rollers or a chain plate, the circular one's car holding the goods (辅色占位)
        static void Carriers()
        {
            foreach (var name in new[] { "AGV小车", "叉式agv", "辊道AGV", "链式AGV", "潜伏式AGV", "箱式辊道AGV", "搬运AGV" })
            {
                var agv = Model(name, new Vector3(1, 1.6f, 1.8f), "提升结构", "载货台");
                agv.GetComponent<BoxCollider>().center = new Vector3(0, 0.2f, 0);
                agv.transform.Find("提升结构").gameObject.AddComponent<BoxCollider>();
            }
            // the cars a shuttle's car type swaps in, each with the root a circular shuttle's car carries its goods under
            Part(RollerCar(EngineHost.Prefab("辊道穿梭车")).transform, "辅色占位");
            Part(Car(EngineHost.Prefab("链式穿梭车")).transform, "辅色占位");

            var linear = Model("水平平移车", new Vector3(1.5f, 0.5f, 15), "往复式穿梭车轨道01", "往复式穿梭车轨道02", "往复式穿梭车轨道端头01",
                "往复式穿梭车轨道端头02", "往复式穿梭车轨道端头03", "往复式穿梭车轨道端头04");
            Ports(linear, (new Vector3(-0.75f, 0, -6.5f), -90), (new Vector3(-0.75f, 0, 6.5f), -90), (new Vector3(0.75f, 0, -6.5f), 90),
                (new Vector3(0.75f, 0, 6.5f), 90));
            RollerCar(Part(linear.transform, "载货台/辊道穿梭车").gameObject);

            var circular = Model("环形穿梭车", new Vector3(3.5f, 0.9f, 25), "左外轨道", "左内轨道", "右外轨道", "右内轨道");
            foreach (var track in new[] { "前外轨道", "前内轨道", "后外轨道", "后内轨道" })
                Part(circular.transform, track).gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            Ports(circular, (new Vector3(-1.75f, 0, 2), -90), (new Vector3(1.75f, 0, 2), 90), (new Vector3(-1.75f, 0, -2), -90),
                (new Vector3(1.75f, 0, -2), 90));
            Part(RollerCar(Part(circular.transform, "载货台/辊道穿梭车").gameObject).transform, "辅色占位");
        }

        /// <summary>An RGV's car: its collider, its 25 slices (corners, edges, faces) moved and stretched with its size.</summary>
        static GameObject Car(GameObject car)
        {
            car.AddComponent<BoxCollider>();
            foreach (var slice in new[] { "前左下", "前右下", "后左下", "后右下", "前左上", "前右上", "后左上", "后右上", "前左中", "前右中", "后左中",
                "后右中", "前上边", "前下边", "左上边", "左下边", "右上边", "右下边", "后上边", "后下边", "前中面", "后中面", "左中面", "右中面" })
                Part(car.transform, slice);
            Renderers(car, "上中面");
            return car;
        }

        /// <summary>A car with rollers, the first one copied as it widens.</summary>
        static GameObject RollerCar(GameObject car)
        {
            Renderers(Car(car), "滚筒/滚筒1");
            return car;
        }

        // the shelves: each holds its part templates (copied as it grows, a mesh each), the root its goods are stored under
        // (存货点, its collider spanning them) and the roots of the devices it adds; its pillars' template is 立柱1 (the pool
        // keeps copies under their name, and 立柱 is row 3's model)
        static void Shelves()
        {
            // stacker shelves (row 35): pillars, beams, top bars and interfaces at its defaults (3 levels of 1.9 m over 0.75 m
            // legs, racks 1.2 m wide by a 1.4 m aisle, 2.6 m deep); a stacker crane (row 1) per aisle, its tracks, bases,
            // pillars and carriage with guards and forks stretched with the shelf: as placed, that of its one aisle at its
            // middle, 2 m higher than the shelf, its tracks 10.73 m longer than it is deep (its forks, as wide as the 1.4 m
            // aisle and as long as its 1 m goods take, are the row's)
            var stacker = Model("堆垛机货架", "存货点", "提升机根节点", "接口");
            Renderers(stacker, "立柱根节点/立柱1", "顶部竖向固定杆/杆", "顶部横向固定杆/杆", "横杆根节点/横杆", "竖杆根节点/竖杆");
            var size = Rack(stacker, new Vector3(1.2f, 1.9f, 2.6f), 1.4f, 3, 0.75f, 0, true);
            var crane = Crane(Model("堆垛机", new Vector3(1.5f, 10, 3)));
            Ports(crane, (new Vector3(0, 0, -1.5f), 180), (new Vector3(0, 0, 1.5f), 0));
            var stretch = new ECS.DeformationFuncs.ForkStacker_Def();   // as StackerFrameShelvesDeformation stretches one it adds
            stretch.OnInitialized();
            stretch.Call_OnEnterTheFuncs(Copy(crane, stacker.transform.Find("提升机根节点"), default), 16, 27);
            stretch.SetTheDeformationPartsLength(26.67f, 15.066f);
            stretch.Call_SetTheTrackLength(size.z + 10.73f);
            stretch.Call_SetTheHeightOfForkStacker(size.y + 2);

            // multi-shuttle shelves (row 68): tracks, pillars, pallet boards, buffer stations, end frames; goods lifts and
            // car lifts with their carriers, the cars with their forks; its interfaces, two an aisle at its goods lifts,
            // face out of its front as the first one does
            var multi = Model("多穿货架", "存货点", "小车根节点", "多穿库提升机", "小车换层提升机");
            Renderers(multi, "主轨道/轨道", "立柱/立柱1", "载货托板/托板", "缓存台/缓存台/边框1", "缓存台/缓存台/边框2", "缓存台/缓存台/65滚筒", "端头架/梁");
            multi.transform.Find("主轨道").gameObject.AddComponent<BoxCollider>();
            Ports(multi, (new Vector3(-1.2f, 0, -4.54f), 180), (new Vector3(1.2f, 0, -4.54f), 180));
            foreach (var part in new[] { "边框1", "边框2", "65滚筒", "方杆", "107滚筒", "链式托架" })
                EngineHost.Prefab(part).AddComponent<MeshRenderer>();
            foreach (var lift in new[] { "多穿库提升机", "小车换层提升机", "库内提升机" }) Lift(lift);
            var car = EngineHost.Prefab("库内穿梭车").transform;
            foreach (var fork in new[] { "外叉", "内叉/左", "内叉/右" }) Part(car, fork);

            // parent-child car shelves (row 66): tracks, beams, pillars, pallet racks; hoists in the shelf and car lifts
            // with their carriers; the parent car with its carrier, its jack and its child car; the interfaces of its one
            // aisle (a hoist each, as many as its adsorption row starts with), turned out of its front as its deformation
            // builds them: two bars, six rollers, the arrow patch and a chain bracket a level
            var parentChild = Model("子母车货架", "存货点", "小车根节点", "库内提升机", "小车换层提升机");
            Renderers(parentChild, "主轨道/轨道", "连接竖梁/梁", "立柱/立柱1", "托盘架/架");
            parentChild.transform.Find("主轨道").gameObject.AddComponent<BoxCollider>();
            foreach (var (name, side) in new[] { ("0-0", -1), ("0-1", 1) })
            {
                var port = Part(parentChild.transform, "接口/" + name);
                port.localPosition = new Vector3(-4.2f + 1.38f * side, 0, -3.75f);
                port.localRotation = Quaternion.Euler(0, 180, 0);
                Transform Add(string part, Vector3 at) => Copy(EngineHost.LoadAsset<GameObject>(part), port, at);
                foreach (var x in new[] { 0.52f, -0.52f }) Add("方杆", new Vector3(x, -0.03f, -0.6f)).localScale = new Vector3(0.05f, 0.1f, 1);
                for (int i = 0; i < 6; i++) Add("107滚筒", new Vector3(0, -0.02f, -1 + 0.15f * i));
                var patch = Add("Model/面片", new Vector3(0, 0.02f, -0.1f));
                (patch.localScale, patch.localRotation) = (new Vector3(0.5f, 0.5f, 1), Quaternion.Euler(90, 0, 0));
                foreach (var z in new[] { -1.1f, -0.05f })
                {
                    var bracket = Add("链式托架", new Vector3(-0.05f * side, -0.03f, z));
                    (bracket.localScale, bracket.localRotation) = (new Vector3(0.05f, 0.1f, 1.4f), Quaternion.Euler(0, 90, 0));
                }
            }
            var parentCar = EngineHost.Prefab("子母车").transform;
            foreach (var part in new[] { "载货台", "顶升", "子车" }) Part(parentCar, part);

            // four-way shuttle grid (row 34): main and cross tracks, beams, pillars, pallet brackets laid out as its
            // deformation lays them out for its default grid (9 columns of 1.3 m, 10 rows of 1.5 m, a level of 1.9 m on
            // 0.55 m legs: 11.7 × 2.45 × 15 m, the collider's size; its floor 0.675 m below its middle): a main track pair
            // 3 columns in, a bracket pair a row but the first, 3 columns wide left of the main tracks and 5 right of them;
            // the lifts its grid editor places, each adding its interface; a shuttle per track area, its wheel sets, its jack
            var fourWay = Model("四向穿梭车货架", "存货点", "小车根节点", "库内提升机");
            Renderers(fourWay, "主轨道/轨道", "次轨道/轨道", "连接竖梁/梁", "立柱/立柱1", "托盘架/架");
            fourWay.transform.Find("主轨道").gameObject.AddComponent<BoxCollider>().size = new Vector3(11.7f, 2.45f, 15);
            Part(fourWay.transform, "接口").localPosition = new Vector3(0, -0.675f, 0);
            Lay(fourWay, "立柱/立柱1", 110, i => (new Vector3(-5.85f + 1.3f * (i % 10), 0, -7.5f + 1.5f * (i / 10)), new Vector3(0.1f, 2.45f, 0.1f)));
            Lay(fourWay, "连接竖梁/梁", 10, i => (new Vector3(-5.85f + 1.3f * i, -0.675f, 0), new Vector3(0.05f, 0.05f, 15)));
            Lay(fourWay, "次轨道/轨道", 20, i => (new Vector3(0, -0.675f, -7.25f + 1.5f * (i / 2) + i % 2), new Vector3(11.7f, 0.05f, 0.05f)));
            Lay(fourWay, "主轨道/轨道", 2, i => (new Vector3(-1.8f + i, -0.675f, 0), new Vector3(0.05f, 0.05f, 15)));
            Lay(fourWay, "托盘架/架", 28, i => (new Vector3(i < 14 ? -3.9f : 2.6f, -0.575f, -5.8f + 1.5f * (i % 14 / 2) + 1.1f * (i % 2) + (i % 14 < 12 ? 0 : 1.5f)),
                new Vector3(i < 14 ? 3.9f : 6.5f, 0.25f, 0.05f)));
            var shuttle = EngineHost.Prefab("四向穿梭车").AddComponent<sxRgv>();
            foreach (var wheels in new[] { "x", "z", "ding" }) Build.Set(shuttle, wheels, Part(shuttle.transform, wheels).gameObject);
        }

        /// <summary>A stacker crane: its tracks, bases, pillars and carriage with guards and forks, stretched with its shelf.</summary>
        static GameObject Crane(GameObject crane)
        {
            foreach (var part in new[] { "地轨", "天轨", "地轨端头-A", "地轨端头-B", "底座-前", "底座-中", "底座-后", "顶座-前", "顶座-中", "顶座-后",
                "立柱-1", "立柱-2", "动力部分", "爬篓", "载货台/前护栏", "载货台/上护栏", "载货台/后护栏", "载货台/底板", "载货台/前外货叉",
                "载货台/后外货叉", "载货台/前中货叉", "载货台/后中货叉", "载货台/前内货叉", "载货台/后内货叉" })
                Part(crane.transform, part);
            return crane;
        }

        /// <summary>The part at <paramref name="path"/> and copies of it after it, COUNT in all, the i-th where and as large as
        /// <paramref name="laid"/> gives.</summary>
        static void Lay(GameObject model, string path, int count, System.Func<int, (Vector3 at, Vector3 scale)> laid)
        {
            var part = model.transform.Find(path);
            for (int i = 1; i < count; i++) Copy(part.gameObject, part.parent, default);
            for (int i = 0; i < count; i++) (part.parent.GetChild(i).localPosition, part.parent.GetChild(i).localScale) = laid(i);
        }

        /// <summary>A copy of <paramref name="template"/> under <paramref name="parent"/>, named as it, at <paramref name="at"/>.</summary>
        static Transform Copy(GameObject template, Transform parent, Vector3 at)
        {
            var copy = Object.Instantiate(template, parent).transform;
            copy.name = template.name;
            copy.localPosition = at;
            return copy;
        }

        /// <summary>A shelf as CommonShelvesDeformation lays it out at its row's defaults: one aisle between two racks grid.x wide,
        /// one row grid.z deep, levels grid.y high over its legs; its pillars at the racks' edges, its top bars, the boards or
        /// the beams along and across its racks on each level but the <paramref name="bare"/> ones at its foot, 存货点's
        /// collider over it all, and where a crane serves it the interfaces at each rack's two ends.</summary>
        static Vector3 Rack(GameObject shelf, Vector3 grid, float aisle, int levels, float legs, int bare, bool ports)
        {
            var size = new Vector3(2 * grid.x + aisle, grid.y * levels + legs, grid.z);
            float x = size.x / 2, mid = x - grid.x / 2, end = size.z / 2, top = size.y / 2;
            float[] edges(float inset) => new[] { -x + inset, -x + grid.x - inset, x - grid.x + inset, x - inset };
            var heights = new float[levels - bare];
            for (int i = 0; i < heights.Length; i++) heights[i] = legs - top - 0.015f + (bare + i) * grid.y;
            Lay(shelf, "立柱根节点", new Vector3(0.04f, size.y, 0.04f), edges(0.02f), new[] { 0f }, new[] { -end, end });
            Lay(shelf, "顶部竖向固定杆", new Vector3(0.06f, 0.03f, size.z + 0.06f), edges(0.03f), new[] { top }, new[] { 0f });
            Lay(shelf, "顶部横向固定杆", new Vector3(grid.x - 0.06f, 0.03f, 0.06f), new[] { -mid, mid }, new[] { top }, new[] { -end, end });
            Lay(shelf, "隔板", new Vector3(grid.x, 0.03f, size.z), new[] { -mid, mid }, heights, new[] { 0f });
            Lay(shelf, "竖杆根节点", new Vector3(0.04f, 0.03f, size.z), edges(0.02f), heights, new[] { 0f });
            Lay(shelf, "横杆根节点", new Vector3(grid.x, 0.03f, 0.04f), new[] { -mid, mid }, heights, new[] { -end, end });
            shelf.transform.Find("存货点").gameObject.AddComponent<BoxCollider>().size = size;
            if (ports)
                Ports(shelf, (new Vector3(-mid, 0, -end - 0.1f), 180), (new Vector3(-mid, 0, end + 0.1f), 0), (new Vector3(mid, 0, -end - 0.1f), 180),
                    (new Vector3(mid, 0, end + 0.1f), 0));
            return size;
        }

        /// <summary>The template under the shelf's root of that name (where it has one) and its copies, one at each place of
        /// xs × ys × zs, at that scale.</summary>
        static void Lay(GameObject shelf, string root, Vector3 scale, float[] xs, float[] ys, float[] zs)
        {
            var parent = shelf.transform.Find(root);
            if (parent == null) return;
            int n = ys.Length * zs.Length;
            Lay(shelf, root + "/" + parent.GetChild(0).name, xs.Length * n,
                i => (new Vector3(xs[i / n], ys[i / zs.Length % ys.Length], zs[i % zs.Length]), scale));
        }

        /// <summary>A lift: its carrier (载货台), its legs, beams, tracks and top board stretched with the shelf's height.</summary>
        static void Lift(string name)
        {
            var lift = EngineHost.Prefab(name).transform;
            foreach (var part in new[] { "载货台", "前左腿", "前右腿", "后左腿", "后右腿", "左下竖梁", "左中竖梁", "左上竖梁", "右下竖梁", "右中竖梁",
                "右上竖梁", "前下横梁", "后下横梁", "左提升轨道", "右提升轨道", "顶板" })
                Part(lift, part);
        }

        // the goods the paths carry and the shelves store, and their pallets; those of the library (rows 200-207) with a collider
        // of their row's size, which their carriers switch off
        static void Goods()
        {
            foreach (var name in new[] { "纸箱", "木托盘-料箱垛", "木托盘-纸箱垛", "塑料托盘-纸箱垛", "钢托盘-料箱垛", "钢托盘-纸箱垛" })
                EngineHost.Prefab(name).AddComponent<MeshRenderer>();
            foreach (var (name, size) in new[] { ("木托盘", new Vector3(1, 0.15f, 1.2f)), ("塑料托盘", new Vector3(1, 0.15f, 1.2f)),
                ("钢托盘", new Vector3(1, 0.15f, 1.2f)), ("标准托盘", new Vector3(1, 0.15f, 1.2f)), ("塑料托盘-料箱垛", new Vector3(1, 1.35f, 1.2f)),
                ("料箱", new Vector3(0.4f, 0.3f, 0.6f)), ("潜伏式AGV货架", new Vector3(1, 0.3f, 1)), ("潜伏式AGV站台", new Vector3(1.2f, 0.5f, 1.2f)) })
                EngineHost.Prefab(name).AddComponent<MeshRenderer>().gameObject.AddComponent<BoxCollider>().size = size;
        }

        /// <summary>A model of the table under its NAME: a box of <paramref name="size"/> (m) in the main colour, with the named parts.</summary>
        static GameObject Model(string name, Vector3 size, params string[] parts)
        {
            var model = Model(name, parts);
            model.AddComponent<BoxCollider>().size = size;
            return model;
        }

        /// <summary>A model in the main colour whose collider is one of its parts, sized by its deformation.</summary>
        static GameObject Model(string name, params string[] parts)
        {
            var model = EngineHost.Prefab(name);
            Paint(model, "主色");
            foreach (var part in parts) Part(model.transform, part);
            return model;
        }

        /// <summary>The part at <paramref name="path"/> (a/b for nested ones) under root, made where missing.</summary>
        static Transform Part(Transform root, string path)
        {
            foreach (var step in path.Split('/'))
                root = root.Find(step) ?? Build.Child<Transform>(root.gameObject, step);
            return root;
        }

        /// <summary>Parts with a mesh (templates the code copies, parts it colours), each in a material of its name: the copies
        /// take the template's material, and the models' code reads the name of each material of its parts.</summary>
        static void Renderers(GameObject model, params string[] parts)
        {
            foreach (var part in parts) Paint(Part(model.transform, part).gameObject, part.Split('/')[^1]);
        }

        /// <summary>A mesh in a material of that name.</summary>
        static void Paint(GameObject part, string material) =>
            part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = material };

        /// <summary>The interface points under "接口": where each is and which way it faces (degrees about the vertical, 0 = +z).</summary>
        static Transform Ports(GameObject model, params (Vector3 at, float yaw)[] points)
        {
            var root = Part(model.transform, "接口");
            foreach (var (at, yaw) in points)
            {
                var point = new GameObject("接口").transform;
                point.SetParent(root, false);
                point.localPosition = at;
                point.localRotation = Quaternion.Euler(0, yaw, 0);
            }
            return root;
        }
    }
}
