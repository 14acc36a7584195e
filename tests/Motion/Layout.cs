using System.Collections.Generic;
using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Motion
{
    /// <summary>
    /// The user's hands in the editor that Player.OpenEditor opens: a model library row, found by the model's name typed
    /// into its search field, pressed and dragged out over the floor (turned by the rotate key on the way) and released
    /// there; clicks on models; a path made and played on the path page, its devices clicked in order; conveyors snapped
    /// to a rack's interfaces, and its inbound and outbound paths played until goods are stored and fetched.
    /// </summary>
    static class Layout
    {
        public static InteractionsSystem Interactions => Coordinator.Instance.GetSystem<InteractionsSystem>();
        public static AdsorptionSystem Adsorption => Coordinator.Instance.GetSystem<AdsorptionSystem>();
        public static MotionSimulationSystem Paths => Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        public static AnimatorSystem Animator => Coordinator.Instance.GetSystem<AnimatorSystem>();

        public static TransformComponent Trans(Entity e) => Coordinator.Instance.GetComponent<TransformComponent>(e);

        /// <summary>The entity's interface links (one a fixed interface, then those its snaps added).</summary>
        public static List<uint> Links(Entity e) => Adsorption.entitys[e.ID]._InterfaceLinkedID;

        /// <summary>The model of table row <paramref name="id"/> from the library, released over the floor at <paramref name="at"/>.</summary>
        public static Entity Place(string id, Vector3 at, int turns = 0)
        {
            var before = Interactions.Entities.Keys.ToHashSet();
            Player.Type("LeftWindow/ModelLibrary/SearchInput", MainInterfaceUI.AnalysisModeEX.GetModelButtonDataById(id).modelName);
            EngineHost.Step();
            var row = Player.Find<UIModelSelectScrollView>("LeftWindow/ModelLibrary").GetComponentsInChildren<UIModelSelectRowCellView>()
                .First(r => r.TargetModel?.ID.ToString() == id);
            EventSystem.current.pointerOverGameObject = row.gameObject;
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute<IPointerDownHandler>(row.gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerDown((PointerEventData)e));
            EngineHost.Step();
            EventSystem.current.pointerOverGameObject = null;
            Input.mousePosition = Screen(at);
            for (int i = 0; i < turns; i++) Key(KeyCode.R);                   // the rotate key: a quarter turn each
            EngineHost.Run(20);
            Input.SetMouseButton(0, false);
            EngineHost.Run(3);
            return Interactions.Entities.Values.Single(t => !before.Contains(t.Owner.ID)).Owner;
        }

        public static Vector3 Screen(Vector3 world) => GameGizmos.Instance.MainCamera.WorldToScreenPoint(world);

        public static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineHost.Step();
            Input.SetKey(key, false);
            EngineHost.Step();
        }

        /// <summary>One frame with the mouse over <paramref name="world"/> and the left button as given.</summary>
        public static void Mouse(Vector3 world, bool down)
        {
            Input.mousePosition = Screen(world);
            Input.SetMouseButton(0, down);
            EngineHost.Step();
        }

        /// <summary>A left click over <paramref name="world"/>: hover (a physics step picks the model), press, release.</summary>
        public static void Click(Vector3 world)
        {
            Mouse(world, false);
            Mouse(world, false);
            Mouse(world, true);
            Mouse(world, false);
        }

        /// <summary>
        /// A path as its user makes one on the path page (the title bar's path mode): the list's add form (name, kind), the
        /// devices clicked in order, then in its view the goods' rate typed, a pallet picked and goods hidden at the end or
        /// kept, saved.
        /// </summary>
        public static MotionSimulationSystem.MotionPathInfo MakePath(string name, E_PathType type, params Entity[] devices) =>
            MakePath(name, type, 10, "木托盘", true, devices);

        public static MotionSimulationSystem.MotionPathInfo MakePath(string name, E_PathType type, int rate, string goods, bool hideAtEnd, params Entity[] devices)
        {
            if (!Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn) MotionPage.Open();
            var path = MotionPage.Add(name, (int)type);
            foreach (var device in devices) Click(device.ModelTrans.position);
            var view = type == E_PathType.AGV ? MotionPage.Agv : MotionPage.Conveyor;
            if (type != E_PathType.AGV)
            {
                Player.Type(view + "RateRow/goodRateNode/InputField (TMP)", rate.ToString());
                var chooser = Player.Find<ChosePalletTypeView>(view + "chosePalletTypeView");
                var kinds = chooser.GetComponentInChildren<TMP_Dropdown>();
                kinds.value = kinds.options.FindIndex(kind => kind.text == MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"].Single(m => m.modelName == goods).subClass);
                chooser.GetComponentsInChildren<PalletCellChild>().Single(p => p.GetComponentInChildren<TextMeshProUGUI>().text == goods).GetComponent<Toggle>().isOn = true;
            }
            Player.Find<Toggle>(view + (hideAtEnd ? "TogRow/disposeTog" : "TogRow/noTog")).isOn = true;
            Player.Press(view + "editorBtnParent/SaveBtn");
            Assert.Equal(devices.Select(d => d.ID), path._PathPointIDs);
            return path;
        }

        /// <summary>The play (or stop) button of the path's row in the path page's list.</summary>
        public static void Play(string name, bool stop = false)
        {
            var row = Player.Find<Transform>(MotionPage.List + "Scroller/Container").Cast<Transform>()
                .Single(r => r.gameObject.activeSelf && r.Find("nameText").GetComponent<TextMeshProUGUI>().text == name);
            Player.Press(stop ? "stopBtn" : "playBtn", row);
        }

        /// <summary>
        /// A conveyor carrying in to the rack's interface <paramref name="feedAt"/> and one carrying away from
        /// <paramref name="takeAt"/>, each released 1.1 m out of it, turned by the rotate key to run towards it or away from
        /// it (a conveyor unturned runs along +z, each turn a quarter turn from +z towards +x), where the snap links them.
        /// </summary>
        public static (Entity feed, Entity take) Conveyors(Entity rack, int feedAt, int takeAt)
        {
            var ports = rack.ModelTrans.Find("接口");
            Vector3 Out(int i) => ports.GetChild(i).position + ports.GetChild(i).forward * 1.1f;
            int Turns(Vector3 along) => (Mathf.RoundToInt(Vector3.SignedAngle(Vector3.forward, along, Vector3.up) / 90) + 4) % 4;
            var feed = Place("8", Out(feedAt), Turns(-ports.GetChild(feedAt).forward));
            var take = Place("8", Out(takeAt), Turns(ports.GetChild(takeAt).forward));
            Assert.Contains(rack.ID, Links(feed));
            Assert.Contains(rack.ID, Links(take));
            return (feed, take);
        }

        /// <summary>
        /// Plays an inbound path (feed → rack) and an outbound one (rack → take), made on the path page, and runs until a
        /// pallet stored in the rack has been handed to the outbound conveyor and hidden at its end, and the feed's first
        /// goods are stored; nothing on the way throws. lastSeen: where the fetched pallet was last seen out of the rack.
        /// </summary>
        public static (Transform fetched, Vector3 lastSeen, Transform fed) InAndOut(Entity rack, Entity feed, Entity take,
            System.Func<Transform, bool> isStored, float seconds, int loadingHz = 8)
        {
            var paths = new[] { MakePath("IN", E_PathType.输送线, loadingHz, "木托盘", true, feed, rack), MakePath("OUT", E_PathType.输送线, 8, "木托盘", true, rack, take) };
            Play("IN");
            Play("OUT");
            Assert.All(paths, path => Assert.True(path._Playing.Value));
            var store = rack.ModelTrans.Find("存货点");
            Transform fetched = null, fed = null;
            var lastSeen = Vector3.zero;
            var stored = store.GetComponentsInChildren<Transform>().Where(t => t.parent != null && t != store && t.GetComponent<Renderer>() != null).ToHashSet();
            NothingThrown(() => Assert.True(RunPaced(() =>
            {
                fed ??= Goods().FirstOrDefault();
                fetched ??= stored.FirstOrDefault(t => !t.IsChildOf(store));
                if (fetched != null && fetched.gameObject.activeInHierarchy && !fetched.IsChildOf(rack.ModelTrans)) lastSeen = fetched.position;
                return fetched != null && !fetched.gameObject.activeInHierarchy && fed != null && isStored(fed);
            }, seconds, 25), "no goods were both stored and fetched"));
            return (fetched, lastSeen, fed);
        }

        /// <summary>Runs the steps and asserts that no script logged an exception (or, with <paramref name="errors"/>, an
        /// error) meanwhile, on any thread.</summary>
        public static void NothingThrown(System.Action steps, bool errors = false)
        {
            var thrown = new List<string>();
            Application.LogCallback onLog = (text, _, type) => { if (type == LogType.Exception || errors && type == LogType.Error) lock (thrown) thrown.Add(text); };
            Application.logMessageReceivedThreaded += onLog;
            try { steps(); }
            finally { Application.logMessageReceivedThreaded -= onLog; }
            Assert.Empty(thrown);
        }

        /// <summary>The active goods of that name among the models.</summary>
        public static List<Transform> Goods(string name = "木托盘") =>
            Singleton<PoolsManager>.Instance.modelRootObj.GetComponentsInChildren<Transform>().Where(t => t.name == name).ToList();

        /// <summary>
        /// Runs frames until done() holds or the seconds of game time pass, at most <paramref name="speedUp"/> times
        /// faster than the clock: the warehouse cars wait on Task.Delay, which the host's frames at 60 a second pace.
        /// </summary>
        public static bool RunPaced(System.Func<bool> done, float seconds, float speedUp = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            float start = Time.time;
            while (Time.time - start < seconds)
            {
                if (done()) return true;
                while ((Time.time - start) > speedUp * clock.Elapsed.TotalSeconds) System.Threading.Thread.Sleep(1);
                EngineHost.Step();
            }
            return done();
        }
    }
}
