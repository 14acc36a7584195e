/*
 * Builds and wires test rigs of ChangeDataSave pieces under this object. Pieces are keyed by
 * GameObject name in objs, so end caps can be looked up by name. IntestObj attaches a
 * ChangeDataSave to each child of a given transform and fills it through
 * LoadModelDeformationParameters, then in a second pass sets each piece's per-axis end-cap lists
 * via GetEndCap. EZTest instead builds pieces in code with BuildModel and BuildModel2, registers
 * every child with AddDictionary, and then links end caps with the AddObjData methods, so those
 * calls must follow the build and registration steps. Registered names must be unique because objs
 * is a Dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ChangeTransform
{
    public class BuildModeTest : MonoBehaviour
    {
        public GameObject objPF;
        /// <summary>
        /// Registry of pieces keyed by GameObject name. Both IntestObj and AddDictionary insert
        /// with Dictionary.Add, so a name already present throws ArgumentException, and every
        /// end-cap lookup in this class goes through this map.
        /// </summary>
        public Dictionary<string, ChangeDataSave> objs = new Dictionary<string, ChangeDataSave>();
        void Start()
        {
        }

        /// <summary>
        /// Registers each direct child of tPF that has no ChangeDataSave yet, then resolves end
        /// caps in a separate loop, so a child can name a sibling that comes later in the child
        /// order. Children that already carry the component are logged and skipped, and this call
        /// neither registers them nor gives them end caps.
        /// </summary>
        public void IntestObj(Transform tPF)
        {
            List<string> tempName = new List<string>();
            for (int i = 0; i < tPF.childCount; i++)
            {
                Transform t = tPF.GetChild(i);
                Debug.Log("开始添加：" + t.name + "(" + t.parent.name + ")");
                if (t.GetComponent<ChangeDataSave>() == null)
                {
                    t.gameObject.AddComponent<ChangeDataSave>();
                    ChangeDataSave dataSave = t.GetComponent<ChangeDataSave>();
                    LoadModelDeformationParameters.AddInformation(dataSave, t.name, t.parent.name);
                    objs.Add(t.name, dataSave);
                    // Only names added in this call are remembered, so the second pass leaves
                    // earlier registrations untouched.
                    tempName.Add(t.name);
                }
                else
                {
                    Debug.LogError("已添加脚本，不用初始化");
                }
            }
            for (int i = 0; i < tempName.Count; i++)
            {
                if (objs.ContainsKey(tempName[i]))
                {
                    // Each axis list is replaced, not appended to, with the pieces that GetEndCap
                    // resolves from what GteEndCap returns for this parent, child and axis. Every
                    // name that comes back must already be a key in objs.
                    objs[tempName[i]].xEndCap = GetEndCap(LoadModelDeformationParameters.GteEndCap(objs[tempName[i]].transform.parent.name, objs[tempName[i]].gameObject.name, ChangeScale.AxisType.X));
                    objs[tempName[i]].yEndCap = GetEndCap(LoadModelDeformationParameters.GteEndCap(objs[tempName[i]].transform.parent.name, objs[tempName[i]].gameObject.name, ChangeScale.AxisType.Y));
                    objs[tempName[i]].zEndCap = GetEndCap(LoadModelDeformationParameters.GteEndCap(objs[tempName[i]].transform.parent.name, objs[tempName[i]].gameObject.name, ChangeScale.AxisType.Z));
                }
            }
        }

        /// <summary>
        /// Turns piece names into their registered ChangeDataSave components in the given order. A
        /// null array gives an empty list and null entries are skipped. A name that is not a key in
        /// objs makes the indexer throw KeyNotFoundException, so every referenced piece must be
        /// registered first. Repeated names give repeated entries.
        /// </summary>
        public List<ChangeDataSave> GetEndCap(params string[] name)
        {
            List<ChangeDataSave> endCaps = new List<ChangeDataSave>();
            if (name != null)
            {
                for (int i = 0; i < name.Length; i++)
                {
                    // The value check covers pieces that AddDictionary stored without a
                    // ChangeDataSave, whose entry is null.
                    if (name[i] != null && objs[name[i]] != null)
                        endCaps.Add(objs[name[i]]);
                }
            }
            return endCaps;
        }
        /// <summary>
        /// The order here matters. AddDictionary only sees children that the two BuildModel calls
        /// have already created, and the AddObjData calls silently do nothing for names not yet in
        /// objs. Each X bar gets 原点 and X2 as its X end caps, Y1 and Y22 get 原点 and Y2, and Z1 gets
        /// 原点 and Z2.
        /// </summary>
        private void EZTest()
        {


            // Loads the model data for "托盘辊道机" and logs values read from it; nothing from it feeds
            // the build steps below.
            LoadModelDeformationParameters.LoadModelData("托盘辊道机", false);
            var t = LoadModelDeformationParameters.saveData[LoadModelDeformationParameters.GetKeyNameToModeName("托盘辊道机")];
            Debug.Log(t.GetColun);
            Debug.Log(t.GetValue(1, "Name"));
            BuildModel();
            BuildModel2();
            AddDictionary();
            AddObjDataX("X1", "原点", "X2");
            AddObjDataX("X11", "原点", "X2");
            AddObjDataX("X111", "原点", "X2");
            AddObjDataX("X1111", "原点", "X2");
            AddObjDataX("X11111", "原点", "X2");
            AddObjDataY("Y1", "原点", "Y2");
            AddObjDataY("Y22", "原点", "Y2");
            AddObjDataZ("Z1", "原点", "Z2");
        }
        /// <summary>
        /// Creates seven pieces from objPF as children of this object: a red fixed 原点 corner at
        /// (-3.5,-3.5,-3.5), and along each axis a blue bar that may deform on that axis plus a
        /// green fixed end piece. With a one-unit prefab, X1 at x 0 with scale 6 spans x -3 to 3.
        /// That places it between 原点 (x -4 to -3) and X2, which sits at 4.5 with scale 3 (x 3 to
        /// 6), so the bar touches both its end caps. Y and Z repeat this layout, and every piece
        /// gets thickness 0.5 on each axis.
        /// </summary>
        public void BuildModel()
        {

            {
                GameObject g1 = Instantiate(objPF);
                g1.transform.SetParent(this.transform);

                g1.transform.localPosition = new Vector3(-3.5f, -3.5f, -3.5f);//当前点
                g1.transform.localScale = new Vector3(1, 1f, 1f);
                // Reading .material gives this renderer its own material instance, so the colour
                // change does not affect other pieces.
                g1.GetComponent<MeshRenderer>().material.color = Color.red;
                // This name is the key used by AddDictionary and the AddObjData calls, so it must
                // match those strings exactly.
                g1.name = "原点";
                ChangeDataSave dataSave = g1.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                // 原点 has all three deformation flags off, so it stays fixed and serves as the
                // shared end cap for every bar.
                dataSave.xDeformation = false;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }
            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);
                g.transform.localPosition = new Vector3(0, -3.5f, -3.5f);//当前点
                g.transform.localScale = new Vector3(6, 1f, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "X1";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = true;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }

            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);
                g.transform.localPosition = new Vector3(4.5f, -3.5f, -3.5f);//当前点
                g.transform.localScale = new Vector3(3, 1f, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.green;
                g.name = "X2";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }

            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);

                g.transform.localPosition = new Vector3(-3.5f, 0, -3.5f);//当前点
                g.transform.localScale = new Vector3(1f, 6, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "Y1";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = true;
                dataSave.zDeformation = false;
            }

            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);

                g.transform.localPosition = new Vector3(-3.5f, 4.5f, -3.5f);//当前点
                g.transform.localScale = new Vector3(1f, 3f, 1);
                g.GetComponent<MeshRenderer>().material.color = Color.green;
                g.name = "Y2";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }

            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);

                g.transform.localPosition = new Vector3(-3.5f, -3.5f, 0);//当前点
                g.transform.localScale = new Vector3(1, 1, 6f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "Z1";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = false;
                dataSave.zDeformation = true;
            }

            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);

                g.transform.localPosition = new Vector3(-3.5f, -3.5f, 4.5f);//当前点
                g.transform.localScale = new Vector3(1f, 1f, 3);
                g.GetComponent<MeshRenderer>().material.color = Color.green;
                g.name = "Z2";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }
        }

        /// <summary>
        /// Adds a second set of pieces beside those from BuildModel. Y22 is a blue 3 by 6 panel at
        /// x 4.5 that may deform along Y, and Y32 is a red fixed piece above it at y 4.5. Four more
        /// X-deformable bars, X11 to X11111, are stacked at y -2, -0.5, 1 and 2.5, each 1.5 apart,
        /// with the same length and x position as X1. AddDictionary registers these along with
        /// every other child.
        /// </summary>
        public void BuildModel2()
        {
            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);

                g.transform.localPosition = new Vector3(4.5f, 0, -3.5f);//当前点
                g.transform.localScale = new Vector3(3, 6, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "Y22";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = true;
                dataSave.zDeformation = false;
            }

            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);

                g.transform.localPosition = new Vector3(4.5f, 4.5f, -3.5f);//当前点
                g.transform.localScale = new Vector3(3, 3, 1);
                g.GetComponent<MeshRenderer>().material.color = Color.red;
                g.name = "Y32";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = false;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }


            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);
                g.transform.localPosition = new Vector3(0, -2, -3.5f);//当前点
                g.transform.localScale = new Vector3(6, 1f, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "X11";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = true;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }


            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);
                g.transform.localPosition = new Vector3(0, -0.5f, -3.5f);//当前点
                g.transform.localScale = new Vector3(6, 1f, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "X111";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = true;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }


            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);
                g.transform.localPosition = new Vector3(0, 1, -3.5f);//当前点
                g.transform.localScale = new Vector3(6, 1f, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "X1111";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = true;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }


            {
                GameObject g = Instantiate(objPF);
                g.transform.SetParent(this.transform);
                g.transform.localPosition = new Vector3(0, 2.5f, -3.5f);//当前点
                g.transform.localScale = new Vector3(6, 1f, 1f);
                g.GetComponent<MeshRenderer>().material.color = Color.blue;
                g.name = "X11111";
                ChangeDataSave dataSave = g.AddComponent<ChangeDataSave>();
                dataSave.thickness = new Vector3(0.5f, 0.5f, 0.5f);
                dataSave.xDeformation = true;
                dataSave.yDeformation = false;
                dataSave.zDeformation = false;
            }
        }

        /// <summary>
        /// Registers every direct child of this object by name, including any without a
        /// ChangeDataSave, which are stored with a null value. It throws ArgumentException on a
        /// repeated child name or on a name already registered, so it must run once, after the
        /// pieces are built.
        /// </summary>
        public void AddDictionary()
        {
            for (int i = 0; i < this.transform.childCount; i++)
            {
                objs.Add(this.transform.GetChild(i).name, this.transform.GetChild(i).GetComponent<ChangeDataSave>());

            }
        }

        /// <summary>
        /// Appends the pieces named d1 and d2 to thisName's X end caps, skipping any name not in
        /// objs and doing nothing when thisName itself is missing. Unlike IntestObj it adds to the
        /// existing list, so calling it twice for the same piece repeats the entries.
        /// </summary>
        public void AddObjDataX(string thisName, string d1, string d2)
        {
            if (objs.ContainsKey(thisName))
            {
                if (objs.ContainsKey(d1))
                {
                    objs[thisName].xEndCap.Add(objs[d1]);
                }
                if (objs.ContainsKey(d2))
                {
                    objs[thisName].xEndCap.Add(objs[d2]);
                }
            }
        }
        /// <summary>
        /// Same as AddObjDataX, but for the Y end-cap list.
        /// </summary>
        public void AddObjDataY(string thisName, string d1, string d2)
        {
            if (objs.ContainsKey(thisName))
            {
                if (objs.ContainsKey(d1))
                {
                    objs[thisName].yEndCap.Add(objs[d1]);
                }
                if (objs.ContainsKey(d2))
                {
                    objs[thisName].yEndCap.Add(objs[d2]);
                }
            }
        }

        /// <summary>
        /// Same as AddObjDataX, but for the Z end-cap list.
        /// </summary>
        public void AddObjDataZ(string thisName, string d1, string d2)
        {
            if (objs.ContainsKey(thisName))
            {
                if (objs.ContainsKey(d1))
                {
                    objs[thisName].zEndCap.Add(objs[d1]);
                }
                if (objs.ContainsKey(d2))
                {
                    objs[thisName].zEndCap.Add(objs[d2]);
                }
            }
        }


        void Update()
        {

        }
    }
}
