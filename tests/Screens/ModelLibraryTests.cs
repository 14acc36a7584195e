/*
 * Drives the editor's model library through the scene and checks it against the model table read
 * straight from the streaming-assets CSV. Table and Tree turn that CSV into the headers and rows
 * the library should show, while Headers, Shown and Rows read what the scroller actually holds, so
 * each assertion compares the two. Place types a model's name into the search, presses its row,
 * holds past the placement guard and releases, then returns the one entity that appeared.
 * ClickClass and Place are internal so other screen tests can reuse them, and the last test checks
 * the catalogue the library is built from.
 */
using System.IO;
using System.Linq;
using ECS;
using MainInterfaceUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 3: the editor's model library: the model table's classes, their headers and rows of models, the search,
    /// a model picked and let go over the floor placed there.</summary>
    public class ModelLibraryTests
    {
        static UIModelSelectScrollView Library => Player.Find<UIModelSelectScrollView>("LeftWindow/ModelLibrary");

        internal static UIModelSelectHeadView[] Headers => Library.Scroller.GetComponentsInChildren<UIModelSelectHeadView>();

        /// <summary>
        /// A class header has no sub-class and shows its root name, while a sub-class header shows
        /// the sub-class name, so a folded library reads as root names only.
        /// </summary>
        static string[] Shown => Headers.Select(h => h.TargetTypeModel.SubClass ?? h.TargetTypeModel.RootName).ToArray();

        /// <summary>
        /// Only rows whose container is active count, so cells the scroller holds but hides are
        /// left out.
        /// </summary>
        internal static UIModelSelectRowCellView[] Rows => Library.Scroller.GetComponentsInChildren<UIModelSelectRowCellView>().Where(r => r.container.activeSelf).ToArray();

        /// <summary>The class's header clicked: it opens the class, or folds it.</summary>
        internal static void ClickClass(string root) =>
            Headers.Single(h => h.TargetTypeModel.RootName == root && h.TargetTypeModel.SubClass == null).GetComponent<Button>().onClick.Invoke();

        // the table's rows by ID text, as the tables key them: ID, name, sub-class, classification
        static (int id, string name, string sub, string root)[] Table() =>
            File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Tables", "model.csv")).Skip(1).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(',')).OrderBy(r => r[0], System.StringComparer.Ordinal)
                .Select(r => (int.Parse(r[0]), r[2], r[3], r[4])).Where(r => r.Item1 != 65).ToArray();

        // the headers of a class's rows: the class, then its sub-classes by name
        static string[] Tree(System.Collections.Generic.IEnumerable<(int id, string name, string sub, string root)> rows) =>
            new[] { rows.First().root }.Concat(rows.Select(r => r.sub).Distinct().OrderBy(s => s)).ToArray();

        /// <summary>Picks the model's row and lets the mouse go over the floor at the pointer: the placed model.</summary>
        internal static Entity Place(int id, Vector3 pointer)
        {
            // Typing the model's catalogue name narrows the library to it, so its row is among the
            // shown rows even when its class is folded.
            Player.Type("LeftWindow/ModelLibrary/SearchInput", AnalysisModeEX.GetModelButtonDataById(id.ToString()).modelName);
            // First throws if no shown row carries the ID, which fails the test rather than
            // pressing some other row.
            var row = Rows.First(r => r.TargetModel.ID == id);
            // The interaction entities' keys before placing, copied to a list so the final lookup
            // can pick out the single new one.
            var placed = Coordinator.Instance.GetSystem<InteractionsSystem>().Entities.Keys.ToList();
            Input.mousePosition = pointer;
            // The left button stays down through the pointer-down and the wait and is released
            // only afterwards, as in a drag from the row.
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute<IPointerDownHandler>(row.gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerDown((PointerEventData)e));
            // Pressing the row must already have entered the create-model state.
            Assert.True(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
            EngineHost.Run(20);                                                         // past the 0.2 s guard
            Input.SetMouseButton(0, false);
            // One step after the release lets the create state see the button is up and end.
            EngineHost.Step();
            Assert.False(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
            // Clearing the search folds the library back for whatever the test does next.
            Player.Type("LeftWindow/ModelLibrary/SearchInput", "");
            // Single throws unless exactly one entity is new, so a release that places nothing or
            // places twice fails here; the result is that entity's owner.
            return Coordinator.Instance.GetSystem<InteractionsSystem>().Entities.Single(e => !placed.Contains(e.Key)).Value.Owner;
        }

        [Fact]
        public void TheLibraryShowsTheTablesClassesAndAPickedModelIsPlacedWhereItIsLetGo()
        {
            Player.OpenEditor();
            // Expected rows: header and blank lines dropped, sorted by ID text ordinally (IDs 8,
            // 10 and 65 come as 10, 65, 8), the row with ID 65 left out, each row kept as ID,
            // name, sub-class and class.
            var table = Table();
            // Distinct keeps first appearance, so classes are expected in the order of their first
            // row in that ID-text order.
            var roots = table.Select(r => r.root).Distinct().ToArray();
            Assert.Equal(roots, Shown);                                                 // folded: the classes only
            // A folded library shows headers but no model rows.
            Assert.Empty(Rows);

            ClickClass("仓储设备类");
            var conveyors = table.Where(r => r.root == "仓储设备类").ToArray();
            // The index just past the opened class header, where its sub-class headers are
            // expected.
            var at = System.Array.IndexOf(roots, "仓储设备类") + 1;
            // Tree's first entry is the class itself, already taken with the roots before it, so
            // Skip(1) adds only sub-classes; with roots R0, R1, R2 and R1 opened, at is 2 and the
            // order is R0, R1, R1's sub-classes, R2.
            Assert.Equal(roots.Take(at).Concat(Tree(conveyors).Skip(1)).Concat(roots.Skip(at)), Shown);   // its sub-classes, each over its rows
            // OrderBy is stable, so rows are grouped by sub-class name and keep ID-text order
            // inside each sub-class.
            Assert.Equal(conveyors.OrderBy(r => r.sub).Select(r => r.name), Rows.Select(r => r.TargetModel.modelName));
            // A second click on the same header folds the class back.
            ClickClass("仓储设备类");
            Assert.Equal(roots, Shown);

            // The ray is taken before placing, through the same screen point Place uses as its
            // pointer.
            var floor = Camera.main.ScreenPointToRay(new Vector3(400, 300));
            var belt = Place(8, new Vector3(400, 300));
            Assert.Equal("8", belt.ModelTableID);
            var position = belt.ModelTrans.position;
            // Ray directions are unit length, so the cross product's magnitude is the position's
            // distance from the ray's line, and precision 1 compares it to zero at one decimal
            // place.
            Assert.Equal(0, Vector3.Cross(floor.direction, position - floor.origin).magnitude, 1);   // on the pointer's ray
        }

        [Fact]
        public void SearchListsTheModelsWhoseNamesHoldTheTypedTextAndAnEmptyTextAllOfThemAgain()
        {
            Player.OpenEditor();
            var table = Table();
            // The search alone, with no header clicked, is expected to open the matching classes.
            Player.Type("LeftWindow/ModelLibrary/SearchInput", "输送");
            var found = table.Where(r => r.name.Contains("输送")).ToArray();
            // GroupBy keeps classes in the order of their first matching row, and OrderBy keeps
            // ID-text order within each sub-class.
            Assert.Equal(found.GroupBy(r => r.root).SelectMany(g => g.OrderBy(r => r.sub)).Select(r => r.name), Rows.Select(r => r.TargetModel.modelName));
            Assert.Equal(found.GroupBy(r => r.root).SelectMany(Tree), Shown);        // their classes and sub-classes open

            // An empty search folds everything back: class headers only and no rows.
            Player.Type("LeftWindow/ModelLibrary/SearchInput", "");
            Assert.Equal(table.Select(r => r.root).Distinct(), Shown);
            Assert.Empty(Rows);
        }

        [Fact]
        public void TheCatalogueGroupsTheTableByClassificationInIdOrder()
        {
            var rows = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Tables", "model.csv"))
                .Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).OrderBy(r => r[0], System.StringComparer.Ordinal).ToList();   // the table is keyed by its ID text
            Singleton<CsvReader>.Instance.OnFirstInitialized();                  // as GameGizmos starts the tables
            // Rebuilds the catalogue from the freshly read tables; the assertions below read its
            // modelButtonData.
            AnalysisModeEX.UpdateModeButtonData();

            // Catalogue keys must be the classification column's values, in first-appearance order
            // over the ordinally sorted rows.
            Assert.Equal(rows.Select(r => r[4]).Distinct(), AnalysisModeEX.modelButtonData.Keys);
            foreach (var group in AnalysisModeEX.modelButtonData)
            {
                // Each class lists all its table IDs in that same order, and every entry carries
                // that class as FirstClass.
                Assert.Equal(rows.Where(r => r[4] == group.Key).Select(r => int.Parse(r[0])), group.Value.Select(m => m.ID));
                Assert.All(group.Value, m => Assert.Equal(group.Key, m.FirstClass));
            }

            // ID 8 is the straight conveyor that the other screen tests also place.
            var belt = AnalysisModeEX.GetModelButtonDataById("8");
            Assert.Equal("直线输送线", belt.modelName);
            Assert.Equal("输送类", belt.subClass);
            Assert.Equal("equipment", belt.modelType);
            Assert.True(belt.CanMove);
            Assert.False(AnalysisModeEX.GetModelButtonDataById("65").CanMove);
            // An ID that is not in the table yields null rather than throwing.
            Assert.Null(AnalysisModeEX.GetModelButtonDataById("99999"));
        }
    }
}
