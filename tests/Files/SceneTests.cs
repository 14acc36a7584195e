/*
 * Drives a project's scene manager through the UI harness and the binary scene reader and writer
 * of BinaryFileManager. SceneManager builds a project with stub scene files whose write times set
 * their order, then opens its scene manager; Slots and Slot read the listed scenes back in list
 * order. Place and ConveyorLine build entities, conveyor links, a path and a colour that the save
 * tests write, reopen and compare, down to the file's bytes. AsVersion rewrites a version-32 file
 * into older layouts so one theory can check each branch of the reader's version dispatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ECS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Files
{
    /// <summary>The scene manager of a project: its scenes listed, searched, renamed and deleted; a scene saved to its .zh
    /// file with a thumbnail and read back; a new scene; a scene file imported; the reader's version dispatch.</summary>
    public class SceneTests : IDisposable
    {
        /// <summary>
        /// Collects the tips shown during a test as text in Seen, which the rename and delete tests
        /// compare; xUnit builds one instance per test and calls Dispose after it, so no test sees
        /// another's tips.
        /// </summary>
        readonly Tips tips = new Tips();
        public void Dispose() => tips.Dispose();

        /// <summary>Behind the login, a new project 仓库A holding the scenes a last run saved (one with its image), its
        /// scene manager opened from its row.</summary>
        SceneMgrPanel SceneManager(params string[] scenes)
        {
            Player.BehindLogin();
            Player.Press("AddProjectBtn");
            Player.Type("NewProjectAddWindow/NameInput", "仓库A");
            Player.Press("NewProjectAddWindow/SaveBtn");
            var project = GlobalData._ProjectPath + "仓库A/";
            for (int i = 0; i < scenes.Length; i++)
            {
                // Each stub holds only four bytes, the version 32 as a little-endian uint, the
                // same first field the save test reads back from a real file.
                File.WriteAllBytes(project + scenes[i] + ".zh", new byte[] { 32, 0, 0, 0 });
                // The write times run from scenes.Length minutes ago up to one minute ago, so the
                // first name is the oldest: with six scenes, the first gets -6 minutes and the
                // last -1, the order the five-to-a-row test expects.
                File.SetLastWriteTime(project + scenes[i] + ".zh", DateTime.Now.AddMinutes(i - scenes.Length));
            }
            // Only the first scene gets an image, a 4 x 2 PNG, whose width of 4 the listing test
            // later reads back from the project's thumbnail.
            File.WriteAllBytes(project + scenes[0] + ".png", new Texture2D(4, 2).EncodeToPNG());
            Player.Type("SearchInput", "");                               // the list read again
            var row = Player.Top.GetComponentInChildren<ProjectItemCellView>();
            // The row's count must already include the stub files, which shows the list was read
            // after they were written.
            Assert.Equal($"场景数：{scenes.Length}", Player.Find<TMPro.TextMeshProUGUI>("Count", row).text);
            Player.Press("SceneMgrBtn", row);
            // The thumbnail loads over later frames, so this waits for its sprite and fails with
            // the message if it never arrives.
            Assert.True(EngineHost.RunUntil(() => Player.Find<Image>("Thumbnail", row).sprite != null), "the project's thumbnail did not load");
            // Drops the tips raised while making the project, so each test sees only its own.
            tips.Seen.Clear();
            return Player.Find<SceneMgrPanel>("SceneMgrPanel");
        }

        /// <summary>
        /// Cells are ordered by their dataIndex rather than by hierarchy order, so the slots follow
        /// the list's data; OrderBy is stable, so slots within one cell keep their order.
        /// </summary>
        static SceneRowCellView[] Slots(SceneMgrPanel scenes) =>
            scenes.GetComponentsInChildren<SceneRowCellView>().OrderBy(s => s.GetComponentInParent<SceneCellView>().dataIndex).ToArray();
        /// <summary>
        /// Single throws unless exactly one slot shows that name, so a duplicate or missing scene
        /// fails the test here.
        /// </summary>
        static SceneRowCellView Slot(SceneMgrPanel scenes, string name) => Slots(scenes).Single(s => s.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text == name);

        [Fact]
        public void AProjectsRowOpensItsScenesFiveToARowOldestFirst()
        {
            var scenes = SceneManager("一号库", "二号库", "三号库", "四号库", "五号库", "六号库");
            Assert.True(scenes.gameObject.activeSelf);
            // Six scenes fill two cells, five in the first and one in the second.
            Assert.Equal(2, scenes.GetComponentsInChildren<SceneCellView>().Length);
            Assert.Equal(new[] { "一号库", "二号库", "三号库", "四号库", "五号库", "六号库" },
                Slots(scenes).Select(s => s.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text));
            Assert.Equal(4, Player.Find<Image>("Thumbnail", Player.Top.GetComponentInChildren<ProjectItemCellView>()).sprite.texture.width);   // the scene's image

            // Typing into the search box filters the slots to names containing the text.
            Player.Type("SceneMgrPanel/SearchInput", "二");
            Assert.Equal("二号库", Slots(scenes).Single().transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
            Player.Press("SceneMgrPanel/CloseBtn");
            Assert.False(scenes.gameObject.activeSelf);
        }

        [Fact]
        public void ASceneIsRenamedWithItsImageAndATakenOrEmptyNameIsRefused()
        {
            var scenes = SceneManager("一号库", "二号库");
            var slot = Slot(scenes, "一号库");
            Player.Press("ChangeNameBtn", slot);
            Assert.True(Player.Find<Transform>("ChangeNameEditor", slot).gameObject.activeSelf);
            Assert.Equal("一号库", Player.Find<TMPro.TMP_InputField>("ChangeNameEditor/ChangeNameInput", slot).text);
            Player.Type("ChangeNameEditor/ChangeNameInput", "三号库", slot);
            Player.Press("ChangeNameEditor/ConfirmBtn", slot);
            Assert.False(Player.Find<Transform>("ChangeNameEditor", slot).gameObject.activeSelf);
            Assert.Equal("三号库", slot.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
            var project = GlobalData._ProjectPath + "仓库A";
            // The rename moves the image with the scene file, while the other scene is left alone.
            Assert.Equal(new[] { "三号库.png", "三号库.zh", "二号库.zh" }, Directory.GetFiles(project).Select(Path.GetFileName).OrderBy(n => n));

            // A taken name and an empty one are each tried and confirmed; both must be refused,
            // which the tips and the file count below prove.
            foreach (var name in new[] { "二号库", "" })
            {
                Player.Press("ChangeNameBtn", slot);
                Player.Type("ChangeNameEditor/ChangeNameInput", name, slot);
                Player.Press("ChangeNameEditor/ConfirmBtn", slot);
            }
            Player.Press("ChangeNameBtn", slot);
            // Cancelling the editor adds no tip, so the list has exactly three entries.
            Player.Press("ChangeNameEditor/CancelBtn", slot);
            Assert.Equal(new[] { "[Tips] 重命名成功", "[OutlineRed] 场景名称已存在", "[OutlineRed] 名称不能为空" }, tips.Seen);
            Assert.Equal(3, Directory.GetFiles(project).Length);
        }

        [Fact]
        public void ASceneIsDeletedWithItsImageOnceTheUserConfirms()
        {
            var scenes = SceneManager("一号库", "二号库");
            Player.Press("DelBtn", Slot(scenes, "一号库"));
            // Passing true includes inactive objects, so the box is found even before it shows.
            var box = Player.UI.UiRoot.GetComponentInChildren<MsgBoxWindow>(true);
            Assert.Equal("确定删除该场景吗？", box.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            Player.Press("confirmBtn", box);
            // The deleted scene had the only image, so a single file remains.
            Assert.Equal(new[] { "二号库.zh" }, Directory.GetFiles(GlobalData._ProjectPath + "仓库A").Select(Path.GetFileName));
            Assert.Equal("二号库", Slots(scenes).Single().transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Contains("[Tips] 删除成功", tips.Seen);
        }

        [Fact]
        public void ANewSceneOpensTheEditorOnAnEmptyUnnamedSceneOfTheProject()
        {
            Player.OpenEditor("仓库A");
            // The editor sits on top of the login and project panels, in that order on the stack.
            Assert.Equal(new[] { typeof(LoginPanel), typeof(ProjectMgrPanel), typeof(UIModelInterfacePanel) }, Player.UI.PanelStack.Select(p => p.GetType()));
            Assert.Equal("仓库A", GlobalConfig.CurrentProject.ProjectName);
            Assert.Matches("^未命名[0-9]{3,5}$", GlobalConfig.SceneName.Value);
            Assert.Empty(Entities);
            Assert.Equal(PlayMode.Editor, GlobalConfig.GetPlayMode);
        }

        [Fact]
        public void ANewSceneOfTheSceneManagerHoldsNoneOfTheLastScenesCameraPaths()
        {
            Player.OpenEditor("仓库A");
            // The path camera is only added from the sim path editor mode, so that mode is
            // switched on first.
            Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn = true;
            Player.Find<Toggle>("TitleBar/AddCamera").isOn = true;
            Player.Press("TitleBar/AddCamera/AddCameraMenu/PathCameraBtn");
            Assert.Single(CameraVideo.CameraVideoSystem.GetList());
            Player.Press("TitleBar/BackBtn");
            // Cancelling the save window leaves the scene unsaved; the new scene must still start
            // without its camera.
            Player.Press("cancelBtn", Player.UI.UiRoot.GetComponentInChildren<SaveSceneWindow>());   // left unsaved
            Assert.IsType<ProjectMgrPanel>(Player.Top);
            Player.Press("SceneMgrPanel/NewSceneBtn");
            Assert.True(EngineHost.RunUntil(() => Player.Top is UIModelInterfacePanel));
            EngineHost.Step();
            Assert.Empty(CameraVideo.CameraVideoSystem.GetList());
        }

        /// <summary>Model kinds of the entity table, one of each kind of record (34, 39, 60 and 83 wait for the build's models to
        /// hold what they look up: the four-way shuttle's car, the main colour's material; 65, the camera, is the camera
        /// paths' and goes with the scene's unloading).</summary>
        static readonly string[] Kinds = { "1", "8", "17", "35", "200", "48" };

        static BinaryFileManager Files => Singleton<BinaryFileManager>.Instance;
        static Dictionary<uint, TransformComponent> Entities => Coordinator.Instance.GetSystem<InteractionsSystem>().Entities;
        /// <summary>
        /// First takes the earliest entity of that table, so with several of one table the result
        /// depends on the dictionary's order.
        /// </summary>
        static T Of<T>(string table) where T : BaseComponent => Coordinator.Instance.GetComponent<T>(Entities.Values.First(e => e.Owner.ModelTableID == table).Owner);

        /// <summary>An entity of the table's row, as the model library places one (its model from the build's models).</summary>
        static Entity Place(string tableID, Vector3 pos, float yaw = 0)
        {
            // The entity's name comes from the NAME column of the model table's row for that ID.
            var name = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Rows.Find(tableID)["NAME"].ToString();
            // The entity is created at the origin and then moved, as the library does once a model
            // is dropped.
            var entity = Coordinator.Instance.CreateAndInitializedEntity(Vector3.zero, GlobalData.MaxEntity, tableID, name);
            Coordinator.Instance.GetComponent<TransformComponent>(entity).SetTheModelsPos(pos);
            // The yaw is rounded to whole degrees, since EulerAngles holds a Vector3Int.
            Coordinator.Instance.GetComponent<TransformComponent>(entity).EulerAngles.Value = new Vector3Int(0, Mathf.RoundToInt(yaw), 0);
            return entity;
        }

        /// <summary>Two conveyors, the first's output snapped to the second's input, and a path through them, as the path page
        /// makes it in its mode; the scene's colour.</summary>
        static (Entity, Entity) ConveyorLine()
        {
            Entity a = Place("8", new Vector3(0, 0, 5)), b = Place("8", new Vector3(0, 0, 7));
            // Interface 1 of a is its output and interface 0 of b its input; both sides are set,
            // so the link reads back from either end.
            Adsorption.entitys[a.ID]._InterfaceLinkedID[1] = b.ID;
            Adsorption.entitys[b.ID]._InterfaceLinkedID[0] = a.ID;
            // Paths are only edited in the animator editor mode, which is left again once the path
            // is finished.
            GlobalConfig.GetPlayMode = PlayMode.AnimatorEditor;
            Paths.CreateTheNewMotion(MotionSimulationSystem.E_PathType.输送线, "一号线");
            Paths.EditorTheMotionPath("一号线");
            // Clicking the devices in this order gives the path the entity IDs a then b, the order
            // the load tests compare.
            foreach (var device in new[] { a, b }) Paths.Call_ClickTheEntity(Entities[device.ID]);
            Paths.ExitTheEditorStateOfMotionPath(true);
            GlobalConfig.GetPlayMode = PlayMode.Editor;
            // This colour is the one the version theory expects back from files that store it.
            Coordinator.Instance.GetSystem<AppearanceSystem>().SetTheGlobalColorOfSystem(new Color(0.2f, 0.4f, 0.6f, 1f));
            return (a, b);
        }

        static AdsorptionSystem Adsorption => Coordinator.Instance.GetSystem<AdsorptionSystem>();
        static MotionSimulationSystem Paths => Coordinator.Instance.GetSystem<MotionSimulationSystem>();

        [Fact]
        public void ASceneSavedInTheEditorIsListedAndItsSlotOpensItWithItsEntitiesLinksPathAndColour()
        {
            Player.OpenEditor("仓库A");
            var project = GlobalData._ProjectPath + "仓库A";
            // Each kind sits at x = its number times 0.5, so kind 200 lands at x = 100, each
            // turned 90 degrees.
            foreach (var kind in Kinds) Place(kind, new Vector3(int.Parse(kind) * 0.5f, 0.25f, -1.5f), 90);
            Of<ForkStacker_DefComponent>("1")._TrackLength.Value = 3100;
            Of<ForkStacker_DefComponent>("1")._EnableTopTrack.Value = false;
            Of<AnimatorComponent>("1").Speeds[0] = 250;
            var hidden = Entities.Values.Single(e => e.Owner.ModelTableID == "200");            // hidden as the hide state does
            hidden.CanInteractions = false;
            hidden.Owner.ModelTrans.gameObject.SetActive(false);
            Entities.Values.Single(e => e.Owner.ModelTableID == "48").CanInteractions = false;                          // frozen
            var (a, b) = ConveyorLine();
            Player.Press("TitleBar/ColorPicker/mOpenColorPickBtn");                        // the scene's colour, picked
            Player.Find<Slider>("H/Slider", Player.UI.UiRoot.GetComponentInChildren<ColorPickerView>()).value = 200;
            var colour = Coordinator.Instance.GetSystem<AppearanceSystem>().GetTheGlobalColorOfSystem().Value;
            // A snapshot of each entity's ID, table, position, rotation and size, compared after
            // the scene is reopened.
            var saved = Entities.Values.Select(t => (t.Owner.ID, t.Owner.ModelTableID, t.Position.Value, t.EulerAngles.Value, t.Size.Value)).ToList();

            Player.Press("TitleBar/SaveBtn");                                              // a new scene of the project
            var window = Player.UI.UiRoot.GetComponentInChildren<SaveSceneWindow>();
            Player.Find<Toggle>("newTog", window).isOn = true;
            Player.Type("nameInput", "一号库", window);
            Player.Press("confirmBtn", window);
            Assert.False(Player.Find<Transform>("errorMsgObj", window).gameObject.activeSelf);
            var file = File.ReadAllBytes(Path.Combine(project, "一号库.zh"));
            // The file starts with the version as a uint, here 32.
            Assert.Equal(32u, BitConverter.ToUInt32(file, 0));
            // The entity count sits at offset 16, after the version's 4 bytes and the colour's 12.
            Assert.Equal(saved.Count, BitConverter.ToInt32(file, 16));                       // after the version and the colour
            // The thumbnail begins with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Path.Combine(project, "一号库.png")).Take(4));
            // A save clears the unsaved-changes flag.
            Assert.False(GlobalData.isChanged);

            Player.Press("TitleBar/BackBtn");                                              // listed, and opened again from its slot
            Assert.IsType<ProjectMgrPanel>(Player.Top);
            Assert.Empty(Entities);
            // Leaving the editor resets the scene's colour, so the later equal colour shows it was
            // read from the file.
            Assert.NotEqual(colour, Coordinator.Instance.GetSystem<AppearanceSystem>().GetTheGlobalColorOfSystem().Value);
            Player.Press("Thumbnail", Slot(Player.Find<SceneMgrPanel>("SceneMgrPanel"), "一号库"));
            Assert.Equal("一号库", GlobalConfig.SceneName.Value);
            Assert.Equal(PlayMode.Editor, GlobalConfig.GetPlayMode);
            Assert.Equal(saved, Entities.Values.Select(t => (t.Owner.ID, t.Owner.ModelTableID, t.Position.Value, t.EulerAngles.Value, t.Size.Value)));
            Assert.Equal((3100, false, 250), (Of<ForkStacker_DefComponent>("1")._TrackLength.Value, Of<ForkStacker_DefComponent>("1")._EnableTopTrack.Value, Of<AnimatorComponent>("1").Speeds[0]));
            Assert.False(Entities.Values.Single(e => e.Owner.ModelTableID == "200").Owner.ModelTrans.gameObject.activeSelf);
            Assert.False(Entities.Values.Single(e => e.Owner.ModelTableID == "48").CanInteractions);
            Assert.Equal(b.ID, Adsorption.entitys[a.ID]._InterfaceLinkedID[1]);
            var path = Paths._MotionInfos.Single();
            Assert.Equal("一号线", path._PathName.Value);
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);
            Assert.Equal(colour, Coordinator.Instance.GetSystem<AppearanceSystem>().GetTheGlobalColorOfSystem().Value);

            // Saving the reopened scene again must give the same bytes as the first save, so no
            // record changes on a read and write.
            Assert.True(Files.SaveSceneDataToBin(project, "again.zh"));                     // every record reads back as written
            Assert.Equal(file, File.ReadAllBytes(Path.Combine(project, "again.zh")));
        }

        [Fact]
        public void AMissingFileLoadsNothingAndANewSceneStartsEmptyUnderItsDefaultName()
        {
            Player.OpenEditor();
            Place("8", Vector3.zero);
            GlobalConfig.SceneName.Value = "一号库";
            // A missing file returns false before anything is cleared, keeping the entity and the
            // scene name.
            Assert.False(Files.ReadTheScenesDataByBin(Path.Combine(GlobalData._ScenePath, "不存在.zh")));
            Assert.Single(Entities);                                                      // nothing loaded, nothing cleared
            Assert.Equal("一号库", GlobalConfig.SceneName.Value);

            Directory.CreateDirectory(GlobalData._ScenePath);
            // The file is written without an extension, as CreateTheNewScene looks it up by the
            // bare name in the scene folder.
            File.WriteAllBytes(GlobalData._ScenePath + "二号库", new byte[0]);
            Assert.False(Files.CreateTheNewScene("二号库"));                              // a file of that name is there already
            Assert.Single(Entities);

            GlobalData.isChanged = true;
            // An empty name makes a new scene under the default name of three digits, clearing the
            // entities and the unsaved-changes flag.
            Assert.True(Files.CreateTheNewScene(""));
            Assert.Empty(Entities);
            Assert.Matches("^未命名[0-9]{3}$", GlobalConfig.SceneName.Value);
            Assert.False(GlobalData.isChanged);
        }

        /// <summary>The file menu's scene import copies the chosen file into the project (the file is chosen in the Windows dialog,
        /// which stays as written, so the copy is tried after it): a taken name gets a time suffix, a missing file is refused.</summary>
        [Fact]
        public void ASceneImportedUnderATakenNameIsCopiedBesideItAndAMissingOneIsRefused()
        {
            // A fresh temporary folder with a random name keeps runs from seeing each other's
            // files.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "import-" + Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(dir, "一号库.zh"), "old");
            File.WriteAllText(Path.Combine(dir, "chosen.zh"), "new");
            Assert.True(ProjectSystem.CopySceneFile(Path.Combine(dir, "chosen.zh"), Path.Combine(dir, "一号库.zh")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "一号库.zh")));
            // The taken name is left as it was; the copy lands beside it with a fourteen-character
            // suffix after an underscore.
            Assert.Equal("new", File.ReadAllText(Directory.GetFiles(dir, "一号库_??????????????.zh").Single()));
            // A source that does not exist returns false.
            Assert.False(ProjectSystem.CopySceneFile(Path.Combine(dir, "none.zh"), Path.Combine(dir, "二号库.zh")));
        }

        /// <summary>The same scene in the older layouts: before version 20 without the colour, before 30 with each entity's links in its record.</summary>
        static byte[] AsVersion(byte[] v32, uint version)
        {
            // In version 32 the count sits at offset 16 and the records start at 20, each after an
            // int holding the absolute offset where it ends.
            int count = BitConverter.ToInt32(v32, 16), pos = 20;
            var records = new List<byte[]>();
            for (int i = 0; i < count; i++)
            {
                int end = BitConverter.ToInt32(v32, pos);
                records.Add(v32[(pos + 4)..end]);
                pos = end;
            }
            // The link section follows the records: an entry count, then per entry the entity's
            // uint ID, an int n and n four-byte IDs; the kept bytes are n and the IDs.
            var links = new Dictionary<uint, byte[]>();
            int linked = BitConverter.ToInt32(v32, pos);
            for (pos += 4; linked-- > 0; pos += 8 + 4 * BitConverter.ToInt32(v32, pos + 4))
                links[BitConverter.ToUInt32(v32, pos)] = v32[(pos + 4)..(pos + 8 + 4 * BitConverter.ToInt32(v32, pos + 4))];
            var old = new List<byte>(BitConverter.GetBytes(version));
            // The 12 colour bytes at offsets 4 to 16 are copied only from version 20 on.
            if (version >= 20) old.AddRange(v32[4..16]);
            old.AddRange(BitConverter.GetBytes(count));
            foreach (var record in records)
            {
                // A record's first uint is its entity's ID; a linked entity gets a 1 byte and then
                // its link bytes, any other a single 0 byte.
                var own = links.TryGetValue(BitConverter.ToUInt32(record, 0), out var l) ? new byte[] { 1 }.Concat(l).ToArray() : new byte[] { 0 };
                // The offset written is where this record ends in the new file: with an 8-byte
                // header, a 50-byte record and a 0 flag, it is 8 + 4 + 50 + 1 = 63.
                old.AddRange(BitConverter.GetBytes(old.Count + 4 + record.Length + own.Length));
                old.AddRange(record);
                old.AddRange(own);
            }
            // Whatever follows the link section is copied unchanged.
            old.AddRange(v32[pos..]);
            return old.ToArray();
        }

        [Theory]
        [InlineData(10u, false)]
        [InlineData(25u, true)]
        [InlineData(32u, true)]
        public void EachVersionIsReadInItsOwnLayout(uint version, bool hasColour)
        {
            Player.OpenEditor();
            var dir = Path.Combine(Path.GetTempPath(), "versions-" + Path.GetRandomFileName());
            var (a, b) = ConveyorLine();
            Assert.True(Files.SaveSceneDataToBin(dir, "v32.zh"));
            var file = Path.Combine(dir, "v" + version + ".zh");
            // Version 32 reads the file just saved; the older versions are written beside it in
            // their own layouts.
            if (version < 30) File.WriteAllBytes(file, AsVersion(File.ReadAllBytes(Path.Combine(dir, "v32.zh")), version));

            // Reopening the editor clears the conveyor line, and the colour taken next is the one
            // a file without colour must leave.
            Player.OpenEditor();
            var colour = Coordinator.Instance.GetSystem<AppearanceSystem>().GetTheGlobalColorOfSystem().Value;
            Assert.True(Files.ReadTheScenesDataByBin(file));
            Assert.Equal(new[] { a.ID, b.ID }, Entities.Keys);
            // Positions are kept in centimetres, so b, placed at 7 m along z, reads back as 700.
            Assert.Equal(new Vector3Int(0, 0, 700), Entities[b.ID].Position.Value);
            Assert.Equal(b.ID, Adsorption.entitys[a.ID]._InterfaceLinkedID[1]);
            Assert.Equal(a.ID, Adsorption.entitys[b.ID]._InterfaceLinkedID[0]);
            Assert.Equal(new[] { a.ID, b.ID }, Paths._MotionInfos.Single()._PathEntityIDs);
            // Version 10 has no colour, so the current colour stays; 25 and 32 restore the line's
            // colour.
            Assert.Equal(hasColour ? new Color(0.2f, 0.4f, 0.6f, 1f) : colour, Coordinator.Instance.GetSystem<AppearanceSystem>().GetTheGlobalColorOfSystem().Value);
        }
    }
}
