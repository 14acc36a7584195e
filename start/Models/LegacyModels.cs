// The legacy module's models (bundle "models" of module Scence1, listed in StreamingAssets/Scence1/Scence1.json): a
// blank prefab for each row of the model table, with the parts the legacy editor and preview look up. Equipment
// carries EquipmentData (its class, its motion, its size, its body's collider, an interface point at each end, 接口0
// ahead and 接口1 behind); goods and the other models carry ModelData.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Start
{
    static class LegacyModels
    {
        /// <summary>Puts these prefabs in the asset table, under the names the module lists them by.</summary>
        public static void Add()
        {
            foreach (var row in Rows())
            {
                string name = row[2];
                var prefab = EngineHost.Prefab(name);
                if (row[1] != "equipment")
                {
                    Model(prefab.AddComponent<ModelData>(), name, row[1] == "goods" ? "BaseGoods" : "BaseModel", new Vector3(1.2f, 0.15f, 1));
                    continue;
                }
                var data = prefab.AddComponent<EquipmentData>();
                Model(data, name, "BaseEquipment", new Vector3(1, 0.5f, 2));
                data._MotionClassName = "LineInterfaceEquipmentMotion";
                data._EditDirOfSize = new Vector3Int(0, 0, 1);
                data._InterfaceObjs = new[] { Interface(prefab, 0, 1, 0), Interface(prefab, 1, -1, 180) };
            }
        }

        /// <summary>The model table's rows, columns ID, TYPE, NAME, …: the legacy code reads the name in column 2, as here.</summary>
        internal static IEnumerable<string[]> Rows() =>
            File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Tables", "model.csv")).Skip(1).Select(l => l.Split(','));

        // its collider on its body, a child: the preview finds the device by the name of the collider's parent
        static void Model(ModelData data, string name, string className, Vector3 size)
        {
            (data._Name, data._ClassName, data._DefaultSize) = (name, className, size);
            var body = new GameObject("模型");
            body.transform.SetParent(data.transform, false);
            var collider = body.AddComponent<BoxCollider>();
            (collider.size, collider.center) = (size, new Vector3(0, size.y / 2, 0));
            data._Colliders = new Collider[] { collider };
        }

        static Transform Interface(GameObject prefab, int index, float z, float yaw)
        {
            var point = new GameObject("接口" + index).transform;
            point.SetParent(prefab.transform, false);
            point.SetLocalPositionAndRotation(new Vector3(0, 0, z), Quaternion.Euler(0, yaw, 0));
            return point;
        }
    }
}
